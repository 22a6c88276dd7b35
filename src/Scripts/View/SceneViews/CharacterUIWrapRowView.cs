/*
 * Fills one character row of a detail scroll with the character's role, job, 3D model, level
 * badge, stats and potential icons, all driven by two property setters. Assigning
 * UserCharacterInfo stores the unlocked potential level and writes the base stats and level.
 * Assigning CharacterInfo afterwards uses that stored level to tint boosted stats, add potential
 * bonuses in the job-change view, and mark icons as opened. IsPerfection and IsMaxLevel are read
 * when the level is written, so they must be set before UserCharacterInfo, and ViewType must be
 * set before CharacterInfo.
 */
using System.Linq;
using UnityEngine;
using App.Api.EnumModel;
using App.View.Character.Common;
using App.View.Common;

namespace App.View.Character.Detail
{
	internal sealed class CharacterUIWrapRowView : MonoBehaviour
	{
		/// <summary>
		/// Each member's string is the child path used by GetChildComponent and FindChildGO, so
		/// renaming a prefab child means updating the string here.
		/// </summary>
		private enum Controls
		{
			[StringValue( "Character/CharacterHeader/IconRoll" )] IconRoll,
			[StringValue( "Character/CharacterHeader/Job" )] SpriteJob,
			[StringValue( "Character/CharacterHeader/Job/Label" )] LabelJob,
			[StringValue( "Character/CharacterHeader/LevelMaxLabel" )] LevelMaxLabel,
			[StringValue( "Character/CharacterModel" )] CharacterModel,
			[StringValue( "Character/CharacterModel/LevelLavel" )] LevelLabel,
			[StringValue( "Character/CharacterModel/LevelSprite" )] LevelSprite,
			[StringValue( "Character/Status/HP" )] HP,
			[StringValue( "Character/Status/PhysicsAttack" )] PhysicsAttack,
			[StringValue( "Character/Status/MagicAttack" )] MagicAttack,
			[StringValue( "Character/Status/PhysicsDefense" )] PhysicsDefense,
			[StringValue( "Character/Status/MagicDefense" )] MagicDefense,
			[StringValue( "Character/Status/Locomotion" )] Locomotion,
			[StringValue( "Character/Status/Hate" )] Hate,
			[StringValue( "Character/AbilityOpen/GridUpper" )] GridUpper,
			[StringValue( "Character/AbilityOpen/GridDowner" )] GridDowner,
		}

		/// <summary>
		/// Number of potential icons placed in the upper grid; later potentials go to the lower
		/// grid, and SetPotentialIconsLevel repeats the same split with a literal 5.
		/// </summary>
		const int MaxPotentialIconsCount = 5;

		Api.DomainModel.UserCharacterInfo _userCharacterInfo;
		/// <summary>
		/// Read by the ModelLevel setter to choose the badge, with IsPerfection winning over
		/// IsMaxLevel; changing either has no visible effect until the level is assigned again.
		/// </summary>
		public bool IsPerfection = false;
		public bool IsMaxLevel = false;
		int _modelLevel;
		int _modelMaxLevel;
		int _potentialLevel;
		/// <summary>
		/// Set on the first SetCommonParams call so the character model is initialised only once
		/// per row instance.
		/// </summary>
		bool isModelLoad;

		internal CharacterDetailSceneViewType ViewType { get; set; }

		public Api.DomainModel.UserCharacterInfo UserCharacterInfo
		{
			private get
			{
				return this._userCharacterInfo;
			}
			set
			{
				// PotentialLevel is stored first because the CharacterInfo setter reads it, and
				// the labels get the base values that ChangePotencialValue may later overwrite.
				this._userCharacterInfo = value;
				this.PotentialLevel = value.potential_level;
				this.ModelLevel = value.level;
				this.GetChildComponent<UILabel>(Controls.HP).text = value.hit_point.ToString();
				this.GetChildComponent<UILabel>(Controls.PhysicsAttack).text = value.physical_attack.ToString();
				this.GetChildComponent<UILabel>(Controls.PhysicsDefense).text = value.physical_defense.ToString();
				this.GetChildComponent<UILabel>(Controls.MagicAttack).text = value.magic_attack.ToString();
				this.GetChildComponent<UILabel>(Controls.MagicDefense).text = value.magic_defense.ToString();
				this.GetChildComponent<UILabel>(Controls.Locomotion).text = value.locomotion.ToString();
			}
		}

		public Api.DomainModel.CharacterInfo CharacterInfo
		{
			set
			{
				// SetCommonParams runs first because it tints the stat labels; the job-change view
				// then rewrites their text, and icons are built before their opened state is set.
				this.SetCommonParams(value);
				this.GetChildComponent<UILabel>(Controls.Hate).text = value.hate_rise_rate.ToString();
				this.ModelMaxLevel = value.OfficialRarityInfo.level_max;
				if (ViewType == CharacterDetailSceneViewType.JobChange)
					ChangePotencialValue(value);
				SetPotentialIcons(value);
				SetPotentialIconsLevel();
			}
		}

		int ModelLevel
		{
			get
			{
				return this._modelLevel;
			}
			set
			{
				// A level of 0 is shown as 1, so 0 gives "Lv:1" while 12 gives "Lv:12".
				this._modelLevel = (value != 0) ? value : 1;
				var label = this.GetChildComponent<UILabel>(Controls.LevelLabel);
				var sprite = this.GetChildComponent<UISprite>(Controls.LevelSprite);
				// Both the text and the badge are hidden so that only the branch chosen below
				// becomes visible.
				label.gameObject.SetActive(false);
				sprite.gameObject.SetActive(false);

				// Searches all children, inactive ones included, for the first GameObject with a
				// TweenAlpha whose name equals the enum member name "LevelSprite", and destroys
				// it; Unity applies Destroy at the end of the frame.
				var oldLabel = this.GetComponentsInChildren<TweenAlpha>(true)
								   .Select(x => x.gameObject)
								   .Where(x => x.name == Controls.LevelSprite.ToString())
								   .FirstOrDefault();
				if (oldLabel != null)
					Destroy(oldLabel);
				// The badge animation is stopped on every assignment and restarted only when a max
				// badge is shown.
				var anim = sprite.GetComponent<App.View.Common.ScaleWithAlphaAnimation>();
				anim.Stop();
				if (IsPerfection)
				{
					sprite.spriteName = "lv_max_s";
					sprite.gameObject.SetActive(true);
					anim.Play();
				}
				else if (IsMaxLevel)
				{
					sprite.spriteName = "lv_max";
					sprite.gameObject.SetActive(true);
					anim.Play();
				}
				else
				{
					label.text = string.Format("Lv:{0}", this._modelLevel.ToString());
					label.gameObject.SetActive(true);
				}
			}
		}

		int ModelMaxLevel
		{
			get
			{
				return this._modelMaxLevel;
			}
			set
			{
				// A value of zero or below leaves the label hidden; a positive value such as 60 is
				// formatted inside NGUI colour markup, [ffea5c] … [-].
				this._modelMaxLevel = value;
				var label = this.GetChildComponent<UILabel>(Controls.LevelMaxLabel);
				label.gameObject.SetActive(false);
				if (0 < value)
				{
					label.text = string.Format("[ffea5c]最大Lv{0}[-]", value.ToString());
					label.gameObject.SetActive(true);
				}
			}
		}

		/// <summary>
		/// Count of unlocked potentials, used in three places to take the first entries of
		/// PotentialInfos, so it must be set through UserCharacterInfo before CharacterInfo.
		/// </summary>
		int PotentialLevel
		{
			get
			{
				return this._potentialLevel;
			}
			set
			{
				this._potentialLevel = value;
			}
		}


		internal void ShowJobChangeEffect()
		{
			// The effect is attached to the character model child.
			App.View.Effect.JobChangeEffect.CreateInstance(this.FindChildGO(Controls.CharacterModel), true);
		}

		void SetCommonParams( Api.DomainModel.CharacterInfo characterInfo )
		{
			// Role types without a case hide the role icon GameObject instead of setting a sprite.
			switch (characterInfo.JobInfo.RoleInfo.RoleType)
			{
			case RoleType.tank:
				this.GetChildComponent<UISprite>( Controls.IconRoll ).spriteName = "role_icon_tank";
				break;
			case RoleType.physical_attacker:
				this.GetChildComponent<UISprite>( Controls.IconRoll ).spriteName = "role_icon_physical_attacker";
				break;
			case RoleType.magical_attacker:
				this.GetChildComponent<UISprite>( Controls.IconRoll ).spriteName = "role_icon_magical_attacker";
				break;
			case RoleType.healer:
				this.GetChildComponent<UISprite>( Controls.IconRoll ).spriteName = "role_icon_healer";
				break;
			case RoleType.assist:
				this.GetChildComponent<UISprite>( Controls.IconRoll ).spriteName = "role_icon_assist";
				break;
			default:
				this.FindChildGO( Controls.IconRoll ).SetActive( false );
				break;
			}
			this.GetChildComponent<UISprite>( Controls.SpriteJob ).spriteName = characterInfo.OfficialRarityInfo.JobWinSpriteName;
			this.GetChildComponent<UILabel>( Controls.LabelJob ).text = characterInfo.JobInfo.short_name;

			// The model is set up only once; later calls only reset its position, so a different
			// character shown later in the same row keeps the first model.
			if( !this.isModelLoad ) {
				this.isModelLoad = true;
				this.GetChildComponent<CharacterModelView>( Controls.CharacterModel ).SetInit( characterInfo, 160f, true, Define.Battle.MotionName.Wait );
			}
			this.GetChildComponent<CharacterModelView>(Controls.CharacterModel).SetPosition = new Vector3(0f, -20f, 1f);
			// Tints the stat labels of boosted kinds and relies on PotentialLevel already being
			// set.
			PotentialInfos = characterInfo.PotentialInfos;
		}

		void SetPotentialIcons(Api.DomainModel.CharacterInfo characterInfo)
		{
			var gridUpper = this.GetChildComponent<UIGrid>(Controls.GridUpper);
			// The grid is cleared and hidden while icons are added, then repositioned and shown
			// again.
			NGUITools.DestroyChildren( gridUpper.transform );
			gridUpper.gameObject.SetActive( false );
			// With 7 potentials, the first 5 go to the upper grid and the other 2 to the lower
			// grid; with 5 or fewer, the lower grid is neither cleared nor changed.
			var upper = characterInfo.PotentialInfos.Take( MaxPotentialIconsCount ).ToArray();
			upper.ForEachWithIndex((x, i) =>
			{
				PotentialIconView.CreateInstance( gridUpper.gameObject, x, Define.Layers.UITop, false );
			});
			var cs = gridUpper.GetComponentsInChildren<PotentialIconView>();
			cs.ForEachWithIndex((x, i) =>
			{
				x.SetScale = 1.3f;
			});
			gridUpper.Reposition();
			gridUpper.gameObject.SetActive( true );

			if( MaxPotentialIconsCount < characterInfo.PotentialInfos.Count() ) {
				var gridDowner = this.GetChildComponent<UIGrid>(Controls.GridDowner);
				NGUITools.DestroyChildren( gridDowner.transform );
				gridDowner.gameObject.SetActive( false );
				var downer = characterInfo.PotentialInfos.Skip( MaxPotentialIconsCount ).ToArray();
				downer.ForEachWithIndex((x, i) =>
				{
					PotentialIconView.CreateInstance( gridDowner.gameObject, x, Define.Layers.UITop, false );
				});
				var ds = gridDowner.GetComponentsInChildren<PotentialIconView>();
				ds.ForEachWithIndex((x, i) =>
				{
					x.SetScale = 1.3f;
				});
				gridDowner.Reposition();
				gridDowner.gameObject.SetActive( true );
			}
		}

		void SetPotentialIconsLevel()
		{
			// Marks the first PotentialLevel upper icons as opened; Take stops at the icon count,
			// so any level above 5 opens all upper icons.
			var grid = this.FindChildGO(Controls.GridUpper).GetComponentsInChildren<PotentialIconView>();
			grid.Take(this.PotentialLevel).ForEach(x =>
			{
				x.IsOpened = true;
			});

			// For example, PotentialLevel 7 opens all 5 upper icons and 7 - 5 = 2 lower icons.
			if (MaxPotentialIconsCount < this.PotentialLevel)
			{
				var grid2 = this.FindChildGO(Controls.GridDowner).GetComponentsInChildren<PotentialIconView>();
				grid2.Take(this.PotentialLevel - 5).ForEach(x =>
				{
					x.IsOpened = true;
				});
			}
		}

		void ChangePotencialValue(Api.DomainModel.CharacterInfo characterInfo)
		{
			// Starts from the base stats of UserCharacterInfo, so that property must be assigned
			// first; if it is null, this line throws.
			int hit_point = UserCharacterInfo.hit_point;
			int physical_attack = UserCharacterInfo.physical_attack;
			int physical_defense = UserCharacterInfo.physical_defense;
			int magic_attack = UserCharacterInfo.magic_attack;
			int magic_defense = UserCharacterInfo.magic_defense;
			int locomotion = UserCharacterInfo.locomotion;
			// Each unlocked potential adds int.Parse of its value_str to the matching stat and
			// rewrites that label, so the label ends on the running total: base HP 1000 with "50"
			// and "30" shows 1080. A value_str that is not an integer makes int.Parse throw, and
			// Hate plus kinds without a case stay unchanged.
			characterInfo.PotentialInfos.Take (this.PotentialLevel).ForEach (x =>
			{
				switch (x.PotentialKindType) {
				case PotentialKindTypes.hit_point_up:
					hit_point += int.Parse(x.value_str);
					this.GetChildComponent<UILabel>(Controls.HP).text = hit_point.ToString();
					break;
				case PotentialKindTypes.physical_attack_up:
					physical_attack += int.Parse(x.value_str);
					this.GetChildComponent<UILabel>(Controls.PhysicsAttack).text = physical_attack.ToString();
					break;
				case PotentialKindTypes.physical_defense_up:
					physical_defense += int.Parse(x.value_str);
					this.GetChildComponent<UILabel>(Controls.PhysicsDefense).text = physical_defense.ToString();
					break;
				case PotentialKindTypes.magic_attack_up:
					magic_attack += int.Parse(x.value_str);
					this.GetChildComponent<UILabel>(Controls.MagicAttack).text = magic_attack.ToString();
					break;
				case PotentialKindTypes.magic_defense_up:
					magic_defense += int.Parse(x.value_str);
					this.GetChildComponent<UILabel>(Controls.MagicDefense).text = magic_defense.ToString();
					break;
				case PotentialKindTypes.locomotion_up:
					locomotion += int.Parse(x.value_str);
					this.GetChildComponent<UILabel>(Controls.Locomotion).text = locomotion.ToString();
					break;
				}
			});
		}

		/// <summary>
		/// Gives one colour to each stat label whose kind appears among the first PotentialLevel
		/// potentials; all other labels keep their current colour.
		/// </summary>
		Api.DomainModel.PotentialInfo[] PotentialInfos {
			set {
				value.Take( this.PotentialLevel ).ForEach( x => {
					switch( x.PotentialKindType ) {
					case PotentialKindTypes.hit_point_up:
						this.GetChildComponent<UILabel>( Controls.HP ).color = new Color( 0.20f, 1f, 0.5137255f );
						break;
					case PotentialKindTypes.physical_attack_up:
						this.GetChildComponent<UILabel>( Controls.PhysicsAttack ).color = new Color( 0.20f, 1f, 0.5137255f );
						break;
					case PotentialKindTypes.magic_attack_up:
						this.GetChildComponent<UILabel>( Controls.MagicAttack ).color = new Color( 0.20f, 1f, 0.5137255f );
						break;
					case PotentialKindTypes.physical_defense_up:
						this.GetChildComponent<UILabel>( Controls.PhysicsDefense ).color = new Color( 0.20f, 1f, 0.5137255f );
						break;
					case PotentialKindTypes.magic_defense_up:
						this.GetChildComponent<UILabel>( Controls.MagicDefense ).color = new Color( 0.20f, 1f, 0.5137255f );
						break;
					case PotentialKindTypes.locomotion_up:
						this.GetChildComponent<UILabel>( Controls.Locomotion ).color = new Color( 0.20f, 1f, 0.5137255f );
						break;
					}
				} );
			}
		}
	}
}
