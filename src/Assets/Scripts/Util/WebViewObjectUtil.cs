/*
 * Creates a WebViewObject as a child of parent, routes JavaScript messages to an optional
 * callback, applies margins and starts loading the URL. On iOS, Android and the macOS player and
 * editor it then injects a script that, once the page's load event fires, defines
 * window.Unity.call. That function adds and immediately removes an iframe whose src is "unity:"
 * followed by the message.
 */
using System;
using UnityEngine;

namespace App.Util
{
    /// <summary>
    /// WebView Object関連の共通処理を管理するクラス
    /// </summary>
    public static class WebViewObjectUtil
    {
        /// <summary>
        /// 初期化
        /// </summary>
        public static WebViewObject Init( string url,
                                          GameObject parent,
                                          Action<string> jsCallback = null,
                                          int marginLeft = 0,
                                          int marginTop = 0,
                                          int marginRight = 0,
                                          int marginBottom = 0,
                                          bool transparent = false)
        {
            //新規ゲームオブジェクト作成
            var webViewObject = new GameObject("WebViewObject").AddComponent<WebViewObject>();
            webViewObject.transform.parent = parent.transform;

            //userAgent のみ明示的に指定
            const string userAgent = "Mozilla/5.0 (iPhone; CPU iPhone OS 7_1_2 like Mac OS X) AppleWebKit/537.51.2 (KHTML, like Gecko) Version/7.0 Mobile/11D257 Safari/9537.53";
            // The same mobile Safari user agent is sent on every platform; the wrapper drops
            // messages when jsCallback is null.
            webViewObject.Init(
                    (string jsCall) =>
                    {
                        if (jsCallback != null)
                        {
                            jsCallback(jsCall);
                        }
                    },
                transparent,
                ua: userAgent,
                enableWKWebView: false
            );

            // All margins default to zero.
            webViewObject.SetMargins(marginLeft, marginTop, marginRight, marginBottom);
            webViewObject.LoadURL(url);

            //https://docs.unity3d.com/ScriptReference/RuntimePlatform.html
            switch(Application.platform)
            {
                case RuntimePlatform.IPhonePlayer:
                case RuntimePlatform.Android:
                case RuntimePlatform.OSXPlayer:
                case RuntimePlatform.OSXEditor:
                    // Installed through a load listener, so window.Unity exists only after the
                    // page's load event; on other platforms no window.Unity is defined.
                    webViewObject.EvaluateJS(
                            "window.addEventListener('load', function() {" +
                            "    window.Unity = {" +
                            "        call:function(msg) {" +
                            "            var iframe = document.createElement('IFRAME');" +
                            "            iframe.setAttribute('src', 'unity:' + msg);" +
                            "            document.documentElement.appendChild(iframe);" +
                            "            iframe.parentNode.removeChild(iframe);" +
                            "            iframe = null;" +
                            "        }" +
                            "    }" +
                            "}, false);"
                    );
                    break;
            }

            return webViewObject;
        }
    }
}
