/*
 * Fluent configuration for one entity type, found and applied by reflection.
 */
namespace Peltara.Framework.EFCore.Interfaces
{
    using Microsoft.EntityFrameworkCore.Metadata.Builders;

    public interface IFluentMapping<T>
        where T : class
    {
        void ConfigureEntity(EntityTypeBuilder<T> config);
    }
}
