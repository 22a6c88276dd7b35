namespace App.Consts
{
    /// <summary>
    /// アプリ共通の定数.
    /// </summary>
    public static class Constants
    {
    }
}
