/*
 * Builds and fills one row of the support-user list from a SupportUserInfo. CreateInstance
 * instantiates the shared row prefab under a parent. The SupportUser setter redraws every child
 * widget from the data. OnEnable wires the row, character and favorite buttons to callbacks that
 * the list assigns. For the favorite button, the row passes its current flag and a completion
 * action to OnClickFavorite. When that action runs, the row flips the flag and re-runs the setter
 * to redraw itself.
 */
using App.Api.DomainModel;
using App.Common;
using App.Define;
using App.Localize;
using App.Manager;
using App.View.Common;
using App.View.Character.Common;
using UniRx;
using UnityEngine;

namespace App.View.StagePreparation
{
    /// <summary>
    /// 出撃準備画面サポートキャラ選択Scene: サポートキャラ登録ユーザー1行View
    /// </summary>
	public sealed class SupportUserRowView : MonoBehaviour
	{
		//=====================================================
		// 静的メンバ
		//-----------------------------------------------------


		//=====================================================
		// 定数
		//-----------------------------------------------------

	    private static readonly string PrefabPath = ALBELOREnumEx.StringValue(Define.Resource.PrefabDirectoryPath.ViewStagePreparation) + typeof(SupportUserRowView).Name;
		
		/// <summary>
		/// One prefab reference is shared by all rows and loaded lazily by the Prefab property.
		/// </summary>
		private static GameObject _prefab = null;	// Prefab


		//=====================================================
		// メンバ
		//-----------------------------------------------------

	    private SupportUserInfo _supportUser;


	    //=====================================================
	    // プロパティ
	    //-----------------------------------------------------

	    private static GameObject Prefab
	    {
		    // Resources.Load runs only while the cache is null. The first row pays for the load,
		    // and later rows reuse it.
		    get { if (_prefab == null) { _prefab = Resources.Load<GameObject>(PrefabPath); } return _prefab; }
	    }

		/// <summary>参加ユーザー情報</summary>
		internal SupportUserInfo SupportUser {
			get { return _supportUser; }
			set {
				_supportUser = value;

				this.GetChildComponent<UILabel>(Controls.LabelLastLogin).text = MonsumLocalization.GetLastAccessedAtStr(value.last_accessed_at);

				var charaNode = this.FindChildGO(Controls.Character);
				// The old icon is destroyed first because the setter can run more than once, for
				// example on the favorite toggle. Without this, icons would stack under the
				// Character node.
				charaNode.transform.DestroyChildren();
				var character = CharacterIconView.CreateInstance(this.FindChildGO(Controls.Character), false);
				character.SupportCharacterInfo = value.support_character;

				//キャラクターアイコンもリスト表示と同様にスケール→表示サイズを変化しないように調整する。
				var iconScale = (float)charaNode.GetComponent<UIWidget>().width / (float)character.GetComponent<UIWidget>().width;
				// iconScale is the node width divided by the icon width. For example, a 100-wide
				// node and a 128-wide icon give 0.78125, so the icon fills the node's width. z
				// stays 1.
				character.transform.localScale = new Vector3(iconScale, iconScale, 1);

				this.GetChildComponent<UILabel>(Controls.RankLabel).text = value.rank.ToString();
				this.GetChildComponent<UILabel>(Controls.UserNameLabel).text = value.name;

				this.GetChildComponent<UISprite>(Controls.IconStatus).spriteName = value.support_character.CharacterInfo.DamageTypeSpriteName;
				// This sprite depends on favorite_flag, which is why the favorite toggle re-runs
				// this whole setter.
				this.GetChildComponent<UISprite>(Controls.FavoriteIcon).spriteName = value.favorite_flag ? "fav_ico_a" : "fav_ico_d";
				// The favorite button is shown only for friends.
				this.FindChildGO(Controls.BtnFavorite).SetActive(value.friend_flag);

				this.GetChildComponent<UISprite>(Controls.Relation).spriteName = value.friend_flag ? "ico_fri" : "ico_adv";

				this.GetChildComponent<UILabel>(Controls.CommentLabel).text = value.comment;
				this.GetChildComponent<UILabel>(Controls.FriendPointLabel).text = MonsumLocalization.Get(LocalizationKey.quest_get_friend_point_prefix) + value.friend_point;
				// The equipment label is always cleared, whatever the data holds.
				this.GetChildComponent<UILabel>(Controls.EquipmentLabel).text = string.Empty;
            }
		} 

		/// <summary>タップ時処理</summary>
		internal System.Action OnClick { get; set; }

		/// <summary>タップ時処理（キャラクタークリック）</summary>
		internal System.Action OnClickCharacter { get; set; }
		/// <summary>
		/// Receives the row's current favorite flag and a completion action. Invoking the
		/// completion flips the flag locally and redraws the row.
		/// </summary>
		internal System.Action<bool, System.Action> OnClickFavorite { get; set; }

		//=====================================================
		// メソッド
		//-----------------------------------------------------

        /// <summary>
        /// PrefabからInstantiate
        /// </summary>
        internal static SupportUserRowView CreateInstance(GameObject parent)
		{
			// NGUITools.AddChild instantiates the cached prefab as a child of parent.
			var g = NGUITools.AddChild(parent, Prefab);
		    var self = g.GetComponent<SupportUserRowView>();
		    
			return self;
		}

        /// <summary>
        /// Subscriptions are created on every enable and ended by TakeUntilDisable, so disabling
        /// and re-enabling does not double the handlers.
        /// </summary>
        private void OnEnable()
		{
			// タップ処理
			this.GetComponent<UIButton>().OnClickAsObservable(0.05f)
				.TakeUntilDisable(this)
				.Subscribe(_ => {
					SoundManager.Instance.PlaySe(SEType.S0002Button);
					// OnClick, OnClickCharacter and OnClickFavorite are called without null
					// checks, so the owner must set all three before the row can be tapped.
					OnClick();
				})
				.AddTo(this);

			// キャラクタータップ時処理
			this.GetChildComponent<UIButton>(Controls.Character).OnClickAsObservable(0.05f)
				.TakeUntilDisable(this)
				.Subscribe(_ => {
					SoundManager.Instance.PlaySe(SEType.S0002Button);
					OnClickCharacter();
				})
				.AddTo(this);

			// お気に入りアイコンタップ時処理
			this.GetChildComponent<UIButton>(Controls.BtnFavorite).OnClickAsObservable(0.05f)
				.TakeUntilDisable(this)
				.Subscribe(_ => {
					SoundManager.Instance.PlaySe(SEType.S0002Button);
					OnClickFavorite(SupportUser.favorite_flag, () =>
						{
							SupportUser.favorite_flag = !SupportUser.favorite_flag;
							// Assigning the same object back runs the setter again. That rebuilds
							// the character icon and refreshes every label and sprite, including
							// the favorite icon.
							this.SupportUser = this.SupportUser;
				    	});
                })
				.AddTo(this);
		}


        //=====================================================
        // 列挙型
        //-----------------------------------------------------

		/// <summary>
		/// コントロール
		/// </summary>
		private enum Controls
		{
			/// <summary>
			/// Each path is relative to the row's root object.
			/// </summary>
			[StringValue("LastLogin/Label")]
			LabelLastLogin,
			[StringValue("Character")]
			Character,
			[StringValue("Rank/Label")]
			RankLabel,
			[StringValue("UserName")]
			UserNameLabel,
			[StringValue("Status")]
			IconStatus,
			[StringValue("BtnFavorite")]
			BtnFavorite,
			[StringValue("BtnFavorite/Icon")]
			FavoriteIcon,
			[StringValue("Relation")]
			Relation,
			[StringValue("Comment")]
			CommentLabel,
			[StringValue("FriendPoint")]
			FriendPointLabel,
			[StringValue("Equipment")]
			EquipmentLabel,
		}
	}
}
