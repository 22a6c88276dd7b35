/*
 * Goodbye details that JsonUtility fills from the goodbye_info body field; ApiClient passes them
 * to GoodbyePopupView.
 */
using System;

namespace App.Api.Client
{
    /// <summary>
    /// GOODBYE
    /// </summary>
    [Serializable]
    public sealed class GoodbyeInfo
    {
        public string nickname;
        public int search_number;
        public int charge_stone;
    }
}
