namespace App.Api.EnumModel
{
    /// <summary>
    /// 初回クリア報酬の種類.
    /// </summary>
    public enum FirstClearType
    {
        /// <summary>
        /// stage is 0 and quest is 1; an unset value reads as stage.
        /// </summary>
        stage,
        quest,
    }
}
