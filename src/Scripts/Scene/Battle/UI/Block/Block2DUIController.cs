/*
 * Shows a block's HP bar and hides it again three seconds after each activation. InitData fills
 * the bar to full and deactivates the object. Each OnEnable restarts the hide timer, and the hide
 * runs through the tween instead of deactivating the object directly.
 */
using UnityEngine;
using System.Collections;

namespace App.Scene.Battle.UI
{
    public class Block2DUIController : Unit2DUIController
    {

        [SerializeField]
        private BarController hpBar;

        [SerializeField]
        private UIPlayTween uiPlayTween;

        public bool UIVisible
        {
            get
            {
                return gameObject.activeSelf;
            }
            set
            {
                uiPlayTween.Play(value);
            }
        }

        void OnEnable()
        {
            // Stopping first means that enabling the object again resets the three-second timer
            // rather than starting a second one.
            StopCoroutine("ShowUI");
            StartCoroutine("ShowUI");
        }

        public void SetHPBar(float value)
        {
            hpBar.SetValueBar(value, true);
        }

        public void InitData(int maxHP)
        {
            hpBar.InitData(maxHP, maxHP, true);
            gameObject.SetActive(false);
            InitData();
            initDataComplete = true;
        }

        IEnumerator ShowUI()
        {
            yield return new WaitForSeconds(3f);
            UIVisible = false;
        }
    }
}
