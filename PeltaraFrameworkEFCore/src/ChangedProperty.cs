/*
 * One modified property with its original and current value.
 */
namespace Peltara.Framework.EFCore
{
    public class ChangedProperty
    {
        public string PropertyName { get; set; }

        public object OldValue { get; set; }

        public object NewValue { get; set; }
    }
}
