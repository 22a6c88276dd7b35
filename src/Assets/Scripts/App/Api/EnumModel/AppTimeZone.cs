/*
 * Time-of-day values: all is zero, followed by morning, afternoon and night.
 */
namespace App.Api.EnumModel
{
    /// <summary>
    /// 時間帯.
    /// </summary>
    public enum AppTimeZone
    {
        all,
        morning,
        afternoon,
        night,
    }
}
