/*
 * Lays out four player frames in an NGUI grid and picks one of them by child index. InitFrames
 * instantiates one frame per player as children, then repositions the UIGrid. GetActivePlayer uses
 * battleIdActivePlayer as a child index, so the frame order must match the battle ids.
 */
using UnityEngine;
using App.Scene.Battle.Unit;
using System.Collections.Generic;
using App.Common;

namespace App.Scene.Battle.UI
{
	public sealed class PlayerGridController : MonoBehaviour
	{
		#region referenceMembers
		[SerializeField][Header("References")] private GameObject playerFramePrefab;
		#endregion

		#region methods

		public void InitFrames( List<UnitPlayer> players )
		{
			GameObject PlayerFrame 								= null;
			// Always creates exactly four frames, so players needs at least four entries; any
			// entries past the fourth are ignored.
			for( int ia = 0; ia < 4; ia++ )
			{
				PlayerFrame 									= NGUITools.AddChild( gameObject, playerFramePrefab );
				PlayerFrame.GetComponent<PlayerFrameController>().InitData( players[ia] );
			}
			gameObject.GetComponent<UIGrid>().Reposition();
		}

		public PlayerFrameController GetPlayer( int id ) 
		{
			return gameObject.transform.GetChild( id ).GetComponent<PlayerFrameController>();
		}

		public PlayerFrameController GetActivePlayer()
		{
			int activePlayerId 			= Singleton<MasterController>.Instance.unitsController.battleIdActivePlayer;
			return gameObject.transform.GetChild( activePlayerId ).GetComponent<PlayerFrameController>();
		}

		public void SetActivePlayer( int id )
		{
			GameObject PlayerFrame 										= null;
			// Exactly one frame is flagged active when id is 0 to 3; any other id clears all four.
			for( int ia = 0; ia < 4; ia++ )
			{
				PlayerFrame 											= gameObject.transform.GetChild( ia ).gameObject;
				if( ia != id ) 	PlayerFrame.GetComponent<PlayerFrameController>().IsActivePlayer 		= false;
				else			PlayerFrame.GetComponent<PlayerFrameController>().IsActivePlayer 		= true;
			}
		}

		public void PlayerFramesDisebled()
		{
			// GetComponentsInChildren without arguments skips inactive objects, so only colliders
			// on active frames are disabled.
			gameObject.GetComponentsInChildren<BoxCollider2D>().ForEach
			(
				x=>x.enabled 											= false
			);
		}
		#endregion
	}
}
