/*
 * Numeric comparison kinds that AlarmValue switches on per level; unlisted codes leave that
 * level's bit untouched.
 */
namespace MelviRix.Math
{
    /// <summary>
    /// 알람비교타입
    /// </summary>
    internal enum AlarmComparsonTypes
    {
        OVERVALUE = 1,
        LIMITVALUE = 2,
        INCREASE = 5,
        DECREASE = 6,
        DELAYOVERVALUE = 7,
        DELAYLIMITVALUE = 8
    }
}
