/*
 * Schedules and cancels Android local notifications through a Java class reached by
 * AndroidJavaObject. The object is created lazily on first use and cached, and both methods only
 * call static Java methods through it.
 */
namespace App.Util
{
    using UnityEngine;
    using UnityEngine.iOS;

    public static class LocalNotificationUtil
    {
        private static AndroidJavaObject _javaObj;

        private static readonly string javaPackageNamge = "jp.co.garnolia.android.unity.NotificationUtil";

        private static AndroidJavaObject javaObj
        {
            get
            {
                if (_javaObj == null)
                {
                    _javaObj = new AndroidJavaObject(LocalNotificationUtil.javaPackageNamge);
                }

                return _javaObj;
            }
        }

        /// <summary>
        /// The delay is passed unchanged, so its unit is whatever the Java method expects.
        /// </summary>
        public static void SetLocalNotification(int notificationId, string title, string message, int delay)
        {
            javaObj.CallStatic("setLocalNotification", notificationId, title, message, delay);
        }

        public static void CancelLocalNotification(int notificationId)
        {
            // Cancels by the same id that was given to SetLocalNotification.
            javaObj.CallStatic("cancelLocalNotification", notificationId);
        }
    }
}
