/*
 * Runs one player's portrait frame in the battle HUD. It shows the hate percentage with an
 * animated count, a special-skill turn counter, battle-skill icons sorted into four groups, and an
 * active-player highlight. Pressing the frame opens the character status menu. InitData must run
 * before anything else, because IsThinking, SetHate and OnPress read the stored unit, and CountUp
 * restores the label scale captured there.
 */
using UnityEngine;
using System.Linq;
using System.Collections;
using App.Common;
using App.Scene.Battle.Unit;
using App.Api.DomainModel;
using App.Api.EnumModel;
using App.Manager;
using System;
using App.Define;
using App.Util;
using App.View.Common;

namespace App.Scene.Battle.UI
{
	public class PlayerFrameController : MonoBehaviour
	{
		#region consts
		const float HateLabelCountUpTime = 0.3f;
		#endregion

		[HeaderAttribute("Contents")]
		[SerializeField] GameObject main;
		[SerializeField] StampView stamp;

		#region references
		[HeaderAttribute("References")]
		[SerializeField] UITexture portrait;
		[SerializeField] UISprite hateBg;
		[SerializeField] UILabel hateLabel;
		[SerializeField] UILabel hateUnit;
		[SerializeField] MonsumGameFontLabel thinkingLabel;
		[SerializeField] GameObject specialSkillTurns;
		[SerializeField] MonsumGameFontLabel specialSkillTurnsLabel;
		[SerializeField] TweenScale sp_turns_tween_scale;
		[SerializeField] TweenPosition tweenPosition;
		[SerializeField] Transform buff_group;
		[SerializeField] GameObject buff_prefab;
		[SerializeField] UISprite portrait_border;
		[SerializeField] BattleSkillIcon bs_physical;
		[SerializeField] BattleSkillIcon bs_magical;
		[SerializeField] BattleSkillIcon bs_states;
		[SerializeField] AttributeBattleSkillIcon bs_attributes;

		#endregion

		#region variables
		UnitPlayer unitPlayer;
		Vector3 hateLabelScale;
		float hatePoint;
		#endregion


		#region properties
		public bool IsActivePlayer 
		{
			set
			{
				if (value)
				{
					// When a player becomes active, the frame tween plays. When inactive, the
					// tween stops and the frame snaps back to local y and z of 0. The children are
					// then brightened or dimmed through SetActiveAspect.
					tweenPosition.enabled = true;
					tweenPosition.Play(true);
				}
				else
				{
					tweenPosition.enabled = false;
					transform.localPosition = new Vector3(transform.localPosition.x, 0f, 0f);
				}

				IsThinking = value;
				SetActiveAspect(main.transform, value);
			}
		}

		public int SpecialTurns {
			set {
				// The value is clamped to 0–99. For example, 120 shows "99", while -3 is treated
				// as 0 and shows "OK" with the effect, the sound and the pulse.
				int specialTurns = Mathf.Clamp (value, 0, 99);

				if (specialTurns == 0)
				{
					specialSkillTurnsLabel.text = "OK";
					Singleton<EffectManager>.Instance.SpawnUI("sb_ico_effect_c", Vector3.zero, transform);
					Singleton<SoundManager>.Instance.PlayBattleSe(Define.SEType.S1017SbReady);
				}
				else
				{
					specialSkillTurnsLabel.text = specialTurns.ToString ();
				}

				sp_turns_tween_scale.enabled = specialTurns == 0;
				// The scale is reset before the pulse replays, so a tween stopped part-way does
				// not leave the counter enlarged.
				sp_turns_tween_scale.transform.localScale = Vector3.one;
				if (specialTurns == 0) sp_turns_tween_scale.Play (true);
			}
		}

		public bool IsThinking
		{
			set {
				// The thinking label is shown only for players that are not controlled locally.
				thinkingLabel.enabled = value && !unitPlayer.IsMine;
			}
		}
		#endregion

		public void InitData(UnitPlayer unitPlayer)
		{
			// The resting scale is recorded here so that CountUp can return the label to it after
			// enlarging it.
			hateLabelScale = hateLabel.transform.localScale;
			bs_physical.InitData ();
			bs_magical.InitData ();
			bs_states.InitData ();
			bs_attributes.InitData ();

			this.unitPlayer = unitPlayer;
			SetHate(unitPlayer.battleUnitInfo.hateChecker.HatePercentage, false);
			// Rarity is clamped to 2–6 to pick a frame sprite. For example, a star level of 7 uses
			// the r6 frame.
			var rarity = Mathf.Clamp (unitPlayer.userCharacterInfo.CharacterInfo.OfficialRarityInfo.star_level, 2, 6);
			portrait_border.spriteName = string.Format ("frame_{0}_r{1}", unitPlayer.userCharacterInfo.CharacterInfo.JobInfo.RoleInfo.key, rarity);
			portrait.mainTexture = Singleton<UnitReferencesManager>.Instance.GetUnit(unitPlayer.userCharacterInfo.character_key).cardTexture;

			if (unitPlayer.battleUnitInfo.HasSpecialSkill())
			{
				SpecialTurns = unitPlayer.battleUnitInfo.specialSkillChecker.WaitTurn;
			}
			else
			{
				specialSkillTurns.SetActive(false);
			}

			// Every buff slot starts blank and hidden.
			buff_group.GetChilds ().ForEach (x => {
				x.GetComponent<UISprite> ().spriteName = string.Empty;
				x.SetActive (false);
			});

		}

		void OnPress(bool isPressed)
		{
			// A press shows this unit's status menu, and release hides it by passing null.
			MasterController.Instance.battleUIController.battleUIMenusManager.ShowCharacterStatusMenu(isPressed, !isPressed ? null : unitPlayer);
		}

		public void SetPlayerHate(float value, bool showWarningHate, bool doNotModifyTargetMark = false, bool animation = true)
		{
			// Only the value and the animation flag are passed on to SetHate.
			SetHate(value, animation);
		}

		public void AddBattleSkillIcon (BattleSkillType battleSkillType)
		{
			// Routing is by first match: a name containing "_physical_", then "_magical_", then
			// state skills, then granted attributes. Types matching none of these are not shown.
			if (battleSkillType.ToString ().Contains ("_physical_")) {
				bs_physical.Add (battleSkillType);
			} else if (battleSkillType.ToString ().Contains ("_magical_")) {
				bs_magical.Add (battleSkillType);
			} else if (BattleSkillInfo.IsStateBattleSkilll (battleSkillType)) {
				bs_states.Add (battleSkillType);
			} else if (battleSkillType.IsGrant ()) {
				bs_attributes.Set (battleSkillType);
			}
		}

		public void RemoveBattleSkillIcon (BattleSkillType battleSkillType)
		{
			if (battleSkillType.ToString ().Contains ("_physical_")) {
				bs_physical.Remove (battleSkillType);
			} else if (battleSkillType.ToString ().Contains ("_magical_")) {
				bs_magical.Remove (battleSkillType);
			} else if (BattleSkillInfo.IsStateBattleSkilll (battleSkillType)) {
				bs_states.Remove (battleSkillType);
			} else if (battleSkillType.IsGrant ()) {
				// Removing a granted type deletes the single attribute icon, whichever type is
				// passed.
				bs_attributes.Delete ();
			}
		}

		public void RemoveAttributeBattleSkillIcon ()
		{
			bs_attributes.Delete ();
		}

		public void SetProvAttributeBattleSkillIcon (BattleSkillType battleSkillType)
		{
			bs_attributes.SetProv (battleSkillType);
		}

		public void DeleteProvAttributeBattleSkillIcon ()
		{
			bs_attributes.DeleteProv ();
		}

		void ShowCharacterStatusMenu()
		{
			MasterController.Instance.battleUIController.battleUIMenusManager.ShowCharacterStatusMenu(true, unitPlayer);
		}




		void SetHate(float value, bool animation = true)
		{
			// Animation runs only when the value changes, animation is requested and the object is
			// active, since a coroutine cannot start on an inactive object. Otherwise the text is
			// set directly: 45.27 shows "45.3", and 100 or more shows "100".
			if(!hatePoint.Equals (value) && animation != false && gameObject.activeSelf)
				StartCoroutine ("CountUp", value);
			else
				hateLabel.text = value < 100 ? string.Format ("{0:0.0}", value) : "100";

			// StartCoroutine runs CountUp up to its first yield before returning, so CountUp reads
			// the old hatePoint as its start before it is overwritten here.
			hatePoint = value;

			// The red, larger style applies only to the unit the units controller reports as the
			// highest-hate player, and only when its value is above 0.
			bool isHighest = unitPlayer == MasterController.Instance.unitsController.HighestHatePlayer && value > 0;
			hateBg.spriteName = isHighest ? "hate_bar" : "hate_bar2";
			hateUnit.color = isHighest ? Color.red : Color.white;
			hateLabel.color = isHighest ? Color.red : Color.white;
			hateLabel.fontSize = isHighest ? 28 : 24;
		}


		IEnumerator CountUp(float value)
		{
			float start = hatePoint;

			iTween.ScaleTo (hateLabel.gameObject, iTween.Hash ("x", hateLabelScale.x * 1.3f, "y", hateLabelScale.y * 1.5f, "time", HateLabelCountUpTime, "easeType", iTween.EaseType.easeOutCubic));

			if (start < value)
			{
				while (start < value)
				{
					yield return new WaitForSeconds (0.03f);
					// Every 0.03 s the count moves by a random step between 1 and half the
					// remaining gap. For example, going from 20 to 60, the first step is between 1
					// and 20. The count can overshoot, which the final assignment corrects.
					start += UnityEngine.Random.Range (1f, (value - start) / 2f);
					hateLabel.text = start < 100 ? string.Format ("{0:0.0}", start) : "100";
				}
			}
			else if (start > value)
			{
				while (start > value)
				{
					yield return new WaitForSeconds (0.03f);
					start -= UnityEngine.Random.Range (1f, (start - value) / 2f);
					hateLabel.text = string.Format ("{0:0.0}", start);
				}
			}

			// The exact target is always written last, whatever the random steps reached.
			hateLabel.text = value < 100 ? string.Format ("{0:0.0}", value) : "100";

			iTween.ScaleTo (hateLabel.gameObject, iTween.Hash ("x", hateLabelScale.x, "y", hateLabelScale.y, "time", HateLabelCountUpTime, "easeType", iTween.EaseType.easeInCubic));
		}

		void SetActiveAspect(Transform target, bool value)
		{
			for (int i = 0; i < target.childCount; i++)
			{
				// A node named Hate is not descended into. Its UIWidget alpha becomes 1 when
				// active and 0.5 when inactive.
				if (target.name == "Hate")
					target.GetComponent<UIWidget>().alpha = value ? 1f : 0.5f;
				else
					SetActiveAspect(target.GetChild(i), value);
			}
			
			// Hate and ThinkingLabel keep their own colors. Other nodes are tinted white or gray
			// on the first of sprite, label or texture found.
			if (target.name == "Hate" || target.name == "ThinkingLabel") return;

			if (target.GetComponent<UISprite>() != null)
				target.GetComponent<UISprite>().color = value ? Color.white : Color.gray;
			else if (target.GetComponent<UILabel>() != null)
				target.GetComponent<UILabel>().color = value ? Color.white : Color.gray;
			else if (target.GetComponent<UITexture>() != null)
				target.GetComponent<UITexture>().color = value ? Color.white : Color.gray;
		}


		public void ShowStamp(string stampName)
		{
			// The stamp coroutine runs on this component, so it stops if this frame's object is
			// deactivated.
			StartCoroutine(stamp.Show(stampName));
		}
	}
}
