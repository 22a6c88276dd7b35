/*
 * Dialog shown when the player holds more characters than the allowed maximum, offering sell,
 * synthesis and expand buttons. CreateInstance instantiates the prefab from Resources. The caller
 * then sets the count with SetNum and assigns the three click actions. OnEnable connects each
 * button to its action, so the actions must be assigned before a click arrives, because the
 * handlers invoke them without a null check.
 */
using System;
using UnityEngine;
using UniRx;


using MonsumConsts = App.Consts.Constants;
using App.Define.Resource;

namespace App.View.Home
{
    /// <summary>
    /// キャラクターの表示上限を超えていることを示すダイアログ
    /// </summary>
    public sealed class MaxCharacterNoticeView : MonoBehaviour
    {
        private enum Controls
        {
            [StringValue("CharacterNum")]
            CharacterNumLabel,

            [StringValue("BtnSell")]
            BtnSell,

            [StringValue("BtnSynthesis")]
            BtnSynthesis,

            [StringValue("BtnExpand")]
            BtnExpand,
        }


        #region Instance
        /// <summary>
        /// The prefab must sit in the ViewHome resource folder under the same name as this class.
        /// </summary>
        private static readonly string PrefabPath = PrefabDirectoryPath.ViewHome.StringValue() + typeof(MaxCharacterNoticeView).Name;
        public static MaxCharacterNoticeView CreateInstance()
        {
            // Instantiated without a parent, so the caller is responsible for placing the dialog.
            var prefab = (GameObject)Instantiate(Resources.Load<GameObject>(PrefabPath));
            prefab.name = typeof(MaxCharacterNoticeView).Name;
            MaxCharacterNoticeView instance = prefab.GetComponent<MaxCharacterNoticeView>();

            return instance;
        }

        public Action OnClickSell { get; set; }
        public Action OnClickSynthesis { get; set; }
        public Action OnClickExpand { get; set; }

        public void SetNum(int max, int have)
        {
            // The label shows held over max; for example, SetNum(100, 105) displays "105/100".
            this.GetChildComponent<UILabel>(Controls.CharacterNumLabel).text = string.Format("{0}/{1}", have, max);
        }
        #endregion Instance


        #region MonoBehaviour
        /// <summary>
        /// Every enable adds new click subscriptions, each tied to this component with AddTo.
        /// </summary>
        private void OnEnable()
        {
            this.GetChildComponent<UIButton>(Controls.BtnSell)
                .OnClickAsObservableWithJustOnceCommonChain(this)
                .Subscribe(_ => this.OnClickSell())
                .AddTo(this);

            this.GetChildComponent<UIButton>(Controls.BtnSynthesis)
                .OnClickAsObservableWithJustOnceCommonChain(this)
                .Subscribe(_ => this.OnClickSynthesis())
                .AddTo(this);

            this.GetChildComponent<UIButton>(Controls.BtnExpand)
                .OnClickAsObservableWithJustOnceCommonChain(this)
                .Subscribe(_ => this.OnClickExpand())
                .AddTo(this);
        }
        #endregion
    }
}
