/*
 * Declaration order is sort order. Tank is zero and is also JobCharacterMaster's default role.
 */
namespace App.Api.EnumModel
{
    /// <summary>
    /// ロール（並び順はソート順）.
    /// </summary>
    public enum RoleType
    {
        tank,
        physical_attacker,
        magical_attacker,
        assist,
        healer,
    }
}
