/*
 * Serializable user identity holding client_code and search_number; BackupUrl and RestoreUrl
 * append client_code and webview=no as query parameters to base URLs from ExternalUrlDefine.
 */
using System;
using App.Define;

namespace App.Api.DomainModel
{
    [Serializable]
    public sealed class User
    {
        public User()
        {
        }

        public string client_code;
        public int search_number;


        internal string BackupUrl
        {
            get { return ExternalUrlDefine.BackupUrl + "?client_code=" + client_code + "&webview=no"; }
        }

        internal string RestoreUrl
        {
            get { return ExternalUrlDefine.RestoreUrl + "?client_code=" + client_code + "&webview=no"; }
        }
    }
}
