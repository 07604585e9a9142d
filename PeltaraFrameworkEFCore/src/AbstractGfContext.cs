/*
 * Base DbContext that runs entity hooks before saving and builds its model by reflection. Before
 * SaveChanges and SaveChangesAsync persist anything, tracked entries go through three passes:
 * deleted, then added, then modified. In these passes entities can write change logs, stamp
 * themselves, and replace EF's own insert, update or delete with their own work against the
 * Database facade. During model creation, entity types are first collected from DbSet properties
 * on BaseSet-derived properties of the concrete context. IFluentMapping<> classes found in loaded
 * assemblies then configure their entities through ModelBuilder.Entity<T>().
 */
namespace Peltara.Framework.EFCore
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Threading;
    using System.Threading.Tasks;
    using Peltara.Framework.EFCore.Interfaces;
    using Microsoft.EntityFrameworkCore;
    using Microsoft.EntityFrameworkCore.ChangeTracking;
    using Microsoft.EntityFrameworkCore.Infrastructure;
    using Microsoft.EntityFrameworkCore.Metadata;
    using Microsoft.EntityFrameworkCore.Metadata.Builders;

    public abstract class AbstractGfContext : DbContext
    {
        protected AbstractGfContext()
        {
        }

        protected AbstractGfContext(DbContextOptions options)
            : base(options)
        {
        }

        /// <summary>
        /// The hooks run first, so the base save only persists entries still left in Added,
        /// Modified or Deleted state.
        /// </summary>
        public override int SaveChanges()
        {
            this.ApplyCustomSaveOperations();
            return base.SaveChanges();
        }

        /// <summary>
        /// The hooks run synchronously before the asynchronous save starts, so custom Insert,
        /// Update and Delete calls are neither awaited nor given the cancellation token.
        /// </summary>
        public override Task<int> SaveChangesAsync(bool acceptAllChangesOnSuccess, CancellationToken cancellationToken = default)
        {
            this.ApplyCustomSaveOperations();

            return base.SaveChangesAsync(acceptAllChangesOnSuccess, cancellationToken);
        }

        public override Task<int> SaveChangesAsync(CancellationToken cancellationToken = default)
        {
            // The base routes to SaveChangesAsync(bool, CancellationToken), which applies the hooks.
            return base.SaveChangesAsync(cancellationToken);
        }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            // Set-derived entity types are added first. The fluent mappings then reach them
            // through Entity<T>(), which also adds any entity type not registered yet.
            this.RegisterSetTypes(modelBuilder);
            this.RegisterEntityConfigurations(modelBuilder);

            base.OnModelCreating(modelBuilder);
        }

        /// <summary>
        /// Walks the base-type chain comparing open generic definitions, stopping at object or
        /// null. For example, with class MySet&lt;T&gt; : DbSet&lt;T&gt;, checking MySet&lt;&gt;
        /// fails on itself but matches on its base DbSet&lt;T&gt;.
        /// </summary>
        private static bool IsSubclassOfRawGeneric(Type generic, Type toCheck)
        {
            while (toCheck != null && toCheck != typeof(object))
            {
                var cur = toCheck.IsGenericType ? toCheck.GetGenericTypeDefinition() : toCheck;
                if (generic == cur)
                {
                    return true;
                }

                toCheck = toCheck.BaseType;
            }

            return false;
        }

        /// <summary>
        /// Only properties flagged IsModified are returned, each with its original and current
        /// value. An entity whose Name went from "a" to "b" yields one entry: Name, "a", "b".
        /// </summary>
        private static List<ChangedProperty> GetChangedProperties(EntityEntry entry)
        {
            return entry.Properties
                .Where(p => p.IsModified)
                .Select(x => x.Metadata)
                .Select(p => new ChangedProperty
                {
                    PropertyName = p.Name,
                    OldValue = entry.OriginalValues[p],
                    NewValue = entry.CurrentValues[p],
                })
                .ToList();
        }

        /// <summary>
        /// Deleted, added and modified entries are handled in that order. A custom operation moves
        /// its entry out of that state, so EF then issues no SQL of its own for it.
        /// </summary>
        private void ApplyCustomSaveOperations()
        {
            // Each pass copies its entries with ToList because the loop changes entry states while
            // iterating.
            foreach (var entry in this.ChangeTracker.Entries().Where(p => p.State == EntityState.Deleted).ToList())
            {
                (entry.Entity as IChangeLog)?.AddChangeLog(this, entry, new List<ChangedProperty>());

                if (entry.Entity is ICustomDelete c)
                {
                    c.Delete(this.Database);
                    // Detaching keeps EF from issuing its own delete after the custom one.
                    entry.State = EntityState.Detached;
                }
            }

            // Added entities are logged with an empty change list, after OnUpdate has run.
            foreach (var entry in this.ChangeTracker.Entries().Where(p => p.State == EntityState.Added).ToList())
            {
                (entry.Entity as IUpdateTrigger)?.OnUpdate();
                (entry.Entity as IChangeLog)?.AddChangeLog(this, entry, new List<ChangedProperty>());

                if (entry.Entity is ICustomInsert c)
                {
                    c.Insert(this.Database);
                    // Marking the entry Unchanged skips EF's insert and keeps the entity tracked.
                    // It also keeps the entry out of the modified pass below.
                    entry.State = EntityState.Unchanged;
                }
            }

            // Entries a custom insert just set to Unchanged do not appear here.
            foreach (var entry in this.ChangeTracker.Entries().Where(p => p.State == EntityState.Modified).ToList())
            {
                (entry.Entity as IUpdateTrigger)?.OnUpdate();
                (entry.Entity as IChangeLog)?.AddChangeLog(this, entry, GetChangedProperties(entry));

                if (entry.Entity is ICustomUpdate c)
                {
                    c.Update(this.Database);
                    // Unchanged stops EF from sending its own update after the custom one.
                    entry.State = EntityState.Unchanged;
                }
            }
        }

        /// <summary>
        /// Register all classes that implement IFluentMapping
        /// </summary>
        private void RegisterEntityConfigurations(ModelBuilder modelBuilder)
        {
            var configurationsToLoad = new List<Type>();

            // Only assemblies already loaded into the AppDomain when the model is built are
            // scanned.
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                try
                {
                    // Abstract mapping classes are not applied. A mapping class is skipped when its
                    // non-abstract base class already implements the mapping interface, so an
                    // inherited mapping is applied only once.
                    configurationsToLoad.AddRange(
                        assembly.GetTypes()
                            .Where(p => p.IsClass && !p.IsAbstract && p.GetInterfaces().Any(i =>
                                                                i.IsGenericType &&
                                                                i.GetGenericTypeDefinition() == typeof(IFluentMapping<>)))
                            .Where(x => !(x.BaseType?.IsClass ?? false) || x.BaseType.IsAbstract || !x.BaseType.GetInterfaces().Any(i => i.IsGenericType &&
                                                                                              i.GetGenericTypeDefinition() == typeof(IFluentMapping<>))));
                }
                catch (ReflectionTypeLoadException e)
                {
                    // GetTypes threw, so no mapping classes are taken from this assembly; only the
                    // loader errors are printed.
                    Console.WriteLine($"Assembly {assembly.FullName} threw Exception: {e.Message}");
                    foreach (var x in e.LoaderExceptions)
                    {
                        Console.WriteLine(x);
                    }
                }
                catch (Exception)
                {
                    // ignore
                }
            }

            // Selects the parameterless generic Entity<TEntity>() overload, which returns an
            // EntityTypeBuilder<TEntity>.
            var entityMethod =
                typeof(ModelBuilder)
                    .GetMethods()
                    .FirstOrDefault(x =>
                        x.Name == "Entity" &&
                        x.IsGenericMethod &&
                        x.GetParameters().Length == 0);

            foreach (var configType in configurationsToLoad)
            {
                // A mapping class must implement IFluentMapping<> for exactly one entity type, or
                // Single throws.
                var entityType = configType.GetInterfaces().Single(x => x.IsGenericType &&
                                                                        x.GetGenericTypeDefinition() == typeof(IFluentMapping<>))
                                                            .GetGenericArguments().First();

                var typedEntityMethod = entityMethod?.MakeGenericMethod(entityType);
                // nonPublic true lets a private parameterless constructor be used.
                var instance = Activator.CreateInstance(configType, true);
                var entityMethodResult = typedEntityMethod?.Invoke(modelBuilder, null);

                Console.WriteLine(configType);
                // The method is looked up on the interface, so explicitly implemented
                // ConfigureEntity methods are invoked too.
                typeof(IFluentMapping<>).MakeGenericType(entityType).GetMethod("ConfigureEntity")?.Invoke(instance, new[] { entityMethodResult });
            }
        }

        private void RegisterSetTypes(ModelBuilder modelBuilder)
        {
            // For a context property Orders of a BaseSet subtype holding DbSet<Order> Items, this
            // yields typeof(Order). Set types deriving from DbSet<> also match.
            var domainTypeSets = this.GetType().GetProperties().Where(x =>
                                                                x.PropertyType.IsSubclassOf(typeof(BaseSet)))
                                                        .SelectMany(x =>
                                                            x.PropertyType.GetProperties().Where(sub =>
                                                                                             sub.PropertyType.IsGenericType &&
                                                                                             IsSubclassOfRawGeneric(typeof(DbSet<>), sub.PropertyType.GetGenericTypeDefinition())))
                                                        .Select(x => x.PropertyType.GetGenericArguments().First());

            foreach (var item in domainTypeSets)
            {
                Console.WriteLine(item.FullName);
                // Entity(Type) returns the existing builder for a type seen before, so repeated
                // types do no harm.
                modelBuilder.Entity(item);
            }
        }
    }
}
