namespace App.Util
{
    using UnityEngine;

    public static class LineUtil
    {
        // LINEメッセージ API Endpoint
        private const string LineAPIEndpoint = "http://line.me/R/msg/text/";

        /// <summary>
        /// Sends message.指定したメッセージを添えて LINE を起動します
        /// </summary>
        /// <param name="message">Message.</param>
        public static void SendMessage(string message)
        {
            // URL-escaping keeps spaces, & and ? in the message from breaking the query string.
            string url = LineAPIEndpoint + "?" + WWW.EscapeURL(message);
            Application.OpenURL(url);
        }
    }
}
