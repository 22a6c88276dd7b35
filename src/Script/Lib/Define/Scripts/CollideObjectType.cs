namespace App.Scene.Battle.Unit
{
    /// <summary>
    /// Members are lower-case, so their ToString() text is lower-case too.
    /// </summary>
    public enum CollideObjectType
    {
        destructible_block, // 分断マスブロック
        enemy,              // 敵
        player,             // プレイヤー
        wall,               // 画面上下の障害物
        endWall,            // クリアラインのブロック
    }
}
