/*
 * Builds and drives the battle UI for one player unit. InitData spawns the PlayerUIEF prefab under
 * the master controller's unit UI root, names it after the unit's battle id, links it back to this
 * object and registers it with the base class before handing the unit to the UI controller. After
 * that, the public show and hide methods switch the pull guide, a pooled "active_player" marker
 * effect and the special-skill guide children on and off. The battle-skill methods keep pooled
 * state effects above the unit in step with the icons on the UI controller. InitData must run
 * first, because the other methods rely on efGO, uiController and parentUnit, which it sets.
 */
using UnityEngine;
using App.Define;
using App.Api.EnumModel;
using App.Common;
using App.Manager;
using App.Api.DomainModel;
using App.Scene.Battle.Unit;

namespace App.Scene.Battle.UI
{
	public class PlayerGraphicsController : UnitGraphicController 
	{
		#region References

		[Header( "References" )]
		[SerializeField] private GameObject guideObject;
		/// <summary>
		/// Its children are named after BehaviourType values; ShowSpecialSkillGuide activates one
		/// of them by name and HideSpecialSkillGuide deactivates all of its direct children.
		/// </summary>
		[SerializeField] private GameObject guideSpecialSkillGO;

		#endregion

		#region properties

		/// <summary>
		/// Fetches the component on every access instead of caching it.
		/// </summary>
		public GuideController GuideController
		{
			get
			{
				return guideObject.GetComponent<GuideController>();
			}
		}

		/// <summary>
		/// True from a successful ShowSpecialSkillGuide until the next HideSpecialSkillGuide or
		/// InitData.
		/// </summary>
		public bool isShowingSPGuide
		{
			get;
			set;
		}

		/// <summary>
		/// The setter activates or deactivates the guide object and stores the flag; the getter
		/// returns that stored flag, not the object's live active state.
		/// </summary>
		public bool ShowGuide
		{
			get
			{
				return showGuide;
			}
			set	
			{
				guideObject.SetActive( value );
				showGuide = value;
			}
		}
		#endregion

		#region members 
		[HideInInspector] public Player2DUIController uiController;
		private GameObject baseGuideGO;

		private Transform guideSpecialSkill 		= null;
		private Transform activePlayerEffect		= null;
		private Transform parentUnit				= null;
	    private UnitPlayer unitPlayer               = null;
        private bool showGuide						= false;

        #endregion




        #region  methods

        public void InitData( UnitPlayer unitPlayer )
		{
            this.unitPlayer 											= unitPlayer;
			isShowingSPGuide = false;
			efGO 						 								= NGUITools.AddChild
			(
				App.Common.Singleton<MasterController>.Instance.unitUI, 
				Resources.Load( Define.Resource.PrefabDirectoryPath.BattleUI.StringValue() + "PlayerUIEF" ) as GameObject
			);
			// Each player's effect object gets a distinct name, e.g. battleId 2 gives "player_2".
			efGO.name													= string.Format( "player_{0}", unitPlayer.battleId);
			
			uiController 												= efGO.GetComponent<Player2DUIController>();
			uiController.target 										= gameObject;
		
			InitDataBase( uiController );


			uiController.InitData( unitPlayer );
			// ShowActivePlayerEffect reads the UnitPlayer on this cached parent to size the
			// marker.
			parentUnit													= transform.parent;
			guideObject.GetComponent<GuideController>().InitData();

			// Divides the current scale by the body size, e.g. a scale of (1,1,1) with body_size 2
			// becomes (0.5,0.5,0.5).
			guideSpecialSkillGO.transform.localScale 					= guideSpecialSkillGO.transform.localScale/ unitPlayer.characterInfo.body_size;
        }

		/// <summary>
		/// The scale defaults to 0 and is passed to SetScale even when the guide is being hidden.
		/// </summary>
		public void ShowPullGuide( bool show, float scale = 0f )
		{
			ShowGuide = show;
			GuideController.SetScale( scale );
		}


        public void TutorialMode()
		{
			ShowActivePlayerEffect( false );
		}

        /// <summary>
        /// show defaults to true; passing false only despawns the marker.
        /// </summary>
        public void ShowActivePlayerUI( bool show = true )
		{
			ShowActivePlayerEffect( show );
		}

		public void ShowUICancel() 
		{
			ShowActivePlayerEffect( true );
			ShowPullGuide( false );
		}

		public void HideUIDuringMovement()
		{
			ShowActivePlayerEffect( false );
			ShowPullGuide( false );
		}

		public void HideUIDuringPulling() 
		{
			ShowActivePlayerEffect( false );
		}
         
         /// <summary>
         /// If the last guide found is still active, it is returned without a search, even when a
         /// different behaviourType is asked for. For example, with the guide for A showing, a
         /// request for B returns A's transform. Otherwise the method looks up the child whose name
         /// equals behaviourType.ToString().
         /// </summary>
         public Transform ShowSpecialSkillGuide( BehaviourType behaviourType ) 
		 {
            if( guideSpecialSkill != null && guideSpecialSkill.gameObject.activeSelf ) 
				return guideSpecialSkill;

            guideSpecialSkill 																= guideSpecialSkillGO.transform.GetChildTransformRecursive( behaviourType.ToString(), true );
			isShowingSPGuide 																= true;
			guideSpecialSkill.gameObject.SetActive( true );
            return guideSpecialSkill;
		 }
         
         public void HideSpecialSkillGuide()
		 {
			// Hides every direct child, not only the one tracked in guideSpecialSkill, so the next
			// ShowSpecialSkillGuide call searches again.
			for( int ia = 0; ia < guideSpecialSkillGO.transform.childCount; ia++ )
				guideSpecialSkillGO.transform.GetChild( ia ).gameObject.SetActive( false );
			
			isShowingSPGuide = false;
         }

		/// <summary>
		/// Returns the marker to the "pool_effects" pool and clears the field, so calling this
		/// again does nothing.
		/// </summary>
		public void DespawnActiveEffect() 
		{
			if( activePlayerEffect != null )
			{
				Singleton<EffectManager>.Instance.Despawn( activePlayerEffect, "pool_effects" );
				activePlayerEffect = null;
			}
		}


		void ShowActivePlayerEffect( bool value )
		{
			// Always despawns first, so each unit has at most one active_player marker.
			DespawnActiveEffect();
			if( value )
			{
				// The marker is spawned at unitEffects.center, parented to it and scaled by the
				// parent unit's body size.
				float scale 										= parentUnit.GetComponent<UnitPlayer>().userCharacterInfo.CharacterInfo.body_size;
				activePlayerEffect 									= App.Common.Singleton<EffectManager>.Instance.Spawn
				( 
					"active_player", 
					unitEffects.center.position,
					unitEffects.center,
					scale,
					AttributeType.none,
					"pool_effects" 
				);

				activePlayerEffect.gameObject.layer 				= LayerMask.NameToLayer( Define.Layers.Effects.StringValue() );
			}
		}

        public void AddBattleSkillIcon( BattleSkillType battleSkillType )
		{
            // Only state-type skills get a pooled effect, spawned at unitEffects.top and named
            // after the skill type so that RemoveBattleSkillIcon can find it by name. The UI icon
            // is forwarded for every skill type.
            if (BattleSkillInfo.IsStateBattleSkilll( battleSkillType ) )
			{
                Transform skillTransform 							= Singleton<EffectManager>.Instance.Spawn(battleSkillType.ToString(), unitEffects.top.position, unitEffects.top, 1, AttributeType.none, "pool_effects" );
                skillTransform.name 								= battleSkillType.ToString();
			}
			uiController.AddBattleSkillIcon( battleSkillType );
		}

        public void RemoveBattleSkillIcon( BattleSkillType battleSkillType )
		{
			if( BattleSkillInfo.IsStateBattleSkilll( battleSkillType ) )
			{
                // Finds the effect by the same name it was given in AddBattleSkillIcon, then
                // returns it to the pool.
                Transform skillTransform 							= unitEffects.top.GetChildTransformRecursive( battleSkillType.ToString(), true );
                Singleton<EffectManager>.Instance.Despawn( skillTransform, "pool_effects" );
			}
			uiController.RemoveBattleSkillIcon( battleSkillType );
		}

		public void RemoveAttributeBattleSkillIcon() 
		{
			uiController.RemoveAttributeBattleSkillIcon();
        }

        #endregion
    }
}
