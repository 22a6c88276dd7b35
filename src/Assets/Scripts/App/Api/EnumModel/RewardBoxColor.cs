/*
 * Each value is a box material index: bronze is 0, silver is 1, gold is 2.
 */
namespace App.Api.EnumModel
{
    /// <summary>
    /// 宝箱の色（値は宝箱マテリアルの番号）.
    /// </summary>
    public enum RewardBoxColor
    {
        bronze,
        silver,
        gold,
    }
}
