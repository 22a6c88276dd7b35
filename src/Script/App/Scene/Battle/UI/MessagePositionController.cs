/*
 * Places a number label above a target object and sizes it by the target's depth. Awake seeds the
 * label with a random value and finds the main camera and the camera tagged as the UI camera.
 * Start converts a point above the target from world camera space into UI camera space and sets
 * the scale from the target's z. iTweenScaleAnimation then rolls a new value and scales the label
 * up from zero, either to the start scale or, on a roll under 50, to 1.5 times it in yellow.
 */
using System.Collections;
using UnityEngine;
using App.Common;
using App.Define;

namespace App.Scene.Battle.UI
{
    /// <summary>
    /// メッセージ表示コントローラ
    /// </summary>
    public sealed class MessagePositionController : MonoBehaviour
    {
        /// <summary>
        /// ターゲット
        /// </summary>
        [SerializeField]
        private Transform target;

        /// <summary>
        /// イージング
        /// </summary>
        [SerializeField]
        private iTween.EaseType easyType;

        /// <summary>
        /// スケール時間
        /// </summary>
        [SerializeField]
        private float timeScale;

        /// <summary>
        /// ラベル
        /// </summary>
        private UILabel label;

        /// <summary>
        /// UIカメラ
        /// </summary>
        private Camera cameraUI;

        /// <summary>
        /// ワールドカメラ
        /// </summary>
        private Camera cameraWorld;

        /// <summary>
        /// 初期拡大率
        /// </summary>
        private Vector3 initScale;

        /// <summary>
        /// ダミー
        /// </summary>
        private int value = 0;

        void Awake()
        {
            label = gameObject.GetComponent<UILabel>();
            value = 0;
            IncreaseValue();

            cameraWorld = Camera.main;
            cameraUI = GameObject.FindGameObjectWithTag(Tags.CameraUI.StringValue()).GetComponent<Camera>();
        }

        void Start()
        {
            // score text
            var positionOnBody = new Vector3(target.transform.position.x, target.transform.position.y + target.GetComponent<Renderer>().bounds.size.y * 0.6f, target.transform.position.z);
            // The point sits 0.6 of the target renderer's height above its pivot, so the target
            // needs a Renderer. Mapping it through viewport coordinates puts it at the same screen
            // spot under the UI camera, and z is then flattened to 0.
            var screenPoint = cameraWorld.WorldToViewportPoint(positionOnBody);
            var uiPoint = cameraUI.ViewportToWorldPoint(screenPoint);
            transform.position = new Vector3(uiPoint.x, uiPoint.y, 0.0f);

            transform.localScale = CalculateScale(target.transform.position.z);
            initScale = this.transform.localScale;
        }

        private Vector3 CalculateScale(float zValue)
        {
            //ズーム最大レベルのz値
            float ZOOM_MAX_Z_VALUE = 40.0f;
            // Depth is clamped to 0 through 40. A z at or below 0 gives scale 1, a z of 10 gives 1
            // - 10/40 = 0.75, and a z of 40 or more gives 0.1; the z component of the scale is 0.
            var zNormalize = Mathf.Clamp(zValue, 0.0f, ZOOM_MAX_Z_VALUE);//0 ~ 40
            var scaleValue = 1.0f;
            //0 = (カメラと一番近い場所),40 = (カメラと一番遠い場所)
            if (zNormalize > 0.0f && zNormalize < ZOOM_MAX_Z_VALUE)
            {
                scaleValue = 1.0f - zNormalize / ZOOM_MAX_Z_VALUE;
            }
            else if (zNormalize >= ZOOM_MAX_Z_VALUE)
            {
                scaleValue = 0.1f;
            }
            return new Vector3(scaleValue, scaleValue, 0.0f);
        }

        void iTweenScaleAnimation(iTween.EaseType easyTypeSelected)
        {
            IncreaseValue();

            Vector3 finalScale;
            if (isCritical())
            {
                finalScale = this.initScale * 1.5f;
                label.color = Color.yellow;
            }
            else
            {
                finalScale = this.initScale;
                label.color = Color.white;
            }

            Hashtable hash = new Hashtable();
            hash.Add("scale", finalScale);
            hash.Add("time", timeScale);
            hash.Add("easytype", easyTypeSelected);
            // iTween calls OnStartTween and OnCompleteTween by name on this object; the start
            // callback snaps the scale to zero so the label grows from nothing.
            hash.Add("onstart", "OnStartTween");
            hash.Add("oncomplete", "OnCompleteTween");

            iTween.ScaleTo(gameObject, hash);
        }

        void OnStartTween()
        {
            transform.localScale = Vector3.zero;
        }

        void OnCompleteTween()
        {
        }

        void IncreaseValue()
        {
            // Adds a random integer from 5 to 99, because the integer Random.Range excludes its
            // upper bound.
            value += Random.Range(5, 100);
            label.text = value.ToString();
        }
        bool isCritical()
        {
            // Rolls an integer from 1 to 99, so 49 of the 99 outcomes count as critical.
            var tempValue = Random.Range(1, 100);
            return tempValue < 50;
        }
    }
}
