/*
 * Popup presets: Confirm is 0, the default, and Result is 1.
 */
namespace App.View.MedalExchange
{
    /// <summary>
    /// メダル交換ポップアッププリセット.
    /// </summary>
    internal enum MedalExchangePopupType
    {
        Confirm = 0,
        Result = 1,
    }
}
