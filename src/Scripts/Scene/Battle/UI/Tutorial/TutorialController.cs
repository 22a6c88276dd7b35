/*
 * Runs the battle tutorial as a coroutine over the configured steps and each step's action
 * messages. For each message it shows text, an optional image and a highlight effect, and enables
 * the matching input collider. It then waits until the flag for that message's required action is
 * set; other components, such as the touch controller, set these public booleans. Flags and
 * effects are reset before every message. Step progress is drawn on numbered sprites, and after
 * the last step the tutorial tears down, ends tutorial mode and destroys its parent object.
 */
using System.Collections;
using System.Reflection;
using UnityEngine;
using App.Common;
using App.Manager;
using App.View.Common;
using App.Localize;

namespace App.Scene.Battle.UI.Tutorial
{
	public class TutorialController : Singleton<TutorialController>
	{
		#region REFERENCES
		[Header("References")]

		[SerializeField]
		private MonsumGameFontLabel title;
		[SerializeField]
		private MonsumGameFontLabel message;
		[SerializeField]
		private UISprite image;
		[SerializeField]
		private GameObject stepGuide;
		[SerializeField]
		private TutorialColliderController tutorialColliderController;
		[SerializeField]
		private TutorialView tutorialView;
		#endregion

		#region PREFABS
		[Header("Prefabs")]

		[SerializeField]
		private GameObject focusPrefab;
		[SerializeField]
		private GameObject pullPrefab;
		[SerializeField]
		private GameObject fingerPrefab;
		[SerializeField]
		private GameObject enemyHatePrefab;
		[SerializeField]
		private GameObject playerHate;
		[SerializeField]
		private GameObject battleSkill;
		[SerializeField]
		private GameObject specialSkill;
		#endregion

		#region POPUPS
		[Header("PopUps")]
		[SerializeField]
		private GameObject finishPopUp;
		#endregion

		#region CONFIG
		[Header("Config")]

		[SerializeField]
		private TutorialConfig tutorialConfig;
		#endregion

		private GameObject currentEffect;
		private GameObject fingerEffect;
		private GameObject currentEffectToDisable;
		private int currentStep;
		private int currentMessage;

		/// <summary>
		/// These action flags are set from outside and read by CheckAction. ClearBooleans resets
		/// them before each message, so an action taken earlier cannot complete a later message.
		/// </summary>
		public bool battleSkillTouched { get; set; }
		public bool specialSkillTouched { get; set; }
		public bool playerPulled { get; set; }
		public bool screenTouched { get; set; }
		public bool turnPassed { get; set; }
		public bool enemyCollided { get; set; }

		private bool playerPullStarted;
		/// <summary>
		/// The setter toggles currentEffect and fingerEffect directly, so it relies on both having
		/// been created, as PlayerPullFocus does. ClearBooleans writes the backing field instead,
		/// which leaves the effects untouched.
		/// </summary>
		public bool PlayerPullStarted
		{
			get { return playerPullStarted; }
			set
			{
				playerPullStarted = value;
				currentEffect.SetActive(!playerPullStarted);
				fingerEffect.SetActive(!playerPullStarted);
			}
		}

		private void Start()
		{
			ClearBooleans();
			currentStep = 0;
			currentMessage = 0;
			InitStepsUI();

			// Fixes the first player's special skill wait at 4 turns for the tutorial.
			MasterController.Instance.unitsController.players[0].battleUnitInfo.specialSkillChecker.WaitTurn = 4;

			StartCoroutine(StartTutorial());
		}

		private IEnumerator StartTutorial()
		{
			currentStep = 0;
			ActionSkip actionSkip;

			while (currentStep < tutorialConfig.steps.Length)
			{
				// The first and last steps show the title, and step 1 switches to the step table.
				// Other steps keep whichever view was already showing.
				if(currentStep == 0 || currentStep == (tutorialConfig.steps.Length - 1))
				{
					tutorialView.ShowTitle();
				}
				else if(currentStep == 1)
				{
					tutorialView.ShowTable();
				}

				title.text = GetCurrentTitle();

				SelectCamera();

				currentMessage = 0;

				while (currentMessage < tutorialConfig.steps[currentStep].actionMessages.Length)
				{
					// Next message
					NextMessage();

					actionSkip = GetCurrentActionSkip();

					// The predicate is polled every frame until this message's action is done.
					// Action types without a flag pass on the first poll.
					yield return new WaitUntil(() =>
					{
						bool value = true;
						bool action = CheckAction(actionSkip);

						return action == value;
					});

					currentMessage++;
				}

				currentStep++;
			}

			FinishTutorial();
		}

		private void NextMessage()
		{
			string message = GetCurrentMessage();
			// An empty message hides the dialog but still resets the flags, swaps the effects and
			// sets the collider. This lets an entry exist only to show an effect or to wait for an
			// action.
			if (!string.IsNullOrEmpty(message))
			{
				UpdateStepGuide();

				this.message.text = MonsumLocalization.Get(GetCurrentMessage());

				// The message key is also looked up as a sprite name in the atlas. When no sprite
				// matches, the image is disabled and collapses to zero height.
				UISpriteData sprite = image.atlas.GetSprite(GetCurrentMessage());
				if (sprite == null)
				{
					image.enabled = false;
					image.height = 0;
				}
				else
				{
					image.enabled = true;
					image.spriteName = GetCurrentMessage();
					image.height = sprite.height;
					image.topAnchor.absolute = -78;
				}

				tutorialView.Show(true);
			}
			else tutorialView.Show(false);

			// Flags are cleared before the new effect and collider appear, so input from the
			// previous message cannot count toward this one.
			ClearBooleans();
			CleanEffects();
			ShowEffect();
			tutorialColliderController.ActiveCollider(GetCurrentActionSkip());
		}

		private string GetCurrentTitle() { return MonsumLocalization.Get(tutorialConfig.steps[currentStep].title); }

		private string GetCurrentMessage() { return tutorialConfig.steps[currentStep].actionMessages[currentMessage].message; }

		private EffectType GetCurrentEffect() { return tutorialConfig.steps[currentStep].actionMessages[currentMessage].effectType; }

		private ActionSkip GetCurrentActionSkip() { return tutorialConfig.steps[currentStep].actionMessages[currentMessage].actionSkip; }

		private void CleanEffects()
		{
			if (currentEffect != null)
				Destroy(currentEffect);

			if (fingerEffect != null)
				Destroy(fingerEffect);

			if (currentEffectToDisable != null)
			{
				currentEffectToDisable.SetActive(false);
				currentEffectToDisable = null;
			}
		}

		private void ClearBooleans()
		{
			battleSkillTouched = false;
			specialSkillTouched = false;
			playerPulled = false;
			screenTouched = false;
			turnPassed = false;
			enemyCollided = false;
			playerPullStarted = false;
		}

		private void InitStepsUI()
		{
			// Only the middle steps have guide sprites. With 6 steps, indices 1 to 4 start
			// pending, and the first and last steps are never coloured.
			for (int i = 1; i < tutorialConfig.steps.Length - 1; i++)
			{
				UpdateStepStatus(i, StepStatus.pending);
			}
		}

		private void UpdateStepGuide()
		{
			// Entering step 1 marks it current. A later middle step also marks the step before it
			// complete. This runs for every non-empty message, so repeated calls within one step
			// just reapply the same colours.
			if(currentStep == 1) UpdateStepStatus(currentStep, StepStatus.current);
			else if(currentStep > 1 && currentStep < (tutorialConfig.steps.Length -1))
			{
				UpdateStepStatus(currentStep - 1, StepStatus.complete);
				UpdateStepStatus(currentStep, StepStatus.current);
			}
		}

		private void UpdateStepStatus(int index, StepStatus status)
		{
			var step = tutorialConfig.steps[index];
			step.status = status;

			// Each status is drawn on a child sprite named step_ plus the index; for example,
			// index 2 uses step_2.
			string stepName = string.Format("step_{0}",index);
			var stepSprite = stepGuide.GetChildTransformRecursive(stepName).GetComponent<UISprite>();
			stepSprite.color = tutorialConfig.GetStatusColor(step.status);
		}

		private bool CheckAction(ActionSkip actionSkip)
		{
			if (actionSkip == ActionSkip.PassTurn) return turnPassed;
			else if (actionSkip == ActionSkip.PullPlayer) return playerPulled;
			else if (actionSkip == ActionSkip.TouchBattleSkill) return battleSkillTouched;
			else if (actionSkip == ActionSkip.TouchSpecialSkill) return specialSkillTouched;
			else if (actionSkip == ActionSkip.TouchScreen) return screenTouched;
			else if (actionSkip == ActionSkip.EnemyCollided) return enemyCollided;

			// Any other action type counts as done on the first check.
			return true;
		}

		private void ShowEffect()
		{
			// Show current effect
			EffectType effectType = GetCurrentEffect();
			if (effectType != EffectType.None)
			{
				// The effect enum's name must match a private instance method of this class, such
				// as EnemyFocus or PlayerHateFocus. That method is invoked with no arguments.
				MethodInfo method = GetType().GetMethod(
				  effectType.ToString(),
				  BindingFlags.NonPublic | BindingFlags.Instance
				);

				method.Invoke(this, null);
			}
		}

		private void SelectCamera()
		{
			// Only steps 3 and 4 change the camera, and the chosen camera stays in place for the
			// steps that follow.
			if (currentStep == 3)
			{
				// Bottom camera
				MasterController.Instance.cameraController.ChangeToBottomCamera(false);
			}
			else if(currentStep == 4)
			{
				// Top camera
				MasterController.Instance.cameraController.ChangeToBottomCamera(true);
			}
		}

		private void EnemyFocus()
		{
			var enemy = MasterController.Instance.unitsController.GetBattleEnemy(1000);

			// Places the focus ring at the enemy's centre, scaled to the enemy's body size.
			currentEffect = Instantiate(focusPrefab, enemy.graphicController.unitEffects.center.position, Quaternion.identity) as GameObject;
			EffectManager.Instance.SetSizeEffect(currentEffect.transform, enemy.enemyDynamicInfo.body_size);
		}

		private void PlayerPullFocus()
		{
			var playerUnit = MasterController.Instance.unitsController.GetActivePlayer();

			GameObject footer = playerUnit.graphicController.uiController.GetFooter();
			// The pull ring sits on the active player's footer. The finger starts 50 units above
			// the ring and tweens 250 units down, ending at y = -200.
			currentEffect = NGUITools.AddChild(footer, pullPrefab);
			currentEffect.transform.localPosition = Vector3.zero;

			fingerEffect = NGUITools.AddChild(footer, fingerPrefab);
			fingerEffect.transform.localPosition = new Vector3(0, 50, 0);

			TweenPosition fingerTween = fingerEffect.GetComponent<TweenPosition>();
			fingerTween.from = fingerEffect.transform.localPosition;
			fingerTween.to = new Vector3(fingerEffect.transform.localPosition.x, fingerEffect.transform.localPosition.y - 250, fingerEffect.transform.localPosition.z);

			TweenAlpha fingerAlphaTween = fingerEffect.GetComponent<TweenAlpha>();

			fingerTween.PlayForward();
			fingerAlphaTween.PlayForward();
		}

		private void BattleSkillFocus()
		{
			// Panel effects are existing scene objects, so they are only enabled here and
			// recorded, and CleanEffects later disables them instead of destroying them.
			battleSkill.SetActive(true);
			currentEffectToDisable = battleSkill;
		}

		private void SpecialSkillFocus()
		{
			specialSkill.SetActive(true);
			currentEffectToDisable = specialSkill;
		}

		private void EnemyAttackFocus()
		{
			var enemy = MasterController.Instance.unitsController.GetBattleEnemy(1000);

			GameObject turnGroup = enemy.graphicController.uiController.GetTurnsGroup();
			// The focus ring is parented to the enemy's turns group and shrunk to a fixed size.
			currentEffect = NGUITools.AddChild(turnGroup, focusPrefab);
			EffectManager.Instance.SetSizeEffect(currentEffect.transform, 0.15f);
		}

		private void EnemyHateFocus()
		{
			var enemy = MasterController.Instance.unitsController.GetBattleEnemy(1000);
			var player = MasterController.Instance.unitsController.GetPlayerHighestHate(null);

			currentEffect = Instantiate(enemyHatePrefab, enemy.graphicController.unitEffects.center.position, Quaternion.identity) as GameObject;
			// The hate effect starts at the enemy and repeatedly travels toward the player with
			// the highest hate.
			currentEffect.GetComponent<TutorialHate>().InitData(currentEffect.transform.position, player.transform.position);
		}

		private void PlayerHateFocus()
		{
			playerHate.SetActive(true);
			currentEffectToDisable = playerHate;
		}

		private void FinishTutorial()
		{
			// Resets the flags and effects, leaves tutorial mode and shows the active player's UI,
			// then destroys the parent object, which removes this controller as well.
			ClearBooleans();
			CleanEffects();

			MasterController.Instance.IsTutorialStage = false;
			MasterController.Instance.unitsController.GetActivePlayer().graphicController.ShowActivePlayerUI(true);
			Destroy(gameObject.transform.parent.gameObject);
		}
	}
}
