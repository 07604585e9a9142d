/*
 * Two kinds of time, local player time and UTC, stored as integers 0 and 1.
 */
namespace Peltara.Framework.CustomTypes
{
    public enum GfDateTimeKind : int
    {
        LocalPlayerTime = 0,
        Utc = 1
    }
}
