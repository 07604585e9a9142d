/*
 * Checks the EF Core context base class against an in-memory database: which entity types end up
 * in the model, and which save hooks SaveChanges and SaveChangesAsync call. Items count their
 * OnUpdate calls and keep each change list passed to AddChangeLog. The custom-write rows record
 * the DatabaseFacade or the calls they receive, so the tests can see what the context did instead
 * of a default insert, update or delete. Entity types reach the model either as DbSet properties
 * of TestSets or through IFluentMapping classes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Peltara.Framework.EFCore;
using Peltara.Framework.EFCore.Interfaces;
using Xunit;

namespace Peltara.Framework.Tests
{
    public class Item : IUpdateTrigger, IChangeLog
    {
        public int Id { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// NotMapped keeps these members out of the model, so they live only on the tracked object.
        /// </summary>
        [NotMapped] public int Updates { get; set; }
        [NotMapped] public List<List<ChangedProperty>> Log { get; } = new List<List<ChangedProperty>>();

        public void OnUpdate() => Updates++;

        public void AddChangeLog(DbContext context, EntityEntry entry, List<ChangedProperty> changedProperties) => Log.Add(changedProperties);
    }

    public class CustomInsertRow : ICustomInsert
    {
        public int Id { get; set; }
        [NotMapped] public DatabaseFacade Database { get; set; }

        public void Insert(DatabaseFacade db) => Database = db;
    }

    public class CustomChangeRow : ICustomUpdate, ICustomDelete
    {
        public int Id { get; set; }
        public string Name { get; set; }
        [NotMapped] public List<string> Calls { get; } = new List<string>();

        public void Update(DatabaseFacade db) => Calls.Add("update");

        public void Delete(DatabaseFacade db) => Calls.Add("delete");
    }

    public class Tag
    {
        public string Code { get; set; }
    }

    /// <summary>
    /// Tag has no Id property, so its key comes only from this mapping.
    /// </summary>
    public class TagMapping : IFluentMapping<Tag>
    {
        public void ConfigureEntity(EntityTypeBuilder<Tag> config) => config.HasKey(x => x.Code);
    }

    public class Label
    {
        public string Code { get; set; }
    }

    /// <summary>
    /// Label is mapped through this abstract generic base, so the tests cover mapping classes that
    /// implement the interface only indirectly.
    /// </summary>
    public abstract class CodeMapping<T> : IFluentMapping<T>
        where T : class
    {
        public abstract void ConfigureEntity(EntityTypeBuilder<T> config);
    }

    public class LabelMapping : CodeMapping<Label>
    {
        public override void ConfigureEntity(EntityTypeBuilder<Label> config) => config.HasKey(x => x.Code);
    }

    public class TestSets : BaseSet
    {
        public TestSets(DbContext db) : base(db) { }

        public DbSet<Item> Items => Db.Set<Item>();
        public DbSet<CustomInsertRow> Inserts => Db.Set<CustomInsertRow>();
        public DbSet<CustomChangeRow> Changes => Db.Set<CustomChangeRow>();
    }

    public class TestContext : AbstractGfContext
    {
        public TestContext(string database)
            : base(new DbContextOptionsBuilder<TestContext>().UseInMemoryDatabase(database).Options)
        {
        }

        /// <summary>
        /// Each access builds new TestSets around this context, so the sets it returns all belong
        /// to the same context.
        /// </summary>
        public TestSets Sets => new TestSets(this);
    }

    public class EFCoreTests
    {
        /// <summary>
        /// xUnit builds a new instance per test, so each test gets its own in-memory database,
        /// while contexts made within one test share the same data.
        /// </summary>
        private readonly string database = Guid.NewGuid().ToString();

        [Fact]
        public void ModelBuilding_RegistersSetTypesAndFluentMappings()
        {
            using var context = new TestContext(database);

            Assert.NotNull(context.Model.FindEntityType(typeof(Item)));
            Assert.NotNull(context.Model.FindEntityType(typeof(CustomChangeRow)));
            // TestSets doesn't expose Tag or Label, so their presence and their Code keys show the
            // fluent mappings were applied.
            Assert.Equal("Code", context.Model.FindEntityType(typeof(Tag)).FindPrimaryKey().Properties.Single().Name);
            Assert.Equal("Code", context.Model.FindEntityType(typeof(Label)).FindPrimaryKey().Properties.Single().Name);
        }

        [Fact]
        public void SaveChanges_RunsUpdateTriggerAndChangeLog()
        {
            using var context = new TestContext(database);
            var item = new Item { Name = "old" };
            context.Sets.Items.Add(item);
            context.SaveChanges();

            // Saving the insert calls OnUpdate once and AddChangeLog with an empty list.
            Assert.Equal(1, item.Updates);
            Assert.Empty(item.Log.Single());

            item.Name = "new";
            context.SaveChanges();

            Assert.Equal(2, item.Updates);
            var change = item.Log[1].Single();
            // The second save reports one changed property with its old and new value.
            Assert.Equal(("Name", "old", "new"), (change.PropertyName, change.OldValue, change.NewValue));
        }

        [Fact]
        public void SaveChanges_CustomWritesReplaceDefaultWrites()
        {
            using (var context = new TestContext(database))
            {
                var inserted = new CustomInsertRow();
                context.Sets.Inserts.Add(inserted);
                context.Sets.Changes.Add(new CustomChangeRow { Id = 1, Name = "kept" });
                context.Sets.Changes.Add(new CustomChangeRow { Id = 2, Name = "kept" });
                context.SaveChanges();
                // The context hands its own DatabaseFacade to Insert.
                Assert.Same(context.Database, inserted.Database);
            }

            using (var context = new TestContext(database))
            {
                // The custom insert replaced the default one, so no row was stored, while the
                // CustomChangeRow rows were inserted normally.
                Assert.Empty(context.Sets.Inserts);
                var modified = context.Sets.Changes.Find(1);
                var deleted = context.Sets.Changes.Find(2);
                modified.Name = "changed";
                context.Sets.Changes.Remove(deleted);
                context.SaveChanges();
                // Find returns instances new to this context, so their Calls lists show only this
                // save's hooks.
                Assert.Equal(new[] { "update" }, modified.Calls);
                Assert.Equal(new[] { "delete" }, deleted.Calls);
            }

            using (var context = new TestContext(database))
            {
                // Neither the change nor the removal reached the store, since Update and Delete
                // replaced the default writes.
                Assert.Equal(new[] { "kept", "kept" }, context.Sets.Changes.OrderBy(x => x.Id).Select(x => x.Name));
            }
        }

        [Fact]
        public async Task SaveChangesAsync_AppliesHooksOnce()
        {
            using var context = new TestContext(database);
            var first = new Item();
            var second = new Item();

            context.Sets.Items.Add(first);
            await context.SaveChangesAsync();
            context.Sets.Items.Add(second);
            await context.SaveChangesAsync(true);

            // The second save only adds the second item, so the first gets no further OnUpdate or
            // log entry. The overload taking the accept-all-changes flag also applies the hooks
            // exactly once.
            Assert.Equal(1, first.Updates);
            Assert.Single(first.Log);
            Assert.Equal(1, second.Updates);
        }
    }
}
