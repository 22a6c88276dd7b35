namespace App.Api.EnumModel
{
    /// <summary>
    /// アビリティの発動条件.
    /// </summary>
    public enum AbilityTriggerType
    {
        /// <summary>
        /// gender is 0 and race is 1; add new triggers after them so existing numbers stay the
        /// same.
        /// </summary>
        gender,
        race,
    }
}
