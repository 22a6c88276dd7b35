/*
 * Detail-scene view kinds pinned to 0 to 3, plus WrapType, whose Character is 0 and the other
 * three follow by position.
 */
namespace App.View.Character.Detail
{
    /// <summary>
    /// キャラ詳細画面閲覧タイプ.
    /// </summary>
    internal enum CharacterDetailSceneViewType
    {
        Box = 0,
        SupportCharacter = 1,
        JobChange = 2,
        GachaMedal = 3
    }

    public enum WrapType
    {
        Character = 0, //キャラ画像
        Skill,         //   スキル
        Combo,         //　連携スキル
        Ability        //   アビリティ
    }
}
