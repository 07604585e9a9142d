/*
 * Hook called on added and modified entities before saving.
 */
namespace Peltara.Framework.EFCore.Interfaces
{
    public interface IUpdateTrigger
    {
        void OnUpdate();
    }
}
