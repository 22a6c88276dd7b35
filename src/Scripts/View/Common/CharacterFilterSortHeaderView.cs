/*
 * Holds the filter and sort state for a character list header and applies it to lists of row or
 * icon views. A static factory loads the prefab, adds it under a parent and runs Init. Init fills
 * the attack, role and rarity selections with every enum value, wires the attack-type toggle and
 * the role buttons, and sets the initial sort to Role. OnEnable subscribes the sort button, whose
 * popup callback replaces the rarity and other selections and the sort type, and the "all roles"
 * button. Each state change calls OnStatusChanged, after which a caller can run either
 * FilterAndSort overload to get a new filtered and ordered list.
 */
namespace App.View.Common
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Api.DomainModel;
	using App.Define.Character;
	using App.Define.Resource;
	using App.Localize;
	using App.View.Character.Common;
	using App.View.StagePreparation;
	using UniRx;
	using UnityEngine;

	/// <summary>
	/// キャラクター絞り込み・並び替えヘッダーView
	/// </summary>
	public sealed class CharacterFilterSortHeaderView : MonoBehaviour
	{
		/// <summary>
		/// Resource path is the common view prefab directory plus the class name. CreateInstance
		/// loads the prefab from this path with Resources.Load.
		/// </summary>
		private static readonly string PrefabPath = PrefabDirectoryPath.ViewCommon.StringValue() + typeof(CharacterFilterSortHeaderView).Name;

		/// <summary>
		/// Backing field for SelectedSortType. The setter compares against it, so assigning the
		/// current value does nothing.
		/// </summary>
		private SortType _selectedSortType;
		private bool _isAllRoleSelected; // 全ての役割を選択しているか？

		/// <summary>
		/// A row passes the attack, role or rarity filter only if its converted value is in the
		/// matching list, so an empty list hides every row. The "other" list starts empty, and each
		/// entry in it adds one more requirement, applied only in the character icon overload.
		/// </summary>
		private List<FilterAttackType> selectedFilterAttackTypes = new List<FilterAttackType>();
		private List<FilterRoleType> selectedFilterRoleTypes = new List<FilterRoleType>();
		private List<FilterRarityType> selectedFilterRarityTypes = new List<FilterRarityType>();
		private List<FilterOtherType> selectedFilterOtherTypes = new List<FilterOtherType>();

		/// <summary>
		/// Child object paths, read through StringValue by GetChildComponent and FindChildGO.
		/// </summary>
		enum Controls
		{
			[StringValue("Sort/Label")]
			LabelSort,
			[StringValue("Sort/Btn")]
			BtnSort,

			[StringValue("Filter/AttackType/BtnToggle")]
			BtnToggle,
			[StringValue("Filter/AttackType/BtnToggle/Background")]
			BtnToggleBack,

			[StringValue("Filter/RollType/All")]
			BtnRoleAll,
			[StringValue("Filter/RollType/Tank")]
			BtnRoleTank,
			[StringValue("Filter/RollType/Attacker")]
			BtnRoleAttacker,
			[StringValue("Filter/RollType/AttackerM")]
			BtnRoleAttackerM,
			[StringValue("Filter/RollType/Healer")]
			BtnRoleHealer,
			[StringValue("Filter/RollType/Assist")]
			BtnRoleAssist,
		}

		/// <summary>
		/// ステータス変更Action
		/// </summary>
		public Action OnStatusChanged { get; set; }

		/// <summary>
		/// 現在選択中のソート順
		/// </summary>
		public SortType SelectedSortType
		{
			get
			{
				return _selectedSortType;
			}
			private set
			{
				// Returning early skips relocalizing the label and notifying listeners when the
				// sort type has not changed.
				if (_selectedSortType == value)
				{
					return;
				}

				_selectedSortType = value;

				// A sort type with no case below leaves the key as none, and that name is still
				// written to the label.
				LocalizationKey key = LocalizationKey.none;
				switch (value)
				{
					case SortType.Role:
						key = LocalizationKey.character_sort_type_role_label;
						break;
					case SortType.Level:
						key = LocalizationKey.character_sort_type_level_label;
						break;
					case SortType.HitPoint:
						key = LocalizationKey.character_sort_type_hp_label;
						break;
					case SortType.PhysicAttack:
						key = LocalizationKey.character_sort_type_physics_attack_label;
						break;
					case SortType.PhysicDefense:
						key = LocalizationKey.character_sort_type_physics_defense_label;
						break;
					case SortType.MagicAttack:
						key = LocalizationKey.character_sort_type_magick_attack_label;
						break;
					case SortType.MagicDefense:
						key = LocalizationKey.character_sort_type_magick_defense_label;
						break;
					case SortType.Locomotion:
						key = LocalizationKey.character_sort_type_locomotion_label;
						break;
					case SortType.Rarity:
						key = LocalizationKey.character_sort_type_rarity_label;
						break;
					case SortType.Job:
						key = LocalizationKey.character_sort_type_job_label;
						break;
					case SortType.Created:
						key = LocalizationKey.character_sort_type_created_label;
						break;
				}
				// UILocalize takes the key as the enum member's name string.
				this.GetChildComponent<UILocalize>(Controls.LabelSort).key = key.ToString();
				// ラベルの単語によって大きさが変わるので、隠して表示して大きさを再計算してもらう
				this.FindChildGO(Controls.LabelSort).SetActive(false);
				this.FindChildGO(Controls.LabelSort).SetActive(true);

				// ステータス変更通知
				OnStatusChanged();
			}
		}

		/// <summary>
		/// 支援受諾の絞り込みで使っているタグ
		/// </summary>
		private bool isSupport = false;

		/// <summary>
		/// インスタンスの作成
		/// </summary>
		public static CharacterFilterSortHeaderView CreateInstance(GameObject parent, bool isSupport)
		{
			GameObject prefab = Resources.Load<GameObject>(CharacterFilterSortHeaderView.PrefabPath);
			GameObject go = NGUITools.AddChild(parent, prefab);
			go.name = typeof(CharacterFilterSortHeaderView).Name;

			CharacterFilterSortHeaderView view = go.GetComponent<CharacterFilterSortHeaderView>();
			// isSupport is read only when the sort popup opens, so setting it after AddChild still
			// takes effect even though the object is already active.
			view.isSupport = isSupport;
			view.Init();

			return view;
		}

		/// <summary>
		/// 初期化
		/// </summary>
		private void Init()
		{
			// 属性アイコン絞り込みボタン初期化
			Enum.GetValues(typeof(FilterAttackType)).Cast<FilterAttackType>().ForEach(x => this.selectedFilterAttackTypes.Add(x));
			// Each click cycles the attack filter from both, to physical only, to magical only,
			// and back to both. If neither value is in the list, no branch matches and the list
			// stays as it is, but listeners are still notified.
			var attackToggleButton = this.GetChildComponent<CharacterFilterAttackButton>(Controls.BtnToggle);
			attackToggleButton.OnClick = () =>
			{
				if (this.selectedFilterAttackTypes.Contains(FilterAttackType.Physical)
					&& this.selectedFilterAttackTypes.Contains(FilterAttackType.Magical))
				{   // 両方選択中 → 物理のみ選択へ
					selectedFilterAttackTypes.Clear();
					selectedFilterAttackTypes.Add(FilterAttackType.Physical);
				}
				else if (this.selectedFilterAttackTypes.Contains(FilterAttackType.Physical))
				{   // 物理のみ選択 → 魔法のみ選択へ
					selectedFilterAttackTypes.Clear();
					selectedFilterAttackTypes.Add(FilterAttackType.Magical);
				}
				else if (this.selectedFilterAttackTypes.Contains(FilterAttackType.Magical))
				{   // 魔法のみ選択 → 両方選択へ
					selectedFilterAttackTypes.Clear();
					selectedFilterAttackTypes.Add(FilterAttackType.Physical);
					selectedFilterAttackTypes.Add(FilterAttackType.Magical);
				}

				// ステータス変更通知
				OnStatusChanged();
			};

			// 役職絞り込みボタン初期化
			roleFilterButtons = new CharacterFilterRoleButton[] {
				this.GetChildComponent<CharacterFilterRoleButton>(Controls.BtnRoleTank),
				this.GetChildComponent<CharacterFilterRoleButton>(Controls.BtnRoleAttacker),
				this.GetChildComponent<CharacterFilterRoleButton>(Controls.BtnRoleAttackerM),
				this.GetChildComponent<CharacterFilterRoleButton>(Controls.BtnRoleHealer),
				this.GetChildComponent<CharacterFilterRoleButton>(Controls.BtnRoleAssist),
			};
			// ポジションごとボタン初期化
			roleFilterButtons.ForEach(x =>
			{
				// When all roles are selected, the first click clears the list so that only the
				// clicked role stays. For example, clicking Tank gives [Tank], a count of 1
				// against 5 buttons, so the all flag goes false. Clicking Tank again leaves the
				// list empty and hides every row. Selecting all five roles one by one makes the
				// count equal 5, which sets the all flag and refills the list through its setter.
				x.OnClick = () =>
				{
					if (this.IsAllRoleSelected)
					{
						selectedFilterRoleTypes.Clear();
					}

					if (selectedFilterRoleTypes.Contains(x.FilterRoleType))
					{   // リストにあれば取り除く
						selectedFilterRoleTypes.Remove(x.FilterRoleType);
					}
					else
					{   // リストになければ加える
						selectedFilterRoleTypes.Add(x.FilterRoleType);
					}

					// 全部押したかどうか
					IsAllRoleSelected = selectedFilterRoleTypes.Count == roleFilterButtons.Count();

					// ステータス変更通知
					OnStatusChanged();
				};
			});
			// 全ロール選択済み
			IsAllRoleSelected = true;

			// 希少度絞込み初期化 
			Enum.GetValues(typeof(FilterRarityType)).Cast<FilterRarityType>().ForEach(x => this.selectedFilterRarityTypes.Add(x));

			//ソートの初期化
			SelectedSortType = SortType.Role;
		}

		/// <summary>
		/// Both subscriptions are tied to this component through AddTo(this).
		/// </summary>
		private void OnEnable()
		{
			// 絞ったり、並び替えたりのポップアップを表示するボタンのイベント
			this.GetChildComponent<UIButton>(Controls.BtnSort)
				.OnClickAsObservableWithRepeatCommonChain(this, 0.05)
				.Subscribe(_ =>
				{
					// The popup receives array copies of the current rarity and other selections,
					// so edits made in the popup reach this view only through the callback.
					CharacterFilterSortPopupView.ShowPopup(selectedFilterRarityTypes.ToArray(), selectedFilterOtherTypes.ToArray(), SelectedSortType, isSupport, (rarities, others, sortType) =>
						{
							// The callback replaces the lists outright rather than merging with
							// the old selections.
							selectedFilterRarityTypes = rarities.ToList();
							selectedFilterOtherTypes = others.ToList();
							SelectedSortType = sortType;

							//ステータス変更通知
							OnStatusChanged();
						});
				})
				.AddTo(this);

			// 役職フィルタ：全部のボタン
			this.GetChildComponent<UIButton>(Controls.BtnRoleAll)
				.OnClickAsObservableWithRepeatCommonChain(this, 0.05)
				.Subscribe(_ =>
				{
					// The setter resets the individual role buttons and refills the role list with
					// every role.
					IsAllRoleSelected = true;

					//ステータス変更通知
					OnStatusChanged();
				})
				.AddTo(this);
		}

		/// <summary>
		/// When the flag is true, the "all" button is grayed out and disabled because pressing it
		/// again would change nothing. When the flag is false, the button is enabled and the role
		/// list is left as it is.
		/// </summary>
		bool IsAllRoleSelected
		{
			get
			{
				return _isAllRoleSelected;
			}
			set
			{
				var allButton = this.GetChildComponent<MonsumButton>(Controls.BtnRoleAll);
				allButton.SetGrayOut(!value);
				allButton.InteractionEnabled = !value;

				_isAllRoleSelected = value;
				if (value == false)
				{
					return;
				}

				// The setter depends on roleFilterButtons, so Init builds that array before it
				// first sets this flag to true.
				roleFilterButtons.ForEach(x => x.IsSelected = false);

				selectedFilterRoleTypes.Clear();
				Enum.GetValues(typeof(FilterRoleType)).Cast<FilterRoleType>().ForEach(x => selectedFilterRoleTypes.Add(x));
			}
		}

		private CharacterFilterRoleButton[] roleFilterButtons;

		/// <summary>
		/// 支援フレンド絞り込み・並び替え
		/// </summary>
		/// <param name="source">絞込前</param>
		/// <returns>絞り込み・並び替え後</returns>
		internal List<SupportUserRowView> FilterAndSort(List<SupportUserRowView> source)
		{
			// Applies only the attack, role and rarity filters; locked and new are ignored here.
			// The order comes from CheckOrder. Afterwards, each row is renamed to its five-digit
			// position, for example 0 becomes "00000" and 12 becomes "00012". CheckOrder's default
			// branch parses that name back, so a sort type without its own case keeps the order
			// from the previous call. A name that is not an integer makes int.Parse throw.
			List<SupportUserRowView> filteredAndSorted = source
				.Where(x => this.CheckAttackFilter(x.SupportUser.support_character.CharacterInfo.DamageType))  // 属性絞込み
				.Where(x => this.CheckRoleFilter(x.SupportUser.support_character.CharacterInfo.JobInfo.RoleInfo.RoleType))  // 役職絞込み
				.Where(x => this.CheckRarityFilter(x.SupportUser.support_character.CharacterInfo.OfficialRarityInfo.star_level))  // 希少度絞込み
				.OrderBy(x => this.CheckOrder(
					x.name,
					x.SupportUser.support_character.level,
					x.SupportUser.support_character.hit_point,
					x.SupportUser.support_character.physical_attack,
					x.SupportUser.support_character.physical_defense,
					x.SupportUser.support_character.magic_attack,
					x.SupportUser.support_character.magic_defense,
					x.SupportUser.support_character.Locomotion,
					x.SupportUser.support_character.CharacterInfo)).ToList();

			// 並び替え後の順番をオブジェクト名に書き込む
			filteredAndSorted.ForEachWithIndex((x, i) => x.name = i.ToString("D5"));

			return filteredAndSorted;
		}

		/// <summary>
		/// Also applies the locked and new filters: when either is selected, only rows that have
		/// that flag pass. After the primary key, ties are broken by job SortIndex ascending, then
		/// star level descending, then display_number ascending, and last by created_times
		/// descending. For example, when sorting by Level, two level-50 characters are ordered by
		/// job SortIndex.
		/// </summary>
		internal List<CharacterListIconView> FilterAndSort(List<CharacterListIconView> source)
		{
			List<CharacterListIconView> filteredAndSorted = source
				.Where(x => this.CheckAttackFilter(x.UserCharacterInfo.CharacterInfo.DamageType))  // 属性絞込み
				.Where(x => this.CheckRoleFilter(x.UserCharacterInfo.CharacterInfo.JobInfo.RoleInfo.RoleType))  // 役職絞込み
				.Where(x => this.CheckRarityFilter(x.UserCharacterInfo.CharacterInfo.OfficialRarityInfo.star_level)) // 希少度絞込み
				.Where(x => !(this.selectedFilterOtherTypes.Contains(FilterOtherType.Locked)) || x.UserCharacterInfo.lock_flag) // 個体絞込み：ロック
				.Where(x => !(this.selectedFilterOtherTypes.Contains(FilterOtherType.New)) || x.UserCharacterInfo.IsLatest)  // 個体絞込み：新着
				.OrderBy(x => this.CheckOrderCharacterList(
					x.UserCharacterInfo.level,
					x.UserCharacterInfo.hit_point,
					x.UserCharacterInfo.physical_attack,
					x.UserCharacterInfo.physical_defense,
					x.UserCharacterInfo.magic_attack,
					x.UserCharacterInfo.magic_defense,
					x.UserCharacterInfo))
					.ThenBy(x => x.UserCharacterInfo.CharacterInfo.JobInfo.SortIndex) // 役職ソート用
					.ThenByDescending(x => x.UserCharacterInfo.CharacterInfo.OfficialRarityInfo.star_level) // 希少度ソート用
					.ThenBy(x => x.UserCharacterInfo.CharacterInfo.display_number) // キャラID順用
					.ThenByDescending(x => x.UserCharacterInfo.created_times) // 新着順用
					.ToList();
			return filteredAndSorted;
		}

		/// <summary>
		/// Any damage type other than physical counts as magical.
		/// </summary>
		private bool CheckAttackFilter(Api.EnumModel.DamageType damageType)
		{
			bool isPhysical = damageType == Api.EnumModel.DamageType.physical;
			return (isPhysical && this.selectedFilterAttackTypes.Contains(FilterAttackType.Physical))
				|| (!isPhysical && this.selectedFilterAttackTypes.Contains(FilterAttackType.Magical));
		}

		private bool CheckRoleFilter(Api.EnumModel.RoleType roleType)
		{
			// Role types outside the five cases keep the Tank default and are filtered as Tank.
			FilterRoleType converted = FilterRoleType.Tank;
			switch (roleType)
			{
				case Api.EnumModel.RoleType.tank:
					converted = FilterRoleType.Tank;
					break;
				case Api.EnumModel.RoleType.physical_attacker:
					converted = FilterRoleType.Attacker;
					break;
				case Api.EnumModel.RoleType.magical_attacker:
					converted = FilterRoleType.AttackerM;
					break;
				case Api.EnumModel.RoleType.healer:
					converted = FilterRoleType.Healer;
					break;
				case Api.EnumModel.RoleType.assist:
					converted = FilterRoleType.Assist;
					break;
			}

			return this.selectedFilterRoleTypes.Contains(converted);
		}

		/// <summary>
		/// 希少度　絞り込み
		/// 段階評価（"star_level"）は1始まりなので、-1したものでチェック
		/// </summary>
		private bool CheckRarityFilter(int starLevel)
		{
			// A star level is shifted to zero-based and parsed as a numeric string, so star 3
			// becomes the FilterRarityType with value 2. A value that is not in the selected list
			// fails the filter.
			FilterRarityType converted = (FilterRarityType)Enum.Parse(typeof(FilterRarityType), (starLevel - 1).ToString());
			return this.selectedFilterRarityTypes.Contains(converted);
		}

		/// <summary>
		/// 並び替え順序判定 の ポップアップ用
		/// </summary>
		private int CheckOrder(string name,
			int level,
			int hitPoint,
			int physicalAttack,
			int physicalDefence,
			int magicAttack,
			int magicDefense,
			int locomotion,
			CharacterInfo characterInfo)
		{
			// OrderBy sorts ascending, so the numeric stats are negated to put the highest first;
			// for example, level 80 gives -80, which sorts before level 60 at -60. Role and Job
			// use their SortIndex in ascending order. Created and any unlisted type fall to the
			// name-based default.
			switch (this.SelectedSortType)
			{
				case SortType.Role:
					return characterInfo.JobInfo.RoleInfo.SortIndex;

				case SortType.Level:
					return -level;

				case SortType.HitPoint:
					return -hitPoint;

				case SortType.PhysicAttack:
					return -physicalAttack;

				case SortType.PhysicDefense:
					return -physicalDefence;

				case SortType.MagicAttack:
					return -magicAttack;

				case SortType.MagicDefense:
					return -magicDefense;

				case SortType.Locomotion:
					return -locomotion;

				case SortType.Rarity:
					return -characterInfo.OfficialRarityInfo.star_level;

				case SortType.Job:
					return characterInfo.JobInfo.SortIndex;

				default:
					// 図鑑ID順
					return int.Parse(name);
			}
		}

		/// <summary>
		/// 並び替え順序判定 の 凸管理
		/// </summary>
		private long CheckOrderCharacterList(int level,
			int hitPoint,
			int physicalAttack,
			int physicalDefence,
			int magicAttack,
			int magicDefense,
			UserCharacterInfo userCharacterInfo)
		{
			// Same mapping as CheckOrder, except that Created sorts by created_times ascending
			// here, and the default falls back to role order instead of the row name. Locomotion
			// is read from the character info rather than passed as a parameter.
			switch (this.SelectedSortType)
			{
				case SortType.Role:
					return userCharacterInfo.CharacterInfo.JobInfo.RoleInfo.SortIndex;

				case SortType.Level:
					return -level;

				case SortType.HitPoint:
					return -hitPoint;

				case SortType.PhysicAttack:
					return -physicalAttack;

				case SortType.PhysicDefense:
					return -physicalDefence;

				case SortType.MagicAttack:
					return -magicAttack;

				case SortType.MagicDefense:
					return -magicDefense;

				case SortType.Locomotion:
					return -userCharacterInfo.Locomotion;

				case SortType.Rarity:
					return -userCharacterInfo.CharacterInfo.OfficialRarityInfo.star_level;

				case SortType.Job:
					return userCharacterInfo.CharacterInfo.JobInfo.SortIndex;

				case SortType.Created:
					return userCharacterInfo.created_times;

				default:
					// 役職順
					return userCharacterInfo.CharacterInfo.JobInfo.RoleInfo.SortIndex;
			}
		}
	}
}
