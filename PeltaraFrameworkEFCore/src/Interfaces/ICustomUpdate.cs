/*
 * Entity that performs its own update instead of EF's.
 */
namespace Peltara.Framework.EFCore.Interfaces
{
    using Microsoft.EntityFrameworkCore.Infrastructure;

    public interface ICustomUpdate
    {
        void Update(DatabaseFacade db);
    }
}
