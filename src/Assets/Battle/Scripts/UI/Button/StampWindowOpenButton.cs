/*
 * Shows a button that opens the stamp menu, but only while in a Photon room unless Init is forced.
 * Init hides the button outside a room; otherwise it subscribes to the button's clicks until the
 * object is destroyed. A click activates the stamp menu and hides the button, and Show can bring
 * the button back only while in a room.
 */
using UnityEngine;
using App.Scene.Battle.UI.Menu;
using UniRx;

namespace App.Scene.Battle.UI.Button
{
    public class StampWindowOpenButton : MonoBehaviour
    {
        [SerializeField]
        StampMenu stampView;

        public void Init(bool forceActive = false)
        {
            if (!forceActive && !PhotonNetwork.inRoom)
            {
                gameObject.SetActive(false);
                return;
            }

            var UGUIButton = GetComponent<UIWidget>();

            UGUIButton.OnClickAsObservable(0.05)
                .TakeUntilDestroy(this)
                .Subscribe(_ =>
                {
                    ShowStampWindow();
                })
                .AddTo(this);
        }

        public void Show()
        {
            if (!PhotonNetwork.inRoom)
            {
                return;
            }

            gameObject.SetActive(true);
        }

        public void Close()
        {
            gameObject.SetActive(false);
        }

        void ShowStampWindow()
        {
            stampView.gameObject.SetActive(true);
            gameObject.SetActive(false);
        }

    }
}
