/*
 * Entity that performs its own insert instead of EF's.
 */
namespace Peltara.Framework.EFCore.Interfaces
{
    using Microsoft.EntityFrameworkCore.Infrastructure;

    public interface ICustomInsert
    {
        void Insert(DatabaseFacade db);
    }
}
