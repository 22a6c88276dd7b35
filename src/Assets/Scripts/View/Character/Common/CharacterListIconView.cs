/*
 * Drives one character icon in a scrollable character list. An icon is built from a prefab that is
 * loaded once and shared by all icons. It takes its frame, job and texture from the assigned user
 * character. It then rebuilds its overlays (lock, deck band, selection number, potential effect,
 * status label or max-level badge) and its tap handling from the current mode of the shared scroll
 * view. CreateInstance must run first, because it wires the optimizer, status label and max-level
 * sprite that later setters write to. OnEnable rebuilds the view and OnDisable tears down every
 * overlay and subscription, so filtering can hide and show icons without leaving stale state
 * behind.
 */
namespace App.View.Character.Common
{
    using System;
    using System.Linq;
    using UnityEngine;
    using UniRx;
    using App.Api.DomainModel;
    using App.Common;
    using App.Define;
    using App.Define.Resource;
    using App.Manager;
    using App.Scene.Common;
    using App.Util;
    using App.View.Common;
    using App.View.Control;
    using CharacterInfo = App.Api.DomainModel.CharacterInfo;

    public sealed class CharacterListIconView : MonoBehaviour
    {
        private const int MaxBronzeStarLevel = 2;      // ブロンズスターレベルの最大数
        private const int MaxSilverStarLevel = 4;      // シルバースターレベルの最大数
        private const float clickDelaySec = 0.01f;              // クリック抑制の時間
        private const float clickRepeatIntervalSec = 0.3f;      // クリック繰り返し抑制の時間

        /// <summary>
        /// Each StringValue is the child path that GetChildComponent looks up, so renaming a child
        /// in the prefab means changing the string here.
        /// </summary>
        private enum Controls
        {
            [StringValue("Job")] Job,
            [StringValue("Job/Label")] JobLabel,
            [StringValue("Texture")] Texture,
            [StringValue("Status")] Status,
            [StringValue("LvMax")] LvMax,
            [StringValue("TwinkleEffect")] Effect  // レアリティキャラ選択の強調するエフェクト
        }

        /// <summary>
        /// StringValue is the sprite name that IsLevelStatusLabel assigns to the lvMax sprite.
        /// </summary>
        private enum LvMaxSpriteTypes
        {
            [StringValue("lv_max")] LvMax,
            [StringValue("lv_max_s")] Perfection
        }
        
        private UserCharacterInfo _userCharacterInfo;
        private UISprite _self;
        /// <summary>
        /// Once true, later CharacterInfo assignments skip the card texture load, so the texture
        /// loaded first stays on this icon.
        /// </summary>
        private bool _isTextureLoaded;

        /// <summary>
        /// Shared by every icon and filled lazily by Prefab, so Resources.Load runs only while the
        /// cache is empty.
        /// </summary>
        private static GameObject _prefab;
        internal UserCharacterInfo UserCharacterInfo {
            get {
                return _userCharacterInfo;
            }
            // Assigning a value pushes frame, job and texture into the view and recomputes the
            // status label and level badge. statusLabel and lvMax must already be set, which
            // CreateInstance does before it assigns this.
            set {
                _userCharacterInfo = value;
                this.CharacterInfo = value.CharacterInfo;
				if (value != null) {
					this.StatusLabel = CharacterSortManager.Instance.GetStatusLabel (value);
					this.IsLevelStatusLabel = CharacterSortManager.Instance.IsLevelStatusLabel;
				}
            }
        }

        /// <summary>
        /// The texture arrives through a callback, so IsTextureLoaded stays false until the load
        /// completes. The frame sprite, job label and job window sprite are set at once.
        /// </summary>
        private CharacterInfo CharacterInfo {
            set {
                if (!this.IsTextureLoaded) {
                    value.LoadCardTextureAsync(texture => {
                        CharacterTexture.mainTexture = texture;
                        IsTextureLoaded = true;
                    });
                }

                Self.spriteName = value.RoleFrameSpriteName;
                JobInfo = value.JobInfo;
                this.GetChildComponent<UISprite>(Controls.Job).spriteName = value.OfficialRarityInfo.JobWinSpriteName;
            }
        }

        private JobInfo JobInfo {
            set {
                this.GetChildComponent<UILabel>(Controls.JobLabel).text = value.short_name;
            }
        }

        /// <summary>
        /// Looks up the UISprite on this object only on first access and reuses it after that.
        /// </summary>
        private UISprite Self {
            get {
                if (_self == null) {
                    _self = GetComponent<UISprite>();
                }

                return _self;
            }
        }
        /// <summary>
        /// Not cached: each access searches the children again.
        /// </summary>
        private UITexture CharacterTexture {
            get {
                return this.GetChildComponent<UITexture>(Controls.Texture);
            }
        }
        
        internal bool IsTextureLoaded {
            get {
                return _isTextureLoaded;
            }
            private set {
                _isTextureLoaded = value;
            }
        }
        /// <summary>
        /// OnClick and OnLongPress read this view's actions on every access. If an action is null,
        /// InitOnClick or InitLongPress returns without subscribing.
        /// </summary>
        private CharacterSelectScrollView ControllerView {
            get {
                return ViewCacheController.Instance.CharacterScrollView;
            }
        }

        private Action<UserCharacterInfo> OnClick {
            get {
                return this.ControllerView.OnClickCharacterIconAction;
            }
        }
        
        private Action<UserCharacterInfo> OnLongPress {
            get {
                return this.ControllerView.OnLongPressCharacterIconAction;
            }
        }
        static readonly string PrefabPath = PrefabDirectoryPath.ViewCharacterCommon.StringValue() + typeof(CharacterListIconView).Name;
        /// <summary>
        /// Applied to both the frame and the card texture while ClickDisable is true.
        /// </summary>
        static readonly Color DisableTintColor = ColorUtil.HexToColor("4C4C4C");

        /// <summary>
        /// Set by OnDragStart and cleared by OnDragEnd. While it is true, the click and long-press
        /// handlers do nothing.
        /// </summary>
        private bool isDragging = false;

        private IDisposable clickStream;

        private IDisposable longPressStream;

        private IDisposable selectWatchStream;
        
        private CharacterIconLockView iconLock;

        private CharacterIconBandView iconBand;

        private CharacterIconSelectView iconSelect;

        private CharacterListIconSpriteEffectView spriteEffect;

        /// <summary>
        /// Holds the filtered flag behind IsFilterd. CreateInstance assigns it from the same prefab
        /// instance.
        /// </summary>
        private ScrollBarOptimizerElementController optimizer;

        private UILabel statusLabel;

        private UISprite lvMax;

        private TwinkleEffectView twinkleEffectView;

        /// <summary>
        /// True disposes the click subscription and greys the frame and texture. False
        /// re-subscribes and restores white; InitOnClick skips when a subscription already exists,
        /// so this never stacks handlers. Long press is left as it is either way.
        /// </summary>
        private bool ClickDisable {
            set {
                if (value) {
                    this.DisableOnClick();
                    Self.color = DisableTintColor;
                    CharacterTexture.color = DisableTintColor;
                } else {
                    this.InitOnClick();
                    Self.color = Color.white;
                    CharacterTexture.color = Color.white;
                }
            }
        }

        /// <summary>
        /// Scans the scroll view's deck id list for this character's id.
        /// </summary>
        private bool InDeck {
            get {
                return ControllerView.InDeckUserCharacterIds.Any(x => x == UserCharacterInfo.id);
            }
        }

        internal bool IsFilterd {
            get { return optimizer.IsFilterd; }
            set { optimizer.IsFilterd = value; }
        }
        
        /// <summary>
        /// False when no synthesis base is chosen; otherwise true only on the icon of the base
        /// character itself.
        /// </summary>
        internal bool IsBaseSelect {
            get {
                return ControllerView.BaseUserCharacterInfo != null && ControllerView.BaseUserCharacterInfo.id == UserCharacterInfo.id;
            }
        }

        private bool IsMaxLevel {
            get {
                return ControllerView.ViewType == CharacterListViewType.SynthesisBase && UserCharacterInfo.IsMaxLevel;
            }
        }

        /// <summary>
        /// These are the modes where a tap changes a numbered selection, so the click handler
        /// refreshes the selection overlay after the scroll view's action has run.
        /// </summary>
        private bool IsOnClickSelect {
            get {
                return ControllerView.ViewType == CharacterListViewType.SynthesisMaterial ||
                ControllerView.ViewType == CharacterListViewType.Sell;
            }
        }

        /// <summary>
        /// Null or empty text hides the label, and any other text is shown.
        /// </summary>
        private string StatusLabel {
            set {
                if (string.IsNullOrEmpty(value)) {
                    statusLabel.gameObject.SetActive(false);

                } else {
                    statusLabel.text = value;
                    statusLabel.gameObject.SetActive(true);
                }
            }
        }

        /// <summary>
        /// Hides the label and badge and stops the badge animation, then shows exactly one of them.
        /// With value true, a perfected character gets the perfection sprite and a max-level
        /// character gets the level-max sprite, with perfection checked first. Every other case
        /// shows the status label, even if StatusLabel had hidden it. Callers therefore assign this
        /// after StatusLabel.
        /// </summary>
        private bool IsLevelStatusLabel {
            set {
                statusLabel.gameObject.SetActive(false);
                lvMax.gameObject.SetActive(false);
                var anim = lvMax.GetComponent<ScaleWithAlphaAnimation>();
                anim.Stop();
                if (value && UserCharacterInfo.IsPerfection) {
                    lvMax.spriteName = LvMaxSpriteTypes.Perfection.StringValue();
                    lvMax.gameObject.SetActive (true);
                    anim.Play ();
                } else if (value && UserCharacterInfo.IsMaxLevel) {
                    lvMax.spriteName = LvMaxSpriteTypes.LvMax.StringValue();
                    lvMax.gameObject.SetActive (true);
                    anim.Play ();
                } else {
                    statusLabel.gameObject.SetActive(true);
                    lvMax.gameObject.SetActive(false);
                }
            }
        }

        private static GameObject Prefab {
            get {
                if (_prefab == null) {
                    _prefab = Resources.Load<GameObject>(PrefabPath);
                }
                return _prefab;
            }
        }

        /// <summary>
        /// Builds nothing until data has been assigned. The twinkle effect for rare characters is
        /// created once per enable and destroyed in OnDisable.
        /// </summary>
        private void OnEnable()
        {
            if (UserCharacterInfo != null) {
                UpdateView();
                if (UserCharacterInfo.CharacterInfo.IsRareStartLevel && twinkleEffectView == null) {
                    twinkleEffectView = TwinkleEffectView.CreateInstance(gameObject, true);
                }
            }
        }

        /// <summary>
        /// SetIconLock, SetIconBand and SetIconSelect create overlays only while their field is
        /// null. Destroying the overlays and clearing the fields here is what lets the next
        /// OnEnable re-create them from the current state.
        /// </summary>
        private void OnDisable()
        {
            this.DisableButton();

            if (iconLock != null) {
                Destroy(iconLock.gameObject);
                iconLock = null;
            }

            if (iconBand != null) {
                Destroy(iconBand.gameObject);
                iconBand = null;
            }

            this.RemoveIconSelect();

            if (spriteEffect != null) {
                Destroy(spriteEffect.gameObject);
                spriteEffect = null;
            }
            
            if (this.selectWatchStream != null) {
                this.selectWatchStream.Dispose();
                this.selectWatchStream = null;
            }

            // statusLabel stays null until CreateInstance assigns it, and the IsLevelStatusLabel
            // setter dereferences it.
            if (statusLabel != null) { IsLevelStatusLabel = false; }

            if (twinkleEffectView != null) {
                GameObject.Destroy(twinkleEffectView.gameObject);
                twinkleEffectView = null;
            }
        }

        private void OnDragStart()
        {
            this.isDragging = true;
        }

        private void OnDragEnd()
        {
            this.isDragging = false;
        }

        /// <summary>
        /// Caches the child components that the setters depend on before the data is assigned. If
        /// OnEnable runs while UserCharacterInfo is still null, its null check makes it do nothing.
        /// </summary>
        internal static CharacterListIconView CreateInstance(GameObject parent, UserCharacterInfo userCharacterInfo)
        {
            GameObject instance = NGUITools.AddChild(parent, Prefab);
            instance.name = typeof(CharacterListIconView).Name;

            CharacterListIconView view = instance.GetComponent<CharacterListIconView>();
            view.optimizer = instance.GetComponent<ScrollBarOptimizerElementController>();
            view.statusLabel = instance.GetChildComponent<UILabel>(Controls.Status);
            view.lvMax = instance.GetChildComponent<UISprite>(Controls.LvMax);
            view.UserCharacterInfo = userCharacterInfo;

            return view;
        }
        
        /// <summary>
        /// An icon counts as filtered in only when its view appears in filtered. An empty list
        /// hides every icon, and in the job-change base list a character whose job cannot change is
        /// hidden regardless of the list. Example: filtered holds icons A and B; icon C gets false
        /// and is deactivated, which triggers OnDisable. After the visibility change the selection
        /// number is removed and the level badge setter gets false.
        /// </summary>
        internal void CheckSortFilter(System.Collections.Generic.List<CharacterListIconView> filtered)
        {
            // 転職素材一覧では進化できないキャラクターは表示しない
            if (ControllerView.ViewType == CharacterListViewType.JobChangeBase && !UserCharacterInfo.JobInfo.CanJobChange) {
                IsFilterd = false;
                
            } else if(filtered.IsEmpty()) {
                IsFilterd = false;
            } else {
                IsFilterd = filtered.Any(x => x == this);
            }

            gameObject.SetActive(IsFilterd);

            RemoveIconSelect();
            IsLevelStatusLabel = false;
        }

        /// <summary>
        /// Rebuilds overlays and tap enabling for the scroll view's current mode. Lock and band are
        /// only added here; OnDisable removes them.
        /// </summary>
        internal void UpdateView()
        {
            this.SetIconLock();
            this.SetIconBand();
            // Long press is set up in every mode. The click subscription comes from the
            // ClickDisable assignment in the switch below.
            this.InitLongPress();
            this.StatusLabel = CharacterSortManager.Instance.GetStatusLabel (UserCharacterInfo);
            IsLevelStatusLabel = CharacterSortManager.Instance.IsLevelStatusLabel;

            // DeckEdit disables only the character being edited. SynthesisBase disables perfected
            // characters. Sell and SynthesisMaterial disable characters that are in a deck, locked
            // or (for material) the base itself, plus unselected ones once the selection is full.
            switch (ControllerView.ViewType) {
                case CharacterListViewType.DeckEdit:
                    ClickDisable = UserCharacterInfo.id == ControllerView.EditSelectedCharacterId;
                    break;
                    
                case CharacterListViewType.Sell:
                    this.SetIconSelect();
                    // SetIconSelect runs first, so iconSelect == null means this character is
                    // unselected. Icons that are already selected stay clickable even when
                    // IsMaxSelect is true.
                    ClickDisable =
                        InDeck || UserCharacterInfo.IsLocked ||
                        ((iconSelect == null) && ControllerView.IsMaxSelect);
                    break;
                    
                case CharacterListViewType.SynthesisBase:
                    ClickDisable = UserCharacterInfo.IsPerfection;
                    break;
                    
                case CharacterListViewType.SynthesisMaterial:
                    this.SetIconSelect();
                    SetPotentialReleasingEffect();
                    ClickDisable =
                        InDeck || UserCharacterInfo.IsLocked || IsBaseSelect ||
                        ((iconSelect == null) && ControllerView.IsMaxSelect);
                    break;
                    
                default:
                    ClickDisable = false;
                    break;
            }
        }

        internal void RemoveIconSelect()
        {
            if (iconSelect != null) {
                Destroy(iconSelect.gameObject);
                iconSelect = null;
            }
        }
        
        private void InitButton()
        {
            this.InitOnClick();
            this.InitLongPress();
        }

        /// <summary>
        /// Taps are ignored while dragging. Otherwise the handler plays the button sound and calls
        /// the scroll view's action. In selecting modes it then rebuilds the selection number from
        /// the scroll view's selected list, read after the action has run. AddTo ties the
        /// subscription to this object's lifetime.
        /// </summary>
        private void InitOnClick()
        {
            if (OnClick == null) return;
            if (clickStream == null) {
                this.clickStream = Self.OnClickAsObservableWithRepeatCommonChain(this, clickDelaySec, clickRepeatIntervalSec).Subscribe(x => {
                    if (!this.isDragging) {
                        Singleton<SoundManager>.Instance.PlaySe(SEType.S0002Button, 0);
                        OnClick(UserCharacterInfo);
                        if (IsOnClickSelect)
                        {
                            SetIconSelect();
                        }
                    }
                }).AddTo(this);
            }
        }

        /// <summary>
        /// FirstOrDefault ends each subscription after one long-press event. The completion
        /// callback clears the field and subscribes again, so long press keeps working after each
        /// time it fires. The field must be null before that call, or the null check would skip
        /// re-subscribing.
        /// </summary>
        private void InitLongPress() 
        {
            if (OnLongPress == null) return;
            if (longPressStream == null) {
                this.longPressStream = Self.OnLongPressAsObservable(0.7)
                    .FirstOrDefault()
                    .Subscribe(x => {
                    if (!this.isDragging) {
                        Singleton<SoundManager>.Instance.PlaySe(SEType.S0002Button, 0);
                        OnLongPress(UserCharacterInfo);
                    }
                }, () => {
                    this.longPressStream = null;
                    this.InitLongPress();
                }).AddTo(this);
            }
        }

        private void DisableButton(bool onClickOnly = false) {
            this.DisableOnClick();
            this.DisableLongPress();
        }

        /// <summary>
        /// Disposing and then nulling the field is what lets InitOnClick subscribe again later.
        /// </summary>
        private void DisableOnClick()
        {
            if (clickStream != null) {
                this.clickStream.Dispose();
                this.clickStream = null;
            }
        }

        private void DisableLongPress()
        {
            if (longPressStream != null) {
                this.longPressStream.Dispose();
                this.longPressStream = null;
            }
        }

        private void SetIconLock()
        {
            if (this.iconLock == null && UserCharacterInfo.IsLocked) {
                this.iconLock = CharacterIconLockView.CreateInstance(gameObject);
            }
        }

        private void SetIconBand()
        {
            if (this.iconBand == null && InDeck) {
                this.iconBand = CharacterIconBandView.CreateInstance(gameObject);
            }
        }

        /// <summary>
        /// The badge number comes from this character's zero-based position in the scroll view's
        /// ordered selection, passed through Next(1). When the character is not in the list,
        /// IndexOf gives -1 and the overlay is removed.
        /// </summary>
        private void SetIconSelect()
        {
            var list = ControllerView.SelectedUserCharacterInfos;
            var index = list.Select(x => x.id).ToList().IndexOf(UserCharacterInfo.id);

            if (0 <= index) {
                if (iconSelect == null) {
                    this.iconSelect = CharacterIconSelectView.CreateInstance(gameObject);
                }
                
                iconSelect.Number = index.Next(1);

            } else {
                this.RemoveIconSelect();
            }
        }

        /// <summary>
        /// Clears the previous effect first so a change of base shows up. No effect is shown
        /// without a base, when the base is already at max potential, or on the base's own icon. A
        /// certain potential gain takes precedence over an uncertain one.
        /// </summary>
        private void SetPotentialReleasingEffect()
        {
            if (spriteEffect != null) {
                Destroy(spriteEffect.gameObject);
                spriteEffect = null;
            }
            
            if (ControllerView.BaseUserCharacterInfo == null ||
            ControllerView.BaseUserCharacterInfo.IsMaxPotential ||
            IsBaseSelect) {
                return;
            }
            
            // 強化基準のキャラクターが解放できるか
            if (ControllerView.BaseUserCharacterInfo.IsPotentialUpCertain(UserCharacterInfo)) {
                SetSpriteEffect(CharacterListIconSpriteEffectTypes.PotentialReleasingFixed);

            } else if (ControllerView.BaseUserCharacterInfo.IsPotentialUpUncertain(UserCharacterInfo)) {
                SetSpriteEffect(CharacterListIconSpriteEffectTypes.PotentialReleasingTarget);
            }
        }

        /// <summary>
        /// The effect type is set only when the effect is created, so callers must destroy an
        /// existing effect before asking for a different type.
        /// </summary>
        private void SetSpriteEffect(CharacterListIconSpriteEffectTypes effectType)
        {
            if (spriteEffect == null) {
                spriteEffect = CharacterListIconSpriteEffectView.CreateInstance(gameObject);
                spriteEffect.EffectType = effectType;
            }
        }
    }
}
