/*
 * Runs the result screen after a character synthesis, stepping through a fixed sequence of
 * animations driven by the server's combine response. Init caches the child objects, SetInitData
 * stores the response, the base character and the OK callback and resets every visual and flag,
 * and StartAnimation then waits for the 3D model to load before running the entrance, level-up and
 * potential-up steps. Three flags (isLevelUpAnimate, isPotentialUpAnimate, isEndAnimate) record
 * which step is playing. OnSKip, bound to the single bottom button, reads these flags to skip the
 * current step, start the next one, or finish. The calls must come in the order Init, SetInitData,
 * StartAnimation.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using App.Api.DomainModel;
using App.View.Effect;
using App.View.Character.Common;
using App.View.Common;
using UniRx;
using App.Api.Fireball;
using UniRx.Triggers;
using App.Api.EnumModel;
using App.Localize;

namespace App.View.Character.Synthesis
{
	sealed class SynthesisResultSceneView : MonsumSceneViewBase
	{
		/// <summary>
		/// Each member's StringValue is a child path under this view, resolved by FindChildGO and
		/// GetChildComponent.
		/// </summary>
		enum Controls
		{
			[StringValue("Container/ResultType")]
			ResultType,
			[StringValue("Container/ResultType/Normal")]
			ResultTypeNormal,
			[StringValue("Container/ResultType/Great")]
			ResultTypeGreat,
			[StringValue("Container/ResultType/Ultra")]
			ResultTypeUltra,
			[StringValue("Container/BaseCharacterContainer")]
			BaseCharacterContainer,
			[StringValue("Container/CharacterModel")]
			CharacterModel,
			[StringValue("Container/UpEffect/LevelUpLogo")]
			LevelupLogo,
			[StringValue("Container/UpEffect/LevelUpLogo/Grid")]
			LevelupLogoGrid,
			[StringValue("Container/UpEffect/PotentialUpLogo")]
			PotentialUpLogo,
			[StringValue("Container/UpEffect/PotentialUpLogo/Grid")]
			PotentialUpLogoGrid,
			[StringValue("Container/UpEffect/PotentialUp")]
			PotentialUp,
			[StringValue("Container/UpEffect/PotentialUp/Description")]
			PotentialUpDescriptionLabel,
			[StringValue("Container/BtnSkip")]
			BtnSkip,
			[StringValue("Container/BtnSkip/Label")]
			BtnSkipLabel,
		}

		/// <summary>
		/// Invoked from OnSKip only once isEndAnimate is true, so the same button acts as skip
		/// first and as OK at the end.
		/// </summary>
		Action OnClickBtnOk;
		UserCharacterInfo BaseUserCharacterInfo;
		SynthesisBaseCharacterView baseView;

		CombineResponse combineResponse;
		CharacterModelView model;
		UILabel btnLabel;
		UILabel potentialUpDescriptionLabel;
		TweenScale potentialTweenScale;
		GameObject btnSkip;
		GameObject levelupLogo;
		GameObject potentialUpLogo;
		GameObject resultTypeGreat;
		GameObject resultTypeUltra;
		GameObject resultTypeNormal;

		// スキップ処理時にレベル変化のときはOKボタンに切り替える
		bool isLevelUpAnimate;
		// スキップ処理時にポテンシャル変化のときはスキップボタンのまま。変化が終わったらOKボタンに切り替える
		bool isPotentialUpAnimate;
		// スキップ処理時にOKボタンに切り替える
		bool isEndAnimate;

		// レベルアップのアニメ用
		List<LevelUpStatusInfo> LevelUpStatusInfoList;

		// キャラクターがせり上がってくる
		static readonly Vector3 CharacterMoveDiff = new Vector3(-190.0f, 0);


		public override string HeaderTitle { get { return MonsumLocalization.Get(LocalizationKey.synthesis_title); } }
		public override bool FooterEnabled { get { return false; } }

		public Action OnEndPotentialAnimation { get; set; }

		/// <summary>
		/// True only when the response raises the potential level, e.g. start 2 and end 3; equal
		/// levels give false. Every level-up completion path checks it before setting isEndAnimate.
		/// </summary>
		bool needPlayPotentialAnimation
		{
			get { return (BaseUserCharacterInfo.potential_level < combineResponse.potential_level_end); }
		}

		public override void Init()
		{
			baseView = SynthesisBaseCharacterView.CreateInstance(this.FindChildGO(Controls.BaseCharacterContainer));
			btnSkip = this.FindChildGO(Controls.BtnSkip);
			levelupLogo = this.FindChildGO(Controls.LevelupLogo);
			potentialUpLogo = this.FindChildGO(Controls.PotentialUpLogo);
			btnLabel = this.GetChildComponent<UILabel>(Controls.BtnSkipLabel);
			potentialUpDescriptionLabel = this.GetChildComponent<UILabel>(Controls.PotentialUpDescriptionLabel);
			potentialTweenScale = this.GetChildComponent<TweenScale>(Controls.PotentialUp);
			resultTypeGreat = this.FindChildGO(Controls.ResultTypeGreat);
			resultTypeUltra = this.FindChildGO(Controls.ResultTypeUltra);
			resultTypeNormal = this.FindChildGO(Controls.ResultTypeNormal);
		}

		/// <summary>
		/// The skip button is subscribed again on each enable, and AddTo ties the subscription's
		/// lifetime to this view.
		/// </summary>
		public override void OnEnableChanged( bool enable )
		{
			if( enable == false ) {
				return;
			}

			UIButton btn = this.GetChildComponent<UIButton>(Controls.BtnSkip);
			btn.OnClickAsObservableWithRepeatCommonChain(this, 0.05, 1.0)
				.Subscribe(_ => OnSKip())
				.AddTo(this);
		}

		/// <summary>
		/// Depends on fields cached by Init. Hiding the logos, result images and button and
		/// clearing all three flags lets a reused view start from a blank state.
		/// </summary>
		public void SetInitData(CombineResponse response, UserCharacterInfo userCharacterInfo, Action onClickBtnOk)
		{
			BaseUserCharacterInfo = userCharacterInfo;
			OnClickBtnOk = onClickBtnOk;
			combineResponse = response;
			baseView.Init(userCharacterInfo);

			model = this.GetChildComponent<CharacterModelView>(Controls.CharacterModel);
			model.SetInit(userCharacterInfo.CharacterInfo, 150.0f);
			btnSkip.SetActive(false);

			this.GetChildComponent<UIGrid>(Controls.LevelupLogoGrid).Reposition();
			this.GetChildComponent<UIGrid>(Controls.PotentialUpLogoGrid).Reposition();

			levelupLogo.SetActive(false);
			potentialUpLogo.SetActive(false);
			resultTypeGreat.SetActive(false);
			resultTypeUltra.SetActive(false);
			resultTypeNormal.SetActive(false);

			potentialUpDescriptionLabel.text = string.Empty;
			potentialTweenScale.ResetToBeginning();

			isLevelUpAnimate = false;
			isPotentialUpAnimate = false;
			isEndAnimate = false;
		}

		/// <summary>
		/// Holds the per-frame wait for the model load. If an earlier wait exists it is disposed
		/// and the model's rotation is zeroed, so the 90 degree turn below does not build up across
		/// repeated calls.
		/// </summary>
		IDisposable loadWait;
		internal void StartAnimation()
		{
			if( loadWait != null ) {
				loadWait.Dispose();
				loadWait = null;
				model.transform.rotation = Quaternion.Euler( 0, 0, 0 );
			}

			// SkipWhile drops frames until the model reports loaded. The body then disposes
			// loadWait itself, so the entrance runs only once.
			loadWait = this.UpdateAsObservable()
				.SkipWhile(_ => !model.IsModelLoaded)
				.Subscribe(_ => {

					// 強制スキップ
					loadWait.Dispose();
					// The model is turned 90 degrees while it moves by CharacterMoveDiff over 1.0,
					// and turned back by -90 in the completion callback.
					model.transform.Rotate( new Vector3( 0, 90.0f ) );
					model.Running( CharacterMoveDiff, 1.0f, () => {

						model.transform.Rotate( new Vector3( 0, -90.0f ) );

						btnLabel.text = MonsumLocalization.Get(LocalizationKey.btn_skip);
						this.FindChildGO(Controls.BtnSkip).SetActive(true);
		
						// A max-level character gains no level, so it goes straight to the
						// potential step or finishes with the OK label. Any other character runs
						// the level-up step, and a pending potential step is started later by a
						// button press.
						if( BaseUserCharacterInfo.IsMaxLevel ) {
							if( needPlayPotentialAnimation ) {
								StartPotentialUpAnimation();
							} else {
								isEndAnimate = true;
								btnLabel.text = MonsumLocalization.Get(LocalizationKey.btn_ok);
							}
						} else {
							StartLevelUpAnimation();
						}

						SetCombineResultTypeImage();
					});
				})
				.AddTo(this);
		}

		/// <summary>
		/// Only great and ultra have their own images. Every other result type falls through to the
		/// normal image.
		/// </summary>
		void SetCombineResultTypeImage()
		{
			if (combineResponse.CombineResultType == CombineResultType.great) {
				resultTypeGreat.SetActive(true);
			} else if (combineResponse.CombineResultType == CombineResultType.ultra) {
				resultTypeUltra.SetActive(true);
			} else {
				resultTypeNormal.SetActive(true);
			}
		}

		/// <summary>
		/// Setting isLevelUpAnimate first lets OnSKip cut this step short at any time. The
		/// WithLevelUpAnimation hook plays the logo, the sound and the win motion when baseView
		/// reports a level gain.
		/// </summary>
		void StartLevelUpAnimation()
		{
			isLevelUpAnimate = true;

			baseView.WithLevelUpAnimation = () => {

				GameObject logoGo = this.FindChildGO(Controls.LevelupLogo);
               
                // The logo stays active after its first display, so the effect is created only on
                // the first call of this hook.
                if( logoGo.activeSelf == false ) {
					LevelupEffect.CreateInstance(logoGo, true);
					logoGo.SetActive(true);
                }
                    
				App.Common.Singleton<App.Manager.SoundManager>.Instance.PlaySe( Define.SEType.S4000Lvup, 1 );
				model.FixMotion(Define.Battle.MotionName.Wait, Define.Battle.MotionName.Default);
				model.FixMotion(Define.Battle.MotionName.Win, Define.Battle.MotionName.Default);
			};

			// There are three cases. With no level gains but more exp, a single exp-up entry is
			// built for ExpToLevel(exp_end). With no exp gain, the step finishes at once.
			// Otherwise the server's list is used.
			if( combineResponse.level_up_status_infos.IsEmpty() ) {
				if( combineResponse.exp_end > BaseUserCharacterInfo.exp ) {
					LevelUpStatusInfoList = new List<LevelUpStatusInfo>{
						LevelUpStatusInfo.CreateExpUpInstance(CharacterLevelInfo.ExpToLevel(combineResponse.exp_end))
					};
					baseView.RunLevelUpAnimation(LevelUpStatusInfoList.ToArray(), combineResponse.exp_end, () => {

						btnLabel.text = MonsumLocalization.Get(LocalizationKey.btn_ok);

						if( !needPlayPotentialAnimation ) {
							isEndAnimate = true;
						}
						isLevelUpAnimate = false;
					});
				} else {
					btnLabel.text = MonsumLocalization.Get(LocalizationKey.btn_ok);

					if( !needPlayPotentialAnimation ) {
						isEndAnimate = true;
					}
					isLevelUpAnimate = false;
				}
			} else {
				LevelUpStatusInfoList = combineResponse.level_up_status_infos.ToList();
				// An exp-up entry is appended only if the last listed level is below MaxLevel. For
				// example, levels 5 and 6 with a maximum of 50 get a trailing entry for the
				// partial exp toward the next level.
				if( LevelUpStatusInfoList.Last().level < BaseUserCharacterInfo.MaxLevel ) {
					LevelUpStatusInfoList.Add(LevelUpStatusInfo.CreateExpUpInstance(CharacterLevelInfo.ExpToLevel(combineResponse.exp_end)));
				}
				baseView.RunLevelUpAnimation(LevelUpStatusInfoList.ToArray(), combineResponse.exp_end, () => {

					// Clearing isLevelUpAnimate while potential is still pending sends the next
					// press to the last branch of OnSKip, which starts the potential step.
					btnLabel.text = MonsumLocalization.Get(LocalizationKey.btn_ok);

					if( !needPlayPotentialAnimation ) {
						isEndAnimate = true;
					}
					isLevelUpAnimate = false;
				});
			}
		}

		/// <summary>
		/// The first callback runs with a PotentialInfo and shows the potential logo and
		/// description and replays the scale tween. The second runs at the end, stores the new
		/// potential level on baseView, marks everything finished and notifies
		/// OnEndPotentialAnimation if it is set.
		/// </summary>
		void StartPotentialUpAnimation()
		{
			// スキップできるようにラベルをスキップに変更
			btnLabel.text = MonsumLocalization.Get(LocalizationKey.btn_skip);
			isPotentialUpAnimate = true;

			levelupLogo.SetActive(false);

			baseView.RunPotentialOpenAnimation(combineResponse.potential_level_end, (PotentialInfo potentialInfo) => {
				// ポテンシャルアップのメッセージと詳細表示
				potentialUpLogo.SetActive(true);
				potentialUpDescriptionLabel.text = potentialInfo.SynthesisResultStr;
				potentialTweenScale.ResetToBeginning();
				App.Common.iTweenWrapper.Play(potentialTweenScale, false);

				model.FixMotion(Define.Battle.MotionName.Wait, Define.Battle.MotionName.Default);
				model.FixMotion(Define.Battle.MotionName.Win, Define.Battle.MotionName.Default);
			},
			() => {
				// end callback
				baseView.PotentialLevel = combineResponse.potential_level_end;
				isPotentialUpAnimate = false;
				isEndAnimate = true;
				btnLabel.text = MonsumLocalization.Get(LocalizationKey.btn_ok);

				if (OnEndPotentialAnimation != null)
				{
					OnEndPotentialAnimation();
				}
			});
		}

		/// <summary>
		/// The checks run in a fixed order: finished, then level-up playing, then potential
		/// playing, then pending potential. After the level-up step ends with potential pending,
		/// the label already reads OK, yet a press starts the potential step and sets the label
		/// back to skip.
		/// </summary>
		void OnSKip()
		{
			// すべての演出が終わっているときはOKボタンの動きにする
			if( isEndAnimate ) {
				OnClickBtnOk();
				return;
			}

			// レベルが変わるときだけ動いていいる時はそのままOKボタンに切り替える
			if( isLevelUpAnimate ) {
				// LevelUpStatusInfoList is always assigned whenever isLevelUpAnimate can still be
				// true here, because the no-exp case clears the flag without building a list.
				baseView.SkipLevelUpAnimation(LevelUpStatusInfoList.ToArray(), combineResponse.exp_end);
				btnLabel.text = MonsumLocalization.Get(LocalizationKey.btn_ok);
				if( !needPlayPotentialAnimation ) {
					isEndAnimate = true;
				}
				isLevelUpAnimate = false;
				return;
			}

			// isPotentialUpAnimate stays true after this skip, but isEndAnimate is checked first,
			// so the next press goes to OnClickBtnOk.
			if( isPotentialUpAnimate ) {
				btnLabel.text = MonsumLocalization.Get(LocalizationKey.btn_ok);
				baseView.SkipPotentialUpAnimation(combineResponse.potential_level_end);
				isEndAnimate = true;
				return;
			}

			// 上記で該当しないときはポテンシャルの演出に切り替え。これは表示前に行われるので上では行われない
			if( !isLevelUpAnimate && !isPotentialUpAnimate ) {
				StartPotentialUpAnimation();
			}
        }
    }
}
