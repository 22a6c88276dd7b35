/*
 * Rewrites the AppDefine.cs source file under the project's Assets folder so that a build targets
 * one server setup. Each AppDefine* method only fills the private static fields with a preset.
 * UpdateAppDefine then reads the file, replaces the initializer on the first matching line for
 * each field and writes the file back, so a preset call has to come first. RestoreDefaultAppDefine
 * rewrites the same lines with fixed values and needs no preset. The static fields keep their
 * values between calls, so a value set by an earlier preset and not overwritten by a later one
 * still gets written.
 */
using System;
using System.IO;
using UnityEngine;
using App.Util;

namespace App.Build
{
    public class ServerSettings
    {
        /// <summary>
        /// Resolved once from Application.dataPath when the class is first used. Every read and
        /// write below goes through this one file.
        /// </summary>
        private static readonly string path = Path.Combine(Application.dataPath , "App/Define/AppDefine.cs");

        private static string ApiUrlPrefix              = null;
        private static string AssetBundleUrlPrefix      = null;
        private static bool UseFoxAanalysis             = false;
        private static bool UseStub                     = false;         // スタブデータを使うかどうか
        /// <summary>
        /// With no preset called, this holds the enum default Staging, the first ServerConfig
        /// member, and UpdateAppDefine would write SelectServer.ServerConfig.Staging.
        /// </summary>
        private static SelectServer.ServerConfig serverCongif;
        /// <summary>
        /// These four are set by only some presets and are written only when non-empty. A preset
        /// that leaves them null therefore leaves the file's current values in place.
        /// </summary>
        private static string GooglePubKey              = null;
        private static string photonAppID               = null;
        private static string lineMultiPlayInviteUrl    = null;
        private static string lineMultiPlayInviteMarcketUrl = null;

        /// <summary>
        /// The alpha and planner presets differ only in the API host and the ServerConfig value.
        /// Neither touches GooglePubKey or the multiplayer fields.
        /// </summary>
        public static void AppDefineAplha ()
        {
            ApiUrlPrefix = "http://alpha.api-dev.example";
            AssetBundleUrlPrefix = "https://assets-dev.example/1.0.0";
            UseFoxAanalysis = false;
            UseStub = false;
            serverCongif = SelectServer.ServerConfig.Alpha;
        }

        public static void AppDefinePlanner()
        {
            ApiUrlPrefix = "http://planner.api-dev.example";
            AssetBundleUrlPrefix = "https://assets-dev.example/1.0.0";
            UseFoxAanalysis = false;
            UseStub = false;
            serverCongif = SelectServer.ServerConfig.Planner;
        }

        public static void AppDefineStaging()
        {
            // ... STAGINGサーバ
            ApiUrlPrefix = "https://staging.api.example";
            AssetBundleUrlPrefix = "https://assets-dev.example/1.0.0";
            UseFoxAanalysis = false;
            UseStub = false;
            serverCongif = SelectServer.ServerConfig.Staging;
            GooglePubKey = "YOUR_GOOGLE_PLAY_PUBLIC_KEY_STAGING";
        }

        /// <summary>
        /// The only preset that turns UseFoxAanalysis on and sets the Photon and LINE invite
        /// fields.
        /// </summary>
        public static void AppDefineProduction ()
        {
            ApiUrlPrefix = "https://production.api.example";
            AssetBundleUrlPrefix = "https://assets.example/1.0.0";
            UseStub = false;
            UseFoxAanalysis = true;
            serverCongif = SelectServer.ServerConfig.Production;
            photonAppID = "YOUR_PHOTON_APP_ID";
            lineMultiPlayInviteUrl = "http://game.example/multi/";
            lineMultiPlayInviteMarcketUrl = "http://game.example/store.html";
        }

        /// <summary>
        /// Starts from the alpha preset, so the stub and analysis flags come from it. It then
        /// points both URL prefixes at port 3000 on the local host and marks the config LocalHost.
        /// </summary>
        public static void AppDefineLocalHost()
        {
            AppDefineAplha();
            ApiUrlPrefix = "http://localhost:3000";
            AssetBundleUrlPrefix = "http://localhost:3000";
            serverCongif = SelectServer.ServerConfig.LocalHost;
        }

        /// <summary>
        /// The NoServer and StageCreator presets both turn UseStub on and set ServerConfig to None.
        /// They differ only in the text written into ApiUrlPrefix.
        /// </summary>
        public static void AppDefineNoServer ()
        {
            ApiUrlPrefix = "NO SERVER";
            AssetBundleUrlPrefix = "https://assets-dev.example/1.0.0";
            UseStub = true;
            UseFoxAanalysis = false;
            serverCongif = SelectServer.ServerConfig.None;
        }

        public static void AppDefineStageCreator ()
        {
            ApiUrlPrefix = "STAGE CREATOR";
            AssetBundleUrlPrefix = "https://assets-dev.example/1.0.0";
            UseStub = true;
            UseFoxAanalysis = false;
            serverCongif = SelectServer.ServerConfig.None;
        }

        /// <summary>
        /// Each Update* call edits the lines array in place, and nothing reaches disk until
        /// WriteAllLines at the end. An exception partway through therefore leaves the file as it
        /// was.
        /// </summary>
        public static void UpdateAppDefine()
        {
            var lines = File.ReadAllLines(path);
            UpdateStringLine(lines, nameof(ApiUrlPrefix), ApiUrlPrefix);
            UpdateStringLine(lines, nameof(AssetBundleUrlPrefix), AssetBundleUrlPrefix);
            UpdateBoolLine(lines, nameof(UseStub), UseStub);
            UpdateBoolLine(lines, nameof(UseFoxAanalysis), UseFoxAanalysis);
            // The enum is written as a qualified member name, so Production becomes
            // SelectServer.ServerConfig.Production. The line this produces needs SelectServer to
            // be visible from AppDefine.cs.
            UpdateEnum(lines, nameof(serverCongif), "SelectServer.ServerConfig." + serverCongif.ToString());
            //アプリストアのパブリックキーが分かったので入れておく
            if (!string.IsNullOrEmpty(GooglePubKey)){
                UpdateStringLine(lines, nameof(GooglePubKey), GooglePubKey);    
            }
            if (!string.IsNullOrEmpty(photonAppID))
            {
                // These three names are passed as literals rather than with nameof because they
                // differ in case from the private fields here, for example photonAppID versus
                // PhotonAppID.
                UpdateStringLine(lines, "PhotonAppID", photonAppID);    
            }
            if (!string.IsNullOrEmpty(lineMultiPlayInviteUrl))
            {
                UpdateStringLine(lines, "LineMultiPlayInviteUrl", lineMultiPlayInviteUrl);
            }
            if (!string.IsNullOrEmpty(lineMultiPlayInviteMarcketUrl))
            {
                UpdateStringLine(lines, "LineMultiPlayInviteMarcketUrl", lineMultiPlayInviteMarcketUrl);
            }

            File.WriteAllLines(path, lines);
        }

        /// <summary>
        /// Strips the initializers from the two URL prefixes and from serverCongif, which leaves
        /// bare declarations. It forces UseStub true and UseFoxAanalysis false and writes fixed
        /// strings into the other four lines. The static preset fields are ignored.
        /// </summary>
        public static void RestoreDefaultAppDefine()
        {
            var lines = File.ReadAllLines(path);
            //変えなれるものは空に
            ClearVariable(lines, nameof(ApiUrlPrefix));
            ClearVariable(lines, nameof(AssetBundleUrlPrefix));
            //変えられないものは変更する
            UpdateBoolLine(lines, nameof(UseStub), true);
            UpdateBoolLine(lines, nameof(UseFoxAanalysis), false);
            ClearVariable(lines, nameof(serverCongif));
            //アプリストアのパブリックキーが分かったので入れておく
            UpdateStringLine(lines, nameof(GooglePubKey), "YOUR_GOOGLE_PLAY_PUBLIC_KEY");    
            UpdateStringLine(lines, "PhotonAppID", "YOUR_PHOTON_APP_ID_DEV");
            UpdateStringLine(lines, "LineMultiPlayInviteUrl", "https://invite.example");
            UpdateStringLine(lines, "LineMultiPlayInviteMarcketUrl", "https://invite.example/market.html");
            File.WriteAllLines(path, lines);
        }

        /// <summary>
        /// Only the first matching line changes, because of the break, and with no match the array
        /// stays untouched. For value v, the line public static string ApiUrlPrefix = "old"; is cut
        /// by CleanLine to public static string ApiUrlPrefix and rebuilt as public static string
        /// ApiUrlPrefix = "v";.
        /// </summary>
        private static void UpdateStringLine (string[] lines, string variableName, string value)
        {
            for ( int i = 0; i < lines.Length; i++ )
            {
                if (IsLineTarget(lines[i], variableName))
                {
                    string currentLine = lines[i];
                    currentLine = CleanLine(currentLine);
                    currentLine = string.Format("{0}= \"{1}\";", currentLine, value);
                    lines[i] = currentLine;
                    break;
                }
            }
        }

        private static void UpdateBoolLine (string[] lines, string variableName, bool value)
        {
            for ( int i = 0; i < lines.Length; i++ )
            {
                if (IsLineTarget(lines[i], variableName))
                {
                    string currentLine = lines[i];
                    currentLine = CleanLine(currentLine);
                    // bool.ToString gives True or False, so the result is lowercased into a C#
                    // literal. A line ending in UseStub = false; becomes UseStub = true;.
                    currentLine = string.Format("{0}= {1};", currentLine, value.ToString().ToLower());
                    lines[i] = currentLine;
                    break;
                }
            }
        }

        /// <summary>
        /// Works like UpdateBoolLine but writes value as given, without quotes. The value must
        /// therefore already be valid C#, such as a qualified enum member.
        /// </summary>
        private static void UpdateEnum (string[] lines, string variableName, string value)
        {
            for ( int i = 0; i < lines.Length; i++ )
            {
                if (IsLineTarget(lines[i], variableName))
                {
                    string currentLine = lines[i];
                    currentLine = CleanLine(currentLine);
                    currentLine = string.Format("{0}= {1};", currentLine, value);
                    lines[i] = currentLine;
                    break;
                }
            }
        }

        /// <summary>
        /// Turns a line such as X = "a"; into X ; which is a declaration with no initializer. A
        /// line without '=' is cut at its ';' and gets the ';' back, so it comes out unchanged.
        /// </summary>
        private static void ClearVariable (string[] lines, string variableName)
        {
            for ( int i = 0; i < lines.Length; i++ )
            {
                if (IsLineTarget(lines[i], variableName))
                {
                    string currentLine = lines[i];
                    currentLine = CleanLine(currentLine);
                    currentLine += ";";
                    lines[i] = currentLine;
                    break;
                }
            }
        }

        /// <summary>
        /// ファイルの中の一行が、目的の変数名を含んでいるか判定する。
        /// コメントアウトした行が目的以外なので、各種クリーンアップは要らない。
        /// </summary>
        /// <param name="line">行。</param>
        /// <param name="variableName">変数名。</param>
        private static bool IsLineTarget(string line, string variableName)
        {
            // This is a plain substring test. The first line that contains the name anywhere
            // matches, even when the name is only part of a longer name. Lines containing '///' or
            // any '*' are skipped, but lines with only '//' are not.
            return line.Contains(variableName)
                && ! line.Contains("///")
                && ! line.Contains("*");
        }

        /// <summary>
        /// Keeps everything before the first '=', or, when there is none, everything before the
        /// first ';'. The space before '=' is kept, which is why callers append "= " directly. A
        /// line with neither character makes IndexOf return -1, and Remove then throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private static string CleanLine(string line)
        {
            if (line.Contains("="))
            {
                return line.Remove(line.IndexOf('='), line.Length - line.IndexOf('='));
            }
            else
            {
                return line.Remove(line.IndexOf(';'), line.Length - line.IndexOf(';'));
            }
        }



    }
}
