/*
 * Collision responses, with reflection at zero and no_back last at three.
 */
namespace App.Api.EnumModel
{
    /// <summary>
    /// 衝突時の挙動.
    /// </summary>
    public enum CollisionType
    {
        reflection,
        penetration,
        dissapear,
        no_back,
    }
}
