/*
 * Builds one row of the login bonus display from a prefab and fills it from one gift entry.
 * CreateInstance adds the prefab under the parent, copies four child widgets into private fields,
 * and only then assigns the gift info. The setter for that info writes the amount label and shows
 * either the character frame or the item frame. The texture arrives later through a callback from
 * the gift info, so the row may already be gone when it lands. The stamp view is created on first
 * access and cached for the row's lifetime.
 */
using App.Api.DomainModel;
using App.Api.DomainModelDecorator;
using App.Define.Resource;
using UnityEngine;
using App.Api.EnumModel;

namespace App.View.LoginBonus
{
    /// <summary>
    /// ログインボーナス行ビュークラス
    /// </summary>
    sealed class LoginBonusRowView : MonoBehaviour
    {
        /// <summary>プレハブパス</summary>
        static readonly string PrefabPath = PrefabDirectoryPath.ViewLoginBonus.StringValue() + typeof(LoginBonusRowView).Name;
        /// <summary>ログインボーナス配布物情報</summary>
        private GiftshipInfo _giftshipInfo;
        /// <summary>スタンプビュー</summary>
        private LoginBonusStampView _stampView;
        /// <summary>コントロール一覧</summary>
        enum Controls
        {
            [StringValue("CharacterBg")]
            Background,
            [StringValue("CharacterBg/Texture")]
            TextureCharacter,
            [StringValue("ItemBg")]
            ItemBg,
            [StringValue("ItemBg/Texture")]
            TextureItem,
            [StringValue("Label")]
            Label
        }

        /// <summary>ログインボーナス配布物情報</summary>
        GiftshipInfo GiftshipInfo
        {
            get { return this._giftshipInfo; }
            set
            {
                this._giftshipInfo = value;
                // The label always shows the amount with an "x" prefix; for example, an amount of
                // 3 becomes "x3".
                this.GetChildComponent<UILabel>(Controls.Label).text = string.Format("x{0}", value.amount);
                // Both frames are hidden first so that only the branch chosen below ends up
                // visible, even if the setter runs more than once.
                this.characterBg.gameObject.SetActive(false);
                this.itemBg.gameObject.SetActive(false);
                if (value.GiftObjectType == GiftObjectType.acard)
                {
                    // For acard gifts, Content is cast straight to CharacterInfo, so its role
                    // frame sprite can be used as the background.
                    var characterInfo = (CharacterInfo)value.Content;
                    this.characterBg.spriteName = characterInfo.RoleFrameSpriteName;
                    LoadTexture(this.characterTexture);
                    this.characterBg.gameObject.SetActive(true);
                }
                else
                {
                    LoadTexture(this.itemTexture);
                    this.itemBg.gameObject.SetActive(true);
                }
            }
        }

        /// <summary>ログインボーナススタンプビュー</summary>
        internal LoginBonusStampView stampView
        {
            get
            {
                // The stamp view is created once, attached to this row's GameObject, and reused on
                // every later access.
                if (this._stampView == null)
                {
                    this._stampView = LoginBonusStampView.CreateInstance(this.gameObject);
                }
                return this._stampView;
            }
        }

        /// <summary>
        /// インスタンス生成メソッド
        /// </summary>
        /// <param name="parent">親GameObject</param>
        /// <param name="giftshipInfo">ログインボーナス配布物情報</param>
        /// <returns>インスタンス</returns>
        internal static LoginBonusRowView CreateInstance(UnityEngine.GameObject parent, GiftshipInfo giftshipInfo)
        {
            var prefab = Resources.Load<GameObject>(PrefabPath);
            var go = NGUITools.AddChild(parent, prefab);
            go.name = typeof(LoginBonusRowView).Name;
            // 各コントロールの取得
            var view = go.GetComponent<LoginBonusRowView>();
            // These fields must be filled before GiftshipInfo is assigned on the next lines,
            // because its setter dereferences them.
            view.characterBg = go.GetChildComponent<UISprite>(Controls.Background);
            view.characterTexture = go.GetChildComponent<UITexture>(Controls.TextureCharacter);
            view.itemBg = go.GetChildComponent<UISprite>(Controls.ItemBg);
            view.itemTexture = go.GetChildComponent<UITexture>(Controls.TextureItem);
            // 必要なプロパティを設定
            view.GiftshipInfo = giftshipInfo;
            return view;
        }

        /// <summary>
        /// テクスチャの読み込み
        /// </summary>
        /// <param name="uiTexture">ロードしたテクスチャを貼り付けるタグ</param>
        internal void LoadTexture(UITexture uiTexture)
        {
            // The texture is requested through the gift info and applied in a callback once it is
            // loaded.
            GiftshipInfo.LoadTexture(t =>
            {
                // The callback can run after the row has been destroyed. Unity then throws
                // MissingReferenceException on the assignment; it is swallowed, so a late texture
                // is simply dropped.
                try // MissingReferenceExceptionを防止する
                {
                    uiTexture.mainTexture = t;
                }
                catch (MissingReferenceException) { }
            });
        }

        /// <summary>
        /// These four widgets are assigned only in CreateInstance; the GiftshipInfo setter relies
        /// on them being set.
        /// </summary>
        private UISprite characterBg;
        private UITexture characterTexture;
        private UISprite itemBg;
        private UITexture itemTexture;
    }
}
