/*
 * Entity hook that records a change log during SaveChanges, receiving the modified properties.
 */
namespace Peltara.Framework.EFCore.Interfaces
{
    using System.Collections.Generic;
    using Microsoft.EntityFrameworkCore;
    using Microsoft.EntityFrameworkCore.ChangeTracking;

    public interface IChangeLog
    {
        void AddChangeLog(DbContext context, EntityEntry entry, List<ChangedProperty> changedProperties);
    }
}
