/*
 * Plays the gacha result animation. A SpriteStudio animation made from controlPrefab shows an
 * entry clip, waits for a tap, plays a zoom clip, then plays one reveal clip per drawn character
 * before the completion callback runs. Init creates the animation object, and a per-frame check
 * picks up its root once it exists. AfterFadeIn loads each character texture, and WaitLoadTextures
 * starts playback only when the root and every texture are ready. Progress is kept in
 * animationIndex and characterIndex, which PlayEndCallback and taps in OnClickScreen both advance.
 * OnComplete tears the scene down and restores the frame rate.
 */
using App.Api.DomainModel;
using App.Api.EnumModel;
using App.Common;
using App.Define;
using App.Manager;
using App.View.Common;
using System;
using System.Collections;
using System.Linq;
using UniRx;
using UnityEngine;
using CharacterInfo = App.Api.DomainModel.CharacterInfo;

namespace App.View.Gacha {
    internal sealed class GachaAnimationSceneView : MonsumSceneViewBase {
        /// <summary>
        /// Passed to AnimationPlay for every character reveal clip, in the same argument slot where
        /// the entry and zoom plays pass 0.
        /// </summary>
        private float CharacterGetAnimationRateSpeedTimeProgress = 2.0f;

        public override bool ShowHeader { get { return false; } }
        public override bool ShowFooter { get { return false; } }
        /// <summary>
        /// Only BackgroundTexture reads this, so it must be set before the first frame after Init,
        /// when the background cell map is swapped.
        /// </summary>
        internal GachaBaseInfo GachaBaseInfo { private get; set; }
        /// <summary>
        /// Assigning results builds the character list, sizes the texture array to match with every
        /// slot null until loaded, and sets isRare if any character has IsRareStartLevel. Init
        /// resets isRare to false, so this must be assigned after Init for the rare entry clip to
        /// be chosen.
        /// </summary>
        internal GachaResultInfo[] GachaResultInfos {
            get { return _gachaResultInfos; }
            set {
                _gachaResultInfos = value;
                getCharacterInfos = value.Select(x => { return x.character_info; }).ToArray();
                characterTextures = new Texture2D[getCharacterInfos.Length];
                isRare = getCharacterInfos.Any(x => { return x.IsRareStartLevel; });
                isPickup = false;
            }
        }
        /// <summary>
        /// The getter returns a wrapper rather than the stored callback. The wrapper stops the
        /// animation, unloads every character texture, destroys the animation object and runs the
        /// stored callback. It then unloads unused assets and restores the 60 fps target that Init
        /// lowered to 40. It is reached from the skip button, from the end of the last reveal, or
        /// from a tap during the last reveal.
        /// </summary>
        internal Action OnComplete {
            get {
                return () => {
                    scriptRoot.AnimationStop();
                    characterTextures.ForEach(x => Resources.UnloadAsset(x));
                    if (controlGO != null) NGUITools.Destroy(controlGO);
                    _onComplete();
                    Resources.UnloadUnusedAssets();
                    Application.targetFrameRate = 60;
                };
            }
            set { _onComplete = value; }
        }
        private string EntryAnimationName {
            get {
                if (isRare) {
                    return AnimationName.EntryRareFixed.StringValue();
                } else {
                    return AnimationName.EntryNormal.StringValue();
                }
            }
        }
        private string ZoomAnimationName {
            get {
                if (isPickup) {
                    return AnimationName.ZoomPickup.StringValue();
                } else {
                    return AnimationName.ZoomNormal.StringValue();
                }
            }
        }
        /// <summary>
        /// Builds an enum member name from the current character's star level and parses it. The
        /// short variant is used only when no character follows, and in that case reading this
        /// property also sets isLastCharacter. With three results at star level 3, indices 0 and 1
        /// give GetLong_3 (Scene3-2long) and index 2 gives GetShort_3. A star level with no
        /// matching member makes Enum.Parse throw.
        /// </summary>
        private string CharacterAnimationName {
            get {
                var characterInfo = getCharacterInfos.ElementAt(characterIndex);
                var nextCharacterInfo = getCharacterInfos.ElementAtOrDefault(characterIndex.Next());
                if (nextCharacterInfo == null) {
                    isLastCharacter = true;
                    var animationName = (AnimationName)Enum.Parse(typeof(AnimationName), "GetShort_" + characterInfo.OfficialRarityInfo.star_level);
                    return animationName.StringValue();
                }
                var name = (AnimationName)Enum.Parse(typeof(AnimationName), "GetLong_" + characterInfo.OfficialRarityInfo.star_level);
                return name.StringValue();
            }
        }
        /// <summary>
        /// RunGetCharacterAnimation evaluates this, so starting each reveal also refreshes
        /// isLastCharacter.
        /// </summary>
        private int CharacterAnimationIndex { get { return scriptRoot.IndexGetAnimation(CharacterAnimationName); } }
        private Texture2D BackgroundTexture {
            get {
                // Friend and ticket gachas have their own backgrounds; every other type falls back
                // to the premium texture.
                switch (GachaBaseInfo.GachaType) {
                    case GachaType.friend_gacha: return textureBackgroundFriendPoint;
                    case GachaType.ticket_gacha: return textureBackgroundTicket;
                    default: return textureBackgroundPremium;
                }
            }
        }
        private Texture2D CharacterTexture { get { return characterTextures.ElementAt(characterIndex); } }
        /// <summary>
        /// Results and character infos share indices, so characterIndex picks the badge for the
        /// character being revealed.
        /// </summary>
        private Texture2D NewTexture {
            get {
                var result = GachaResultInfos.ElementAt(characterIndex);
                if (result.new_flag) {
                    return textureNewOn;
                } else {
                    return textureNewOff;
                }
            }
        }
        /// <summary>
        /// Star level 2 uses textureStar2; every other level uses textureStar.
        /// </summary>
        private Texture2D StarTexture {
            get {
                var info = getCharacterInfos.ElementAt(characterIndex);
                var level = info.OfficialRarityInfo.star_level;
                switch (level) {
                    case 2:
                        return textureStar2;
                    default:
                        return textureStar;
                }
            }
        }
        /// <summary>
        /// Each member's StringValue is the child path resolved by FindChildGO and
        /// GetChildComponent.
        /// </summary>
        private enum Controls {
            [StringValue("Panel")] PanelUITop,
            [StringValue("Panel/TapToScreen")] TapToScreen,
            [StringValue("Panel/BtnSkip")] BtnSkip,
            [StringValue("SSPJCamera/View")] AnimationParentView
        }
        /// <summary>
        /// StringValue is the clip name looked up with IndexGetAnimation; star levels 1 and 2 map
        /// to the same reveal clips.
        /// </summary>
        private enum AnimationName {
            [StringValue("Scene1-1")] EntryNormal,
            [StringValue("Scene1-2")] EntryRareFixed,
            [StringValue("Scene2-1")] ZoomNormal,
            [StringValue("Scene2-2")] ZoomPickup,
            [StringValue("Scene3-1long")] GetLong_1,
            [StringValue("Scene3-1short")] GetShort_1,
            [StringValue("Scene3-1long")] GetLong_2,
            [StringValue("Scene3-1short")] GetShort_2,
            [StringValue("Scene3-2long")] GetLong_3,
            [StringValue("Scene3-2short")] GetShort_3,
            [StringValue("Scene3-3long")] GetLong_4,
            [StringValue("Scene3-3short")] GetShort_4,
            [StringValue("Scene3-4long")] GetLong_5,
            [StringValue("Scene3-4short")] GetShort_5,
            [StringValue("Scene3-5long")] GetLong_6,
            [StringValue("Scene3-5short")] GetShort_6
        }

        /// <summary>
        /// Caches child references and moves the top UI panel, with all its descendants, onto the
        /// UITop layer.
        /// </summary>
        public override void OnPreload() {
            var panelUITop = this.FindChildGO(Controls.PanelUITop);
            panelUITop.SetLayerRecursive(LayerMask.NameToLayer(Layers.UITop.StringValue()));
            tapToScreenGO = this.FindChildGO(Controls.TapToScreen);
            btnSkip = this.GetChildComponent<MonsumButton>(Controls.BtnSkip);
            touchColider = GetComponent<BoxCollider2D>();
        }

        /// <summary>
        /// Lowers the frame-rate target to 40 for the scene, hides the tap prompt and skip button,
        /// and disables taps. It then instantiates the animation prefab and resets all progress
        /// state.
        /// </summary>
        public override void Init() {
            Resources.UnloadUnusedAssets();
            Application.targetFrameRate = 40;
            tapToScreenGO.SetActive(false);
            btnSkip.gameObject.SetActive(false);
            touchColider.enabled = false;
            var animationParentGO = this.FindChildGO(Controls.AnimationParentView);
            controlGO = NGUITools.AddChild(animationParentGO, controlPrefab);
            isRare = false;
            isPickup = false;
            isLastCharacter = false;
            isAnimationEnd = false;
            animationIndex = 0;
            characterIndex = 0;

            // The root is not fetched right after AddChild. This per-frame check takes it on the
            // first frame it is found, registers the end and user-data callbacks, keeps it stopped
            // and swaps in the background texture. Once scriptRoot is set, the check does nothing
            // further for the rest of this view's life.
            Observable.EveryUpdate().Subscribe(x => {
                if (controlGO != null && scriptRoot == null) {
                    scriptRoot = Library_SpriteStudio.Utility.Parts.RootGetChild(controlGO);
                    scriptRoot.FlagAnimationStopInitial = true;
                    scriptRoot.FunctionPlayEnd = PlayEndCallback;
                    scriptRoot.FunctionUserData = UserDataCallback;
                    scriptRoot.AnimationStop();
                    scriptRoot.TextureChangeTableMaterial(scriptRoot.IndexGetCellMap("BG"), BackgroundTexture);
                }
            }).AddTo(this);
        }

        public override void OnEnableChanged(bool enable) {
            if (!enable) return;
            // Tap handling is subscribed on each enable; disabling returns without touching it.
            GetComponent<UIWidget>().OnClickAsObservableWithRepeatCommonChain(this).Subscribe(_ => OnClickScreen()).AddTo(this);
        }

        public override void BeforeFadeIn() {
            // Requests BGMType.None before the fade-in, leaving sound to the cues fired from
            // UserDataCallback.
            Singleton<SoundManager>.Instance.PlayBgm(BGMType.None);
        }

        public override void AfterFadeIn() {
            // Starts one asynchronous load per character. Each callback fills the slot at its own
            // index, so loads may finish in any order.
            getCharacterInfos.ForEachWithIndex((x, i) => {
                x.LoadDetailCardTexture(texture => { characterTextures[i] = (Texture2D)texture; });
            });
            StartCoroutine(WaitLoadTextures());
        }

        /// <summary>
        /// Polls every frame until the animation root exists and no texture slot is null; an empty
        /// result array passes the texture check at once. Only then is the skip button wired to
        /// OnComplete and shown, and the entry clip starts one second later.
        /// </summary>
        private IEnumerator WaitLoadTextures() {
            while (scriptRoot == null || characterTextures.All(x => { return x != null; }) == false) yield return null;
            btnSkip.OnClickAsObservableWithRepeatCommonChain(this).Subscribe(__ => {
                OnComplete();
            }).AddTo(this);
            btnSkip.gameObject.SetActive(true);
            this.RunAfterDelay(() => {
                isAnimate = true;
                scriptRoot.AnimationPlay(scriptRoot.IndexGetAnimation(EntryAnimationName), -1, -1, 0f, Script_SpriteStudio_Root.PlayStyle.NO_CHANGE, "", Int32.MinValue, "", Int32.MaxValue);
            }, 1.0f);
        }

        /// <summary>
        /// Runs each time a clip ends. After the entry (state 0) it freezes the scene and waits for
        /// a tap. After the zoom (state 1) it starts the first reveal. After any reveal it moves to
        /// the next character, or completes if the one just shown was the last.
        /// </summary>
        private bool PlayEndCallback(Script_SpriteStudio_Root InstanceRoot, GameObject ObjectControl) {
            isAnimate = false;
            switch (animationIndex) {
                case 0:
                    animationIndex++;
                    scriptRoot.AnimationStop();
                    tapToScreenGO.SetActive(true);
                    touchColider.enabled = true;
                    break;
                case 1:
                    animationIndex++;
                    RunGetCharacterAnimation();
                    break;
                default:
                    characterIndex++;
                    scriptRoot.AnimationStop();
                    isAnimationEnd = isLastCharacter;
                    if (isAnimationEnd) {
                        OnComplete();
                    } else {
                        RunGetCharacterAnimation();
                    }
                    break;
            }
            return true;
        }

        /// <summary>
        /// Swaps the current character, new badge and star textures into their cell maps before
        /// playing, then enables taps so OnClickScreen can cut the reveal short.
        /// </summary>
        private void RunGetCharacterAnimation() {
            scriptRoot.TextureChangeTableMaterial(scriptRoot.IndexGetCellMap("Chara"), CharacterTexture);
            scriptRoot.TextureChangeTableMaterial(scriptRoot.IndexGetCellMap("New"), NewTexture);
            scriptRoot.TextureChangeTableMaterial(scriptRoot.IndexGetCellMap("Star"), StarTexture);
            isAnimate = true;
            touchColider.enabled = true;
            scriptRoot.AnimationPlay(CharacterAnimationIndex, -1, -1, CharacterGetAnimationRateSpeedTimeProgress, Script_SpriteStudio_Root.PlayStyle.NO_CHANGE, "", Int32.MinValue, "", Int32.MaxValue);
        }

        /// <summary>
        /// Animation clips carry numbered user-data keys. Each number from 0 to 11 fires one sound
        /// effect or jingle; any other number plays nothing.
        /// </summary>
        private void UserDataCallback(Script_SpriteStudio_Root InstanceRoot, string PartsName, int PartsID, int AnimationNo, int FrameNoDecode, int FrameNoKeyData, Library_SpriteStudio.Data.AttributeUserData Data, bool FlagWayBack) {
            switch (Data.Number) {
                case 0: Singleton<SoundManager>.Instance.PlaySe(SEType.S9000GachaPanDown, 0); break;
                case 1: Singleton<SoundManager>.Instance.PlaySe(SEType.S9001GachaHanabi, 1); break;
                case 2: Singleton<SoundManager>.Instance.PlaySe(SEType.S9002GachaAngel, 0); break;
                case 3: Singleton<SoundManager>.Instance.PlayJingle(JingleType.J5000Zoom); break;
                case 4: Singleton<SoundManager>.Instance.PlaySe(SEType.S9004GachaDoorLight, 0); break;
                case 5: Singleton<SoundManager>.Instance.PlaySe(SEType.S9005GachaBomb, 1); break;
                case 6: Singleton<SoundManager>.Instance.PlaySe(SEType.S9006GachaCara, 0); break;
                case 7: Singleton<SoundManager>.Instance.PlaySe(SEType.S9007GachaStar1, 1); break;
                case 8: Singleton<SoundManager>.Instance.PlaySe(SEType.S9008GachaStar3, 1); break;
                case 9: Singleton<SoundManager>.Instance.PlaySe(SEType.S9009GachaStar4, 1); break;
                case 10: Singleton<SoundManager>.Instance.PlaySe(SEType.S9010GachaStar5, 1); break;
                case 11: Singleton<SoundManager>.Instance.PlaySe(SEType.S9011GachaStar6, 1); break;
            }
        }

        /// <summary>
        /// Taps act in two states. In state 1, a tap while nothing is playing hides the prompt and
        /// plays the zoom clip. During reveals, a tap ends the current character at once, using the
        /// same advance-or-complete step as PlayEndCallback. Taps in state 0 do nothing.
        /// </summary>
        private void OnClickScreen() {
            switch (animationIndex) {
                case 1:
                    if (isAnimate) return;
                    tapToScreenGO.SetActive(false);
                    touchColider.enabled = false;
                    isAnimate = true;
                    scriptRoot.AnimationPlay(scriptRoot.IndexGetAnimation(ZoomAnimationName), -1, -1, 0f, Script_SpriteStudio_Root.PlayStyle.NO_CHANGE, "", Int32.MinValue, "", Int32.MaxValue);
                    break;
                case 2:
                    characterIndex++;
                    scriptRoot.AnimationStop();
                    isAnimationEnd = isLastCharacter;
                    // Turned off before the next reveal; RunGetCharacterAnimation turns it back
                    // on, while completion leaves it off.
                    touchColider.enabled = false;
                    if (isAnimationEnd) {
                        OnComplete();
                    } else {
                        RunGetCharacterAnimation();
                    }
                    break;
            }
        }

        [SerializeField] GameObject controlPrefab;
        [SerializeField] Texture2D textureBackgroundFriendPoint;
        [SerializeField] Texture2D textureBackgroundTicket;
        [SerializeField] Texture2D textureBackgroundPremium;
        [SerializeField] Texture2D textureNewOff;
        [SerializeField] Texture2D textureNewOn;
        [SerializeField] Texture2D textureStar;
        [SerializeField] Texture2D textureStar2;
        GachaResultInfo[] _gachaResultInfos;
        Action _onComplete;
        GameObject tapToScreenGO;
        GameObject controlGO;
        MonsumButton btnSkip;
        BoxCollider2D touchColider;
        /// <summary>
        /// Null until the per-frame check in Init finds it; WaitLoadTextures waits on this.
        /// </summary>
        Script_SpriteStudio_Root scriptRoot;
        CharacterInfo[] getCharacterInfos;
        /// <summary>
        /// Parallel to getCharacterInfos; a null slot means that texture has not loaded yet.
        /// </summary>
        Texture2D[] characterTextures;
        bool isRare;
        bool isPickup;
        /// <summary>
        /// Set as a side effect of reading CharacterAnimationName when the current character has no
        /// successor.
        /// </summary>
        bool isLastCharacter;
        /// <summary>
        /// True while a clip started here is playing; it blocks a second tap from restarting the
        /// zoom.
        /// </summary>
        bool isAnimate;
        bool isAnimationEnd;
        /// <summary>
        /// Scene phase: 0 for the entry, 1 for waiting or zooming, 2 for character reveals.
        /// </summary>
        int animationIndex;
        /// <summary>
        /// Index into both result arrays; it reaches their length when the final reveal ends.
        /// </summary>
        int characterIndex;
    }
}
