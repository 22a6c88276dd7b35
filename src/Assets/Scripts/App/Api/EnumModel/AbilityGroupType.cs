/*
 * Names the ability groups, with all at value zero.
 */
namespace App.Api.EnumModel
{
    /// <summary>
    /// アビリティの大分類.
    /// </summary>
    public enum AbilityGroupType
    {
        all,
        attack,
        destroy,
        hate,
    }
}
