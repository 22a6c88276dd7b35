namespace App.Api.EnumModel
{
    /// <summary>
    /// 種族.
    /// </summary>
    public enum RaceType
    {
    }
}
