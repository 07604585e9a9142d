/*
 * Entity that performs its own delete instead of EF's.
 */
namespace Peltara.Framework.EFCore.Interfaces
{
    using Microsoft.EntityFrameworkCore.Infrastructure;

    public interface ICustomDelete
    {
        void Delete(DatabaseFacade db);
    }
}
