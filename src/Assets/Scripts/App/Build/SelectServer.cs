/*
 * Inspector component, running in edit mode too, that holds one ServerConfig choice.
 * ServerSettings writes these member names into generated code.
 */
using UnityEngine;
using App.Util;

namespace App.Build
{
    [ExecuteInEditMode]
    public class SelectServer : MonoBehaviour
    {
        [Header("サーバーの設定")]
        public ServerConfig serverConfig;

        public enum ServerConfig
        {
            Staging,
            Alpha,
            Production,
            Planner,
            LocalHost,
            None
        }
    }
}
