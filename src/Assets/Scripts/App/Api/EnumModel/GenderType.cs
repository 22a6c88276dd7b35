/*
 * Unknown comes first, so a default-initialised value is unknown.
 */
namespace App.Api.EnumModel
{
    /// <summary>
    /// 性別.
    /// </summary>
    public enum GenderType
    {
        unknown,
        male,
        female,
    }
}
