/*
 * Drives the panel for the base character on a synthesis screen: name, icon, six status labels
 * with red plus deltas, the exp labels and two exp gauges, and a grid of potential icons.
 * CreateInstance builds the view from a prefab, and Init fills it from a UserCharacterInfo. Init
 * keeps that info as the fixed base and makes a field-by-field copy as the working value.
 * RunLevelUpAnimation plays one tweened gauge fill per LevelUpStatusInfo in sequence and adds each
 * step's stat gains to the copy, so the plus labels show copy minus base. SkipLevelUpAnimation
 * rebuilds the same end state at once from the base. RunPotentialOpenAnimation and
 * SkipPotentialUpAnimation do the same for the unopened potential icons.
 */
using System;
using System.Collections;
using System.Linq;
using App.Api.DomainModel;
using App.Api.EnumModel;
using App.Common;
using App.Define;
using App.Define.Resource;
using App.Localize;
using App.Manager;
using App.View.Character.Common;
using UniRx;
using UnityEngine;

namespace App.View.Character.Synthesis
{
    /// <summary>
    /// Must sit on the root of the prefab at PrefabPath, because CreateInstance fetches it with
    /// GetComponent on the instantiated object.
    /// </summary>
    internal sealed class SynthesisBaseCharacterView : MonoBehaviour
    {
        /// <summary>
        /// Resource path of the prefab for Resources.Load: the synthesis view directory followed by
        /// this class's name.
        /// </summary>
        private static readonly string PrefabPath = PrefabDirectoryPath.ViewSynthesis.StringValue() + typeof(SynthesisBaseCharacterView).Name;
        /// <summary>
        /// Seconds the current gauge takes to cross one whole level; LevelUp scales each step's
        /// tween by the share of the level that the step covers.
        /// </summary>
        private const float GaugeBarTime = 1.6f;

        /// <summary>
        /// Keys for the child controls read through GetChildComponent and FindChildGO; the Plus
        /// entries are the red delta labels, and PotentialGrid holds the potential icons.
        /// </summary>
        private enum Controls
        {
            [StringValue("Name")]
            NameLabel,
            [StringValue("CharacterIcon")]
            CharacterIcon,
            [StringValue("Status/HP")]
            HitPoint,
            [StringValue("Status/HP/Plus")]
            HitPointPlus,
            [StringValue("Status/PhysicsAttack")]
            PhysicAttack,
            [StringValue("Status/PhysicsAttack/Plus")]
            PhysicAttackPlus,
            [StringValue("Status/PhysicsDefense")]
            PhysicDefense,
            [StringValue("Status/PhysicsDefense/Plus")]
            PhysicDefensePlus,
            [StringValue("Status/MagicAttack")]
            MagicAttack,
            [StringValue("Status/MagicAttack/Plus")]
            MagicAttackPlus,
            [StringValue("Status/MagicDefense")]
            MagicDefense,
            [StringValue("Status/MagicDefense/Plus")]
            MagicDefensePlus,
            [StringValue("Status/Locomotion")]
            Locomotion,
            [StringValue("Exp")]
            Exp,
            [StringValue("Potential")]
            Potential,
            [StringValue("Potential/Grid")]
            PotentialGrid
        }

        /// <summary>
        /// Keys for controls under the Exp child (ExpGO): the two text labels, the current gauge
        /// and the obtain gauge.
        /// </summary>
        private enum ExpControls
        {
            [StringValue("Current")]
            CurrentExpLabel,
            [StringValue("Next")]
            NextLevelExpLabel,
            [StringValue("GaugeCurrent")]
            Gauge,
            [StringValue("GaugeCurrent/Bar")]
            GaugeBar,
            [StringValue("GaugeObtain")]
            ObtainGauge
        }

        /// <summary>
        /// Setting it also rewrites the current exp label; the level-up tween writes that label
        /// directly and leaves this value unchanged.
        /// </summary>
        internal int CurrentExp
        {
            get
            {
                return _currentExp;
            }
            set
            {
                _currentExp = value;
                SetCurrentExpLabel(value);
            }
        }
        private int _currentExp;
        /// <summary>
        /// Shortcuts into the Exp child; each access looks the control up again, and only ExpGO
        /// itself is cached.
        /// </summary>
        private string CurrentExpLabel { set { ExpGO.GetChildComponent<UILabel>(ExpControls.CurrentExpLabel).text = value; } }
        private string ExpToNextLevelLabel { set { ExpGO.GetChildComponent<UILabel>(ExpControls.NextLevelExpLabel).text = value; } }
        private UISlider CurrentGaugeSlider { get { return ExpGO.GetChildComponent<UISlider>(ExpControls.Gauge); } }
        private UISlider ObtainGaugeSlider { get { return ExpGO.GetChildComponent<UISlider>(ExpControls.ObtainGauge); } }
        internal CharacterIconView iconView { get; set; }

        /// <summary>
        /// Setting it destroys every icon in the potential grid, creates one PotentialIconView per
        /// entry in array order, and repositions the grid. It must be set before PotentialLevel,
        /// whose setter reads it for the label colours.
        /// </summary>
        internal PotentialInfo[] PotentialInfos
        {
            private get
            {
                return _potentialInfos;
            }
            set
            {
                _potentialInfos = value;
                var potentialGrid = this.GetChildComponent<UIGrid>(Controls.PotentialGrid);
                NGUITools.DestroyChildren(potentialGrid.transform);
                value.ForEach(x =>
                {
                    PotentialIconView.CreateInstance(potentialGrid.gameObject, x);
                });
                potentialGrid.Reposition();
            }
        }
        private PotentialInfo[] _potentialInfos;

        /// <summary>
        /// Setting it marks the first value icons in the grid as opened and tints the status labels
        /// for the first value potential infos; icons past that index are left as they are, not
        /// closed. It is also the index where RunPotentialOpenAnimation starts opening.
        /// </summary>
        internal int PotentialLevel
        {
            private get
            {
                return _potentialLevel;
            }
            set
            {
                _potentialLevel = value;
                var potentialGridGO = gameObject.FindChildGO(Controls.PotentialGrid);
                var iconViews = potentialGridGO.GetComponentsInChildren<PotentialIconView>(true);
                var openedViews = iconViews.Take(value);
                openedViews.ForEach(view => view.IsOpened = true);
                ChangeStatusLabelColor(PotentialInfos);
            }
        }
        private int _potentialLevel;

        /// <summary>
        /// The character as it was before synthesis and the reference for every plus delta; setting
        /// it resets all six status labels to white and writes its stats into them.
        /// </summary>
        private UserCharacterInfo BaseUserCharacterInfo
        {
            get
            {
                return _baseUserCharacterInfo;
            }
            set
            {
                _baseUserCharacterInfo = value;
                ClearStatusLabelColor();
                SetStatusLabel(value);
            }
        }
        private UserCharacterInfo _baseUserCharacterInfo;
        /// <summary>
        /// Working copy that the level-up steps advance. The setter always builds a new object from
        /// the listed fields, so changes to it never reach BaseUserCharacterInfo, and assigning the
        /// base again restarts from the base values.
        /// </summary>
        private UserCharacterInfo BaseUserCharacterInfoCopy
        {
            get
            {
                return _baseUserCharacterInfoCopy;
            }
            set
            {
                _baseUserCharacterInfoCopy = new UserCharacterInfo()
                {
                    character_key = value.character_key,
                    exp = value.exp,
                    level = value.level,
                    hit_point = value.hit_point,
                    physical_attack = value.physical_attack,
                    physical_defense = value.physical_defense,
                    magic_attack = value.magic_attack,
                    magic_defense = value.magic_defense
                };
            }
        }
        private UserCharacterInfo _baseUserCharacterInfoCopy;
        /// <summary>
        /// Exp child, found on first use and cached after that.
        /// </summary>
        private GameObject ExpGO
        {
            get
            {
                if (_expGO == null)
                {
                    _expGO = gameObject.FindChildGO(Controls.Exp);
                }
                return _expGO;
            }
        }
        private GameObject _expGO;

        /// <summary>
        /// Stored by Init and invoked from the OnEnable subscriptions with the base info; either
        /// may be null, and then that gesture does nothing.
        /// </summary>
        private Action<UserCharacterInfo> OnClickCharacterIconAction;
        private Action<UserCharacterInfo> OnLongPressCharacterIconAction;

        /// <summary>
        /// Invoked from LevelUp each time a step that raises the level is applied, whether during
        /// the animation or during a skip.
        /// </summary>
        internal Action WithLevelUpAnimation { get; set; }

        /// <summary>
        /// Instantiates the prefab under parent, anchors its widget to parent with zero offsets on
        /// all four sides, and creates the CharacterIconView under the CharacterIcon child. Init
        /// must still be called before the view shows any data.
        /// </summary>
        internal static SynthesisBaseCharacterView CreateInstance(GameObject parent)
        {
            var pre = Resources.Load<GameObject>(PrefabPath);
            var go = NGUITools.AddChild(parent, pre);
            go.name = typeof(SynthesisBaseCharacterView).Name;
            var baseWidget = go.GetComponent<UIWidget>();
            baseWidget.SetAnchor(parent, 0, 0, 0, 0);
            baseWidget.ResetAndUpdateAnchors();
            var component = go.GetComponent<SynthesisBaseCharacterView>();
            component.iconView = CharacterIconView.CreateInstance(go.FindChildGO(Controls.CharacterIcon));
            return component;
        }

        /// <summary>
        /// Fills every control from baseCharacterInfo and clears the animation handles and flags.
        /// </summary>
        internal void Init(UserCharacterInfo baseCharacterInfo,
                              Action<UserCharacterInfo> onClickCharacterIconAction = null,
                              Action<UserCharacterInfo> onLongPressCharacterIconAction = null
                             )
        {
            this.GetChildComponent<UILabel>(Controls.NameLabel).text = baseCharacterInfo.Name;
            iconView.UserCharacterInfo = baseCharacterInfo;
            OnClickCharacterIconAction = onClickCharacterIconAction;
            OnLongPressCharacterIconAction = onLongPressCharacterIconAction;

            // Base and copy start with equal stats, so every plus delta stays zero until a
            // level-up step changes the copy.
            BaseUserCharacterInfo = baseCharacterInfo;
            BaseUserCharacterInfoCopy = baseCharacterInfo;

            CurrentExp = baseCharacterInfo.exp;
            SetExpToNextLevelLabel(baseCharacterInfo);
            SetCurrentExpSliderValue(baseCharacterInfo);
            // Explicit zeros clear whatever text the plus labels held before.
            SetPlusStatusLabel(Controls.HitPointPlus, 0);
            SetPlusStatusLabel(Controls.PhysicAttackPlus, 0);
            SetPlusStatusLabel(Controls.PhysicDefensePlus, 0);
            SetPlusStatusLabel(Controls.MagicAttackPlus, 0);
            SetPlusStatusLabel(Controls.MagicDefensePlus, 0);

            // Order matters: the grid must be rebuilt before PotentialLevel marks its first icons
            // as opened.
            PotentialInfos = baseCharacterInfo.PotentialInfos;
            PotentialLevel = baseCharacterInfo.potential_level;
            ChangeStatusLabelColor(baseCharacterInfo.PotentialInfos);
            // With the handles null, both Skip methods return early until a new animation is run.
            potentialOpenAnimation = null;
            levelUpAnimation = null;
            isLevelUpAnimationStarted = false;
            isLevelUpAnimate = false;
            levelUpAnimationIndex = 0;
        }

        /// <summary>
        /// Subscribes each time the object is enabled; TakeUntilDisable ends both streams on
        /// disable, so enabling again does not stack handlers. Clicks are throttled to one per
        /// second, and long presses are not throttled.
        /// </summary>
        private void OnEnable()
        {
            var controlWidget = this.GetChildComponent<UIWidget>(Controls.CharacterIcon);
            controlWidget.OnClickAsObservable()
                         .ThrottleFirst(TimeSpan.FromSeconds(1))
                         .TakeUntilDisable(this)
                         .Subscribe( _ =>
                         {
                             if (OnClickCharacterIconAction != null)
                             {
                                 OnClickCharacterIconAction(BaseUserCharacterInfo);
                             }
                         })
                         .AddTo(this);
            controlWidget.OnLongPressAsObservable()
                         .TakeUntilDisable(this)
                         .Subscribe( _ =>
                         {
                             if (OnLongPressCharacterIconAction != null)
                             {
                                 OnLongPressCharacterIconAction(BaseUserCharacterInfo);
                             }
                         })
                         .AddTo(this);
        }

        /// <summary>
        /// Fills the obtain gauge to show the base exp plus obtainExp as a share of the base
        /// level's exp span.
        /// </summary>
        internal void SetObtainGaugeValue(UserCharacterInfo baseUserCharacterInfo, int obtainExp)
        {
            SetObtainGaugeValue(baseUserCharacterInfo.exp, obtainExp, baseUserCharacterInfo.level);
        }

        /// <summary>
        /// Builds one coroutine-backed observable per step and runs them one after another with
        /// Concat. Only the last step emits a value, so onCompete runs once after the final step;
        /// earlier steps only complete, which lets Concat start the next. With an empty array no
        /// step runs and onCompete is never called, and disabling the object also ends the chain.
        /// </summary>
        internal void RunLevelUpAnimation(LevelUpStatusInfo[] levelUpStatusInfos, int expEnd, Action onCompete)
        {
            var levelUpAnimations = from x in levelUpStatusInfos
                                    select Observable.FromCoroutine<Unit>(y => AsyncLevelUpAnimate(y, x, expEnd, levelUpStatusInfos.Last() == x));
            levelUpAnimation = Observable.Concat(levelUpAnimations)
                                          .TakeUntilDisable(this)
                                          .Subscribe(_ => onCompete())
                                          .AddTo(this);
        }

        /// <summary>
        /// Starts the step's tween unless one is already pending, waits a frame, then polls every
        /// frame until the tween's completion handler clears isLevelUpAnimate.
        /// </summary>
        private IEnumerator AsyncLevelUpAnimate(IObserver<Unit> observer, LevelUpStatusInfo statusInfo, int expEnd, bool isLast)
        {
            if (!isLevelUpAnimationStarted)
            {
                LevelUp(statusInfo, expEnd);
                yield return null;
            }
            while (isLevelUpAnimate)
            {
                yield return null;
            }
            if (isLast)
            {
                observer.OnNext(Unit.Default);
            }
            else
            {
                observer.OnCompleted();
            }
        }

        /// <summary>
        /// With animate true it schedules the gauge tween for the copy's current level; with false
        /// it adds the step's stat gains to the copy at once and refreshes the labels. The animated
        /// path ends by calling the non-animated one, so each step's gains are applied once.
        /// </summary>
        private void LevelUp(LevelUpStatusInfo statusInfo, int expEnd, bool animate = true)
        {
            if (animate)
            {
                isLevelUpAnimate = true;
                isLevelUpAnimationStarted = true;
                // The short timer delays the tween, and the check inside drops the tween if a skip
                // cleared isLevelUpAnimate in the meantime.
                Observable.Timer(TimeSpan.FromSeconds(0.05f))
                          .Subscribe(_ =>
                          {
                              if (!isLevelUpAnimate)
                              {
                                  return;
                              }
                              var nextLevelExp = CharacterLevelInfo.LevelToExp(BaseUserCharacterInfoCopy.level.Next(1));
                              var beginExp = CharacterLevelInfo.LevelToExp(BaseUserCharacterInfoCopy.level);
                              // The tween stops at the next level's threshold or at expEnd,
                              // whichever is lower. Example: thresholds 100 and 300, copy exp 150
                              // and expEnd 1000 give stepExpEnd 300, totalExp 200 and easeTime 1.6
                              // / 200 * 150 = 1.2 seconds.
                              var stepExpEnd = Math.Min(nextLevelExp, expEnd);
                              var totalExp = nextLevelExp - beginExp;
                              var easeTime = GaugeBarTime / totalExp * (stepExpEnd - BaseUserCharacterInfoCopy.exp);
                              iTweenWrapper.iTweenValueTo(gameObject, BaseUserCharacterInfoCopy.exp,
                                                       stepExpEnd,
                                                       easeTime,
                                                       v =>
                                                       {
                                                           // Each frame maps the tweened exp to the gauge as a
                                                           // share of this level's span, rounded to three
                                                           // places, and shows it rounded up in the labels.
                                                           var currentExp = Mathf.CeilToInt((float)v);
                                                           CurrentGaugeSlider.value = (float)Math.Round((((float)v - beginExp) / totalExp), 3, MidpointRounding.AwayFromZero);
                                                           SetCurrentExpLabel(currentExp);
                                                           SetExpToNextLevelLabel(currentExp, BaseUserCharacterInfoCopy.level);
                                                       },
                                                       _ => Singleton<SoundManager>.Instance.PlaySe(SEType.S4001ExpUp),
                                                       _ =>
                                                       {
                                                           // Completion applies the gains, moves the copy's exp
                                                           // to the step end and clears both flags, which lets
                                                           // the waiting coroutine finish. The next step then
                                                           // starts at the new level's threshold, on an empty
                                                           // gauge.
                                                           LevelUp(statusInfo, expEnd, false);
                                                           BaseUserCharacterInfoCopy.exp = stepExpEnd;
                                                           isLevelUpAnimate = false;
                                                           isLevelUpAnimationStarted = false;
                                                           levelUpAnimationIndex++;
                                                       }
                                                      );
                          })
                          .AddTo(this);
            }
            else
            {
                // Exp-only steps change no stats; in that case only the status labels are
                // rewritten from the copy.
                if (!statusInfo.IsExpUpOnly)
                {
                    BaseUserCharacterInfoCopy.level         = statusInfo.level;
                    BaseUserCharacterInfoCopy.hit_point     += statusInfo.hit_point; 
                    BaseUserCharacterInfoCopy.physical_attack += statusInfo.physical_attack; 
                    BaseUserCharacterInfoCopy.magic_attack += statusInfo.magic_attack; 
                    BaseUserCharacterInfoCopy.physical_defense += statusInfo.physical_defense; 
                    BaseUserCharacterInfoCopy.magic_defense += statusInfo.magic_defense; 
                    SetPlusStatusLabel();
                    SetPlusLevelLabel();
                    if (WithLevelUpAnimation != null)
                    {
                        WithLevelUpAnimation();
                    }
                }
                SetStatusLabel(BaseUserCharacterInfoCopy);
            }
        }

        /// <summary>
        /// Does nothing unless RunLevelUpAnimation has run since Init. Otherwise it stops the step
        /// chain without calling onCompete and jumps straight to the final state.
        /// </summary>
        internal void SkipLevelUpAnimation(LevelUpStatusInfo[] levelUpStatusInfos, int expEnd)
        {
            if (levelUpAnimation == null)
            {
                return;
            }
            levelUpAnimation.Dispose();
            isLevelUpAnimate = false;
            isLevelUpAnimationStarted = false;
            SetCompleteStatus(levelUpStatusInfos, expEnd);
        }

        /// <summary>
        /// Stops any running tween, hides the obtain gauge, and rebuilds the copy from the base
        /// before applying every step again, so gains from steps that already finished are not
        /// counted twice. levelUpStatusInfos must not be empty, because the level of its last entry
        /// is read.
        /// </summary>
        private void SetCompleteStatus(LevelUpStatusInfo[] levelUpStatusInfos, int expEnd)
        {
            iTweenWrapper.Stop(gameObject);
            ExpGO.FindChildGO(ExpControls.ObtainGauge).SetActive(false);
            BaseUserCharacterInfoCopy = BaseUserCharacterInfo;
            levelUpStatusInfos.ForEach(x => LevelUp(x, expEnd, false));
            SetCurrentExpLabel(expEnd);
            var maxLeave = levelUpStatusInfos.Last().level;
            SetExpToNextLevelLabel(expEnd, maxLeave);
            // At max level the gauge is full; otherwise it shows expEnd's share of the final
            // level's span. For example, thresholds 300 and 600 with expEnd 450 give 150 / 300 =
            // 0.5.
            if (BaseUserCharacterInfo.MaxLevel == maxLeave)
            {
                CurrentGaugeSlider.value = 1;
            }
            else
            {
                var nextMaxLevelExp   = CharacterLevelInfo.LevelToExp(maxLeave.Next(1));
                var beginExp          = CharacterLevelInfo.LevelToExp(maxLeave);
                var levelUpTotalExp   = nextMaxLevelExp - beginExp;
                CurrentGaugeSlider.value = (float)Math.Round((float)(expEnd - beginExp) / levelUpTotalExp, 3, MidpointRounding.AwayFromZero);
            }
        }

        /// <summary>
        /// Opens the icons from index PotentialLevel up to endLevel - 1 in sequence; for example,
        /// PotentialLevel 2 and endLevel 4 select the third and fourth icons. Each selected icon
        /// gets withAction, the first waits 0.5 seconds, and only the last is told it is last. If
        /// endLevel is not above PotentialLevel, no icon is selected and onCompete is not called;
        /// PotentialLevel itself is not changed here.
        /// </summary>
        internal void RunPotentialOpenAnimation(int endLevel, Action<PotentialInfo> withAction, Action onCompete)
        {
            potentialIconViews = ALBELORUnityEx.FindChildGO(this, Controls.PotentialGrid)
                                           .GetComponentsInChildren<PotentialIconView>()
                                           .Skip(PotentialLevel)
                                           .Take(endLevel - PotentialLevel)
                                           .Select(x =>
                                           {
                                               x.WithOpenAnimation = withAction;
                                               return x;
                                           })
                                           .ToArray();
            var potentialOpenAnimations = from x in potentialIconViews
                                         select Observable.FromCoroutine<Unit>(y =>
                                         {
                                             if (potentialIconViews.First() == x)
                                             {
                                                 x.AnimationDelaySec = 0.5f;
                                             }
                                             return x.AsyncOpenAnimate(y, potentialIconViews.Last() == x);
                                         });
            potentialOpenAnimation = Observable.Concat(potentialOpenAnimations)
                                               .TakeUntilDisable(this)
                                               .Subscribe(_ => onCompete())
                                               .AddTo(this);
        }

        /// <summary>
        /// Stops the open chain and lets each selected icon finish instantly. It then sets
        /// PotentialLevel, which marks the icons up to endLevel as opened and recolours the labels.
        /// Does nothing if no open animation has run since Init.
        /// </summary>
        internal void SkipPotentialUpAnimation(int endLevel)
        {
            if (potentialOpenAnimation == null)
            {
                return;
            }
            potentialOpenAnimation.Dispose();
            potentialIconViews.ForEach(x => x.SkipAnimation());
            PotentialLevel = endLevel;
        }
        /// <summary>
        /// Subscription handles for the two animation chains; they are null after Init, and that is
        /// what the Skip methods test.
        /// </summary>
        private IDisposable potentialOpenAnimation;
        private IDisposable levelUpAnimation;
        /// <summary>
        /// isLevelUpAnimationStarted is set while a step's tween is scheduled or running, so the
        /// coroutine does not start it twice; isLevelUpAnimate is the flag the coroutine waits on.
        /// Both are cleared when a tween completes and on skip.
        /// </summary>
        private bool isLevelUpAnimationStarted;
        private bool isLevelUpAnimate;
        private int levelUpAnimationIndex;
        /// <summary>
        /// Icons chosen by the last RunPotentialOpenAnimation, kept so that a skip can finish them.
        /// </summary>
        private PotentialIconView[] potentialIconViews;
        /// <summary>
        /// Writes the level and its gain over the base into the icon, with the gain in NGUI red
        /// colour markup.
        /// </summary>
        private void SetPlusLevelLabel()
        {
            iconView.StatusValue = string.Format("{0}: {1} [ff0000](+{2})[-]", MonsumLocalization.Get(LocalizationKey.character_status_level), BaseUserCharacterInfoCopy.level, (BaseUserCharacterInfoCopy.level - BaseUserCharacterInfo.level));
        }

        /// <summary>
        /// Writes the six stat values as plain numbers; their colours are handled separately.
        /// </summary>
        private void SetStatusLabel(UserCharacterInfo userCharacterInfo)
        {
            SetStatusLabel(Controls.HitPoint, userCharacterInfo.hit_point);
            SetStatusLabel(Controls.PhysicAttack, userCharacterInfo.physical_attack);
            SetStatusLabel(Controls.PhysicDefense, userCharacterInfo.physical_defense);
            SetStatusLabel(Controls.MagicAttack, userCharacterInfo.magic_attack);
            SetStatusLabel(Controls.MagicDefense, userCharacterInfo.magic_defense);
            SetStatusLabel(Controls.Locomotion, userCharacterInfo.Locomotion);
        }

        private void SetStatusLabel(Controls control, int value)
        {
            this.GetChildComponent<UILabel>(control).text = value.ToString();
        }

        /// <summary>
        /// Shows each stat's gain as copy minus base; the level is handled by SetPlusLevelLabel,
        /// and Locomotion has no plus label.
        /// </summary>
        private void SetPlusStatusLabel()
        {
            SetPlusStatusLabel(Controls.HitPointPlus, BaseUserCharacterInfoCopy.hit_point - BaseUserCharacterInfo.hit_point);
            SetPlusStatusLabel(Controls.PhysicAttackPlus, BaseUserCharacterInfoCopy.physical_attack - BaseUserCharacterInfo.physical_attack);
            SetPlusStatusLabel(Controls.PhysicDefensePlus, BaseUserCharacterInfoCopy.physical_defense - BaseUserCharacterInfo.physical_defense);
            SetPlusStatusLabel(Controls.MagicAttackPlus, BaseUserCharacterInfoCopy.magic_attack - BaseUserCharacterInfo.magic_attack);
            SetPlusStatusLabel(Controls.MagicDefensePlus, BaseUserCharacterInfoCopy.magic_defense - BaseUserCharacterInfo.magic_defense);
        }

        /// <summary>
        /// Zero clears the label; any other value is wrapped in NGUI red colour tags, so 12 becomes
        /// (+12) in red.
        /// </summary>
        private void SetPlusStatusLabel(Controls control, int value)
        {
            var label = this.GetChildComponent<UILabel>(control);
            if (value == 0)
            {
                label.text = string.Empty;
            }
            else
            {
                label.text = string.Format("[ff0000](+{0})[-]", value);
            }
        }

        private void SetCurrentExpSliderValue(UserCharacterInfo userCharacterInfo)
        {
            SetCurrentExpSliderValue(userCharacterInfo.exp, userCharacterInfo.level);
        }

        /// <summary>
        /// At or above MaxLevel the gauge is full; otherwise it shows the share of the current
        /// level's span already earned. For example, thresholds 100 and 300 with exp 150 give 50 /
        /// 200 = 0.25.
        /// </summary>
        private void SetCurrentExpSliderValue(int exp, int level)
        {
            if (BaseUserCharacterInfo.MaxLevel <= level)
            {
                CurrentGaugeSlider.value = 1;
            }
            else
            {
                var beginExp = CharacterLevelInfo.LevelToExp(level);
                var levelUpTotalExp = CharacterLevelInfo.LevelToExp(level.Next(1)) - beginExp;
                CurrentGaugeSlider.value = (float)Math.Round((float)(exp - beginExp) / levelUpTotalExp, 3, MidpointRounding.AwayFromZero);
                SetCurrentExpSliderValue(exp, 0, beginExp, levelUpTotalExp);
            }
        }

        /// <summary>
        /// Shared formula that adds obtainExp to exp before dividing by the level span; nothing
        /// here clamps the result.
        /// </summary>
        private void SetCurrentExpSliderValue(int exp, float obtainExp, int beginExp, int levelUpTotalExp)
        {
            CurrentGaugeSlider.value = (float)Math.Round((float)(exp + obtainExp - beginExp) / levelUpTotalExp, 3, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// A localised prefix followed by the exp number.
        /// </summary>
        private void SetCurrentExpLabel(int exp)
        {
            CurrentExpLabel = string.Format("{0}: {1}", MonsumLocalization.Get(LocalizationKey.synthesis_current_exp_label), exp);
        }

        /// <summary>
        /// Only a level exactly equal to MaxLevel fills this gauge. The value given to the slider
        /// exceeds 1 when exp plus obtainExp goes past the next level's threshold.
        /// </summary>
        private void SetObtainGaugeValue(int exp, float obtainExp, int level)
        {
            if (BaseUserCharacterInfo.MaxLevel == level)
            {
                ObtainGaugeSlider.value = 1;
            }
            else
            {
                var beginExp = CharacterLevelInfo.LevelToExp(level);
                var levelUpTotalExp = CharacterLevelInfo.LevelToExp(level.Next(1)) - beginExp;
                SetObtainGaugeValue(exp, obtainExp, beginExp, levelUpTotalExp);
            }
        }

        private void SetObtainGaugeValue(int exp, float obtainExp, int beginExp, int levelUpTotalExp)
        {
            ObtainGaugeSlider.value = (float)Math.Round((float)(exp + obtainExp - beginExp) / levelUpTotalExp, 3, MidpointRounding.AwayFromZero);
        }

        private void SetExpToNextLevelLabel(UserCharacterInfo userCharacterInfo)
        {
            SetExpToNextLevelLabel(userCharacterInfo.exp, userCharacterInfo.level);
        }

        /// <summary>
        /// Shows the exp still needed, which is the next level's threshold minus exp; threshold 300
        /// with exp 150 shows 150. At or above MaxLevel, a localised max-level text replaces it.
        /// </summary>
        private void SetExpToNextLevelLabel(int exp, int level)
        {
            if (BaseUserCharacterInfo.MaxLevel <= level)
            {
                ExpToNextLevelLabel = MonsumLocalization.Get(LocalizationKey.character_level_max);
            }
            else
            {
                ExpToNextLevelLabel = string.Format("{0}: {1}", MonsumLocalization.Get(LocalizationKey.synthesis_next_level_label), CharacterLevelInfo.LevelToExp(level.Next(1)) - exp);
            }
        }

        /// <summary>
        /// Tints one label for each potential among the first PotentialLevel entries, chosen by its
        /// kind; other kinds are ignored. It never sets colours back to white;
        /// ClearStatusLabelColor does that.
        /// </summary>
        private void ChangeStatusLabelColor(PotentialInfo[] potentialInfos)
        {
            potentialInfos
                .Take(PotentialLevel)
                .ForEach(x =>
                {
                    switch (x.PotentialKindType)
                    {
                        case PotentialKindTypes.hit_point_up:
                            this.GetChildComponent<UILabel>(Controls.HitPoint).color = new Color(0.2f, 1, 0.5137255f);
                            break;
                        case PotentialKindTypes.physical_attack_up:
                            this.GetChildComponent<UILabel>(Controls.PhysicAttack).color = new Color(0.2f, 1, 0.5137255f);
                            break;
                        case PotentialKindTypes.magic_attack_up:
                            this.GetChildComponent<UILabel>(Controls.MagicAttack).color = new Color(0.2f, 1, 0.5137255f);
                            break;
                        case PotentialKindTypes.physical_defense_up:
                            this.GetChildComponent<UILabel>(Controls.PhysicDefense).color = new Color(0.2f, 1, 0.5137255f);
                            break;
                        case PotentialKindTypes.magic_defense_up:
                            this.GetChildComponent<UILabel>(Controls.MagicDefense).color = new Color(0.2f, 1, 0.5137255f);
                            break;
                        case PotentialKindTypes.locomotion_up:
                            this.GetChildComponent<UILabel>(Controls.Locomotion).color = new Color(0.2f, 1, 0.5137255f);
                            break;
                    }
                });
        }

        /// <summary>
        /// Resets the six stat labels to white; it runs whenever BaseUserCharacterInfo is set.
        /// </summary>
        private void ClearStatusLabelColor()
        {
            this.GetChildComponent<UILabel>(Controls.HitPoint).color = Color.white;
            this.GetChildComponent<UILabel>(Controls.PhysicAttack).color = Color.white;
            this.GetChildComponent<UILabel>(Controls.MagicAttack).color = Color.white;
            this.GetChildComponent<UILabel>(Controls.PhysicDefense).color = Color.white;
            this.GetChildComponent<UILabel>(Controls.MagicDefense).color = Color.white;
            this.GetChildComponent<UILabel>(Controls.Locomotion).color = Color.white;
        }
    }
}
