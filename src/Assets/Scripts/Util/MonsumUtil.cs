/*
 * Shared helpers: a time-of-day bucket from the local clock, storage sizes in MB, UI effect
 * spawning at render queue 4000, CSV row lookup and slicing, rounding and tangent math, and battle
 * random numbers. While in a Photon room, battle randoms come from a System.Random seeded with
 * battleData.seed, so the same seed yields the same sequence; outside a room they come from
 * UnityEngine.Random. The static rmd is shared state between GenerateRandomNumber and
 * GenerateSingleRandomNumber.
 */
using System;
using System.IO;
using System.Linq;
using App.Api.EnumModel;
using App.Common;
using App.Data.Cache;
using UnityEngine;
using Object = UnityEngine.Object;

namespace App.Util
{
    public static class MonsumUtil
    {
        /// <summary>
        /// 4000 is Unity's Overlay queue value, drawn after the Transparent queue (3000).
        /// </summary>
        private const int UiEffectRenderQueue = 4000;

        public static AppTimeZone AppTimeZoneNow
        {
            // Uses device local time from DateTime.Now.
            get { return DateTime.Now.GetAppTimeZone(); }
        }

        public static int AvailableStorageMB
        {
            get
            {
                return AndroidUtil.AvailableDataStorageBytes.ToMB();
            }
        }

        public static int PersistentDataTotalMB
        {
            get
            {
                return MonsumUtil.GetDirectorySize(Application.persistentDataPath).ToMB();
            }
        }

        /// <summary>
        /// Hours 6-11 are morning, 12-17 afternoon, and everything else (18-23 and 0-5) night; e.g.
        /// 05:59 is night and 06:00 is morning.
        /// </summary>
        public static AppTimeZone GetAppTimeZone(this DateTime time)
        {
            if (6 <= time.Hour && time.Hour < 12)
            {
                return AppTimeZone.morning;
            }
            if (12 <= time.Hour && time.Hour < 18)
            {
                return AppTimeZone.afternoon;
            }
            return AppTimeZone.night;
        }

        //エフェクト系
        #region UI用エフェクト生成
        public static GameObject ShowUiEffect(GameObject prefab, Vector3 position, float destroy , Transform parent = null, bool isParentBasePosition = false)
        {
            // Spawned at position in world space; with isParentBasePosition, the same vector is
            // reapplied as a local offset from parent after reparenting.
            var effectLagelyObject = Object.Instantiate(prefab, position, Quaternion.identity) as GameObject;

            // Assigning transform.parent keeps the world position; a null parent leaves the effect
            // at the scene root.
            effectLagelyObject.transform.parent = parent;
            
            if (isParentBasePosition)
            {
                effectLagelyObject.transform.localPosition = position;
            }
            
            // Each renderer's material instance gets queue 4000; GetComponentsInChildren includes
            // the root, so root renderers are covered by both lines.
            effectLagelyObject.GetComponents<Renderer>().ForEach(x => x.material.renderQueue = UiEffectRenderQueue);
            effectLagelyObject.GetComponentsInChildren<Renderer>().ForEach(x => x.material.renderQueue = UiEffectRenderQueue);

            // A destroy time of zero or less keeps the effect until something else removes it.
            if (destroy > 0)
            {
                Object.Destroy(effectLagelyObject, destroy);
            }

            return effectLagelyObject;
        }
        #endregion UI用エフェクト生成

        //ユーティリティ系
        #region 汎用
        public static string[] GetLineKeyCsv(string[][] csv , string key)
        {
            // The literal "none" means no row.
            if (key == "none")
            {
                return null;
            }

            // Starts at 1 to skip the header row, matches on the first column, and returns the
            // first matching row.
            for (int i = 1; i < csv.Length ; i++)
            {
                if (csv[i][0] == key)
                {
                    return csv[i];
                }
            }

            return null;
        }
        /// <summary>
        /// Copies num entries starting at initIndex, e.g. initIndex 3 and num 2 give csv[3] and
        /// csv[4]; running past the end throws IndexOutOfRangeException.
        /// </summary>
        public static string[] CreateSkills(int initIndex, int num, string[] csv)
        {
            int index = 0;
            string[] wk = new string[num];

            for (int i = initIndex; i < initIndex + num; i++)
            {
                wk[index] = csv[i];
                index++;
            }

            return wk;
        }

        public static string[] CreateSkills<T>(T[] data)
        {
            string[] wk = new string[data.Length];
            for (int i = 0; i < data.Length; i++)
            {
                wk[i] = data[i].ToString();
            }
            return wk;
        }
        #endregion 汎用



        public static float Round(float value, int digits)
        {
            // Example: Round(3.14159f, 2) multiplies by 100 to get 314.159, rounds to 314 and
            // divides back to 3.14; Mathf.Round sends an exact .5 to the even neighbour.
            float mult = Mathf.Pow(10.0f, (float)digits);
            return Mathf.Round(value * mult) / mult;
        }

        /// <summary>
        /// 指定したvector3の大きさを変更して返します
        /// </summary>
        public static Vector3 IncreaseSizeVector(Vector3 vector, float scale, bool ignoreXAxys = true)
        {
            // Scales x and z only and keeps y, e.g. (1, 2, 3) with scale 2 gives (2, 2, 6).
            return new Vector3(vector.x * scale, vector.y, vector.z * scale);
        }

        public static float Tangent(float angle)
        {
            // Exactly 90 and 270 are passed to Mathf.Tan as 89 and 269; every other angle passes
            // unchanged.
            if(angle == 90)
            {
                return Mathf.Tan(angle - 1);
            }
            else if(angle == 270)
            {
                return Mathf.Tan(angle - 1);
            }
            return Mathf.Tan(angle);
        }

        //ランダム系
        #region RandomSection
        static System.Random rmd;

        public static bool loadingCharacter = false;

        public static void SetSeed ()
        {
            // Seeds only while in a Photon room; outside a room rmd keeps whatever it held before.
            if(PhotonNetwork.inRoom)
            {
                rmd = new System.Random (MasterController.Instance.battleData.seed);
            }
        }
        public static int GenerateRandomNumber(int min, int max)
        {
            // Seeded lazily on first use; later calls continue the same sequence, so each result
            // depends on how many draws came before it.
            if ( rmd == null )
            {
                SetSeed ();
            }

            if (PhotonNetwork.inRoom)
            {
                // max is exclusive both for System.Random.Next and for the int overload of
                // UnityEngine.Random.Range.
                return rmd.Next(min, max);
            }
            return UnityEngine.Random.Range(min, max);
        }

        public static int GenerateSingleRandomNumber(int min, int max)
        {
            if (PhotonNetwork.inRoom)
            {
                // Reseeds on every call, so in a room each call returns the first value of the
                // seeded sequence for the given range, and it also restarts the sequence that
                // GenerateRandomNumber continues from.
                rmd = new System.Random(MasterController.Instance.battleData.seed);
                return rmd.Next(min, max);
            }
            return UnityEngine.Random.Range(min, max);
        }
        #endregion RandomSection


        public static string GetFamilyKey(string key)
        {
            // Text before the first underscore, e.g. "dragon_02" gives "dragon"; a key with no
            // underscore comes back whole.
            return key.Split('_')[0];
        }

        public static long GetDirectorySize(string path)
        {
            var directoryInfo = new DirectoryInfo(path);
            return GetDirectorySize(directoryInfo);
        }

        public static long GetDirectorySize(DirectoryInfo directoryInfo)
        {
            // Recursive byte total of the files in this folder and in all its subfolders.
            long size = directoryInfo.GetFiles().Sum(file =>file.Length);
            size += directoryInfo.GetDirectories().Sum(dir => GetDirectorySize(dir));
            return size;
        }

        /// <summary>
        /// URLにsearch_numberを付与する
        /// </summary>
        public static string GetSearchNumberGrantedURL(string url)
        {
            var parameter = string.Format("search_number={0}", MonsumCache.UserData.search_number);

            var uri = new UriBuilder(url);
            if (uri.Query != null && uri.Query.Length > 1)
            {
                uri.Query = uri.Query.Substring(1) + "&" + parameter;
            }
            else
            {
                uri.Query = parameter;
            }
            return uri.Uri.ToString();
        }
    }
}
