/*
 * Base for classes grouping DbSet properties, sharing the owning context.
 */
namespace Peltara.Framework.EFCore
{
    using Microsoft.EntityFrameworkCore;

    public abstract class BaseSet
    {
        protected readonly DbContext Db;

        protected BaseSet(DbContext db)
        {
            this.Db = db;
        }
    }
}
