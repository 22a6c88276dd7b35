/*
 * Spawns the glow particle prefab under a parent and tints it by character role. CreateInstance
 * loads the prefab from the EffectUI directory, attaches it with NGUITools.AddChild and caches two
 * particle systems: the one on the root and the child found through Controls.LGlow.
 * SetColors(roleType) stores the role, then gives the root the role's sub color and the child its
 * main color. SetAlphaStatus keeps those colors and only changes alpha. CreateInstance must come
 * first, because both particle properties are set only there.
 */
using System;
using App.Common;
using App.Data.Cache;
using App.Define;
using RoleColorDefine = App.Define.RoleColorDefine;
using App.Util;
using App.View.Common;
using UniRx;
using UnityEngine;

namespace App.View.Effect
{
	using Path = App.Define.Resource.PrefabDirectoryPath;

	/// <summary>
	/// キャラインフォ画面のスクロールの中央にグローエフェクト.
	/// </summary>
	internal sealed class CharacterGlowEffect : MonoBehaviour
	{
		#region resources

		private static readonly string PrefabPath = Path.EffectUI.StringValue() + typeof (CharacterGlowEffect).Name;

		private enum Controls
		{
			[StringValue("eff_l_glow")]
			LGlow
		}

		#endregion
		
		#region public 

		public static CharacterGlowEffect CreateInstance(GameObject parent)
		{
			var prefab = Resources.Load<GameObject>(PrefabPath);
			var view = NGUITools.AddChild(parent, prefab);
			view.name = typeof (CharacterGlowEffect).Name;

			var result = view.GetComponent<CharacterGlowEffect>();
			result.glowParticle = view.GetComponent<ParticleSystem>();
			result.lGlowParticle = view.GetChildComponent<ParticleSystem>(Controls.LGlow);

			return result;
		}
		
		public void SetColors(Api.EnumModel.RoleType roleType)
		{
			// RoleType is stored before the colors are looked up, so a role outside the five cases
			// stays stored even though the lookup throws ArgumentOutOfRangeException.
			RoleType = roleType;
			SetColors(GlowRoleColor, LGlowRoleColor);
		}

		public void SetColors(Color glowColor, Color lGlowColor)
		{
			glowParticle.startColor = glowColor;
			lGlowParticle.startColor = lGlowColor;
		}

		public void SetAlphaStatus(bool enable)
		{
			// Alpha is 1 when enabled and 0 otherwise, and RGB is kept. GetComponentsInChildren
			// also returns the root's own ParticleSystem, so the loop sets the root a second time.
			// With the default flag it skips particle systems on inactive children.
			var alpha = enable ? 1f : 0f;
			var glowC = glowParticle.startColor;
			glowParticle.startColor = new Color(glowC.r, glowC.g, glowC.b, alpha);
			GetComponentsInChildren<ParticleSystem>()
				.ForEach(x =>
				{
					var lglowC = x.startColor;
					x.startColor = new Color(lglowC.r, lglowC.g, lglowC.b, alpha);
				});
		}

		#endregion

		#region private

		private Api.EnumModel.RoleType RoleType { get; set; }
		private ParticleSystem glowParticle { get; set; }
		private ParticleSystem lGlowParticle { get; set; }

		/// <summary>
		/// The root color is the RoleSubColor entry for the current role, while LGlowRoleColor
		/// below uses the RoleColor entry. Both throw for any role other than the five listed.
		/// </summary>
		private Color GlowRoleColor
		{
			get
			{
				switch (RoleType)
				{
					case Api.EnumModel.RoleType.tank:
						return RoleColorDefine.RoleSubColor.tank;
					case Api.EnumModel.RoleType.physical_attacker:
						return RoleColorDefine.RoleSubColor.physical_attacker;
					case Api.EnumModel.RoleType.magical_attacker:
						return RoleColorDefine.RoleSubColor.magical_attacker;
					case Api.EnumModel.RoleType.assist:
						return RoleColorDefine.RoleSubColor.assist;
					case Api.EnumModel.RoleType.healer:
						return RoleColorDefine.RoleSubColor.healer;
					default:
						throw new ArgumentOutOfRangeException();
				}
			}
		}

		private Color LGlowRoleColor
		{
			get
			{
				switch (RoleType)
				{
					case Api.EnumModel.RoleType.tank:
						return RoleColorDefine.RoleColor.tank;
					case Api.EnumModel.RoleType.physical_attacker:
						return RoleColorDefine.RoleColor.physical_attacker;
					case Api.EnumModel.RoleType.magical_attacker:
						return RoleColorDefine.RoleColor.magical_attacker;
					case Api.EnumModel.RoleType.assist:
						return RoleColorDefine.RoleColor.assist;
					case Api.EnumModel.RoleType.healer:
						return RoleColorDefine.RoleColor.healer;
					default:
						throw new ArgumentOutOfRangeException();
				}
			}
		}
		#endregion
	}
}
