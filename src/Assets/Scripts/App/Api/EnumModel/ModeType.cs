namespace App.Api.EnumModel
{
    /// <summary>
    /// モードの種類.
    /// </summary>
    public enum ModeType
    {
        /// <summary>
        /// This is the sole member, so its value is 0, the enum's default.
        /// </summary>
        change_parameter,
    }
}
