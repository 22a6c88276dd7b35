/*
 * Keeps a unit's 2D header and footer pinned to the unit in the 3D battle view. Each LateUpdate
 * projects the unit's bottom and top effect points from the battle camera, through viewport space,
 * into the UI camera. It also scales the header and footer by the unit's distance to the battle
 * camera. InitData caches the cameras, the camera distance limits, the damage label managers and
 * the target's unitEffects. Until InitData runs, unitEffects is null and LateUpdate does nothing.
 * The damage display calls forward to the child label managers.
 */
using UnityEngine;

using App.Manager;
using App.Common;
using App.Scene.Battle.Unit;
using App.Define;
using App.Define.Battle;

namespace App.Scene.Battle.UI
{
	public class Unit2DUIController : MonoBehaviour 
	{
		#region references
		[Header( "References" )]
		[SerializeField] protected Transform footer;
		[SerializeField] protected Transform header;
		[SerializeField] protected Transform damagePos;
		[SerializeField] protected Transform specialDamagePos;
		#endregion

		#region properties
		public Vector3 DamagePos
		{
			get
			{
				return damagePos.localPosition;
			}
		}

		public Vector3 SpecialDamagePos
		{
			get
			{
				return specialDamagePos.localPosition;
			}
		}

		/// <summary>
		/// Found lazily on first access and then cached; if no such child exists, the field stays
		/// null and the search repeats on every access.
		/// </summary>
		UnitBuffLabelManager unitBuffLabelManager = null;
		public UnitBuffLabelManager UnitBuffLabelManager
		{
			get
			{
				if (unitBuffLabelManager == null)
				{
					unitBuffLabelManager = transform.GetComponentInChildren<UnitBuffLabelManager>();
				}

				return unitBuffLabelManager;
			}
		}

		#endregion

		#region members 

		Camera cameraUI, cameraWorld;
		float maxDistanceCamera, minDistanceCamera;

		/// <summary>
		/// Must carry a UnitGraphicController, because InitData reads unitEffects from it.
		/// </summary>
		[HideInInspector] public GameObject target; 
		protected UnitEffects unitEffects;
	    protected bool initDataComplete = false;
	    protected UnitDamageLabelManager unitDamageLabelManager;
	    protected UnitSpecialDamageLabelManager unitSpecialDamageLabelManager;
		
		#endregion

		#region unity methods
		
		/// <summary>
		/// Runs in LateUpdate, after Update, so the UI follows positions the units reached during
		/// this frame.
		/// </summary>
		void LateUpdate ()
		{
			if( !Singleton<MasterController>.Instance.dataInitComplete ) return;
			if( unitEffects == null ) return;

			CalculatePositionScale();
		}
		#endregion


		#region methods

		/// <summary>
		/// target must already be assigned; the distance limits are copied once, so later changes
		/// on the camera controller are not picked up.
		/// </summary>
		protected void InitData()
		{
			cameraUI 										= Singleton<MasterController>.Instance.UICamera;
			cameraWorld 									= Singleton<MasterController>.Instance.battleCamera;

			minDistanceCamera 								= Singleton<MasterController>.Instance.cameraController.minDistance;
			maxDistanceCamera 								= Singleton<MasterController>.Instance.cameraController.maxDistance;

			unitDamageLabelManager 							= transform.GetComponentInChildren<UnitDamageLabelManager>();
			unitSpecialDamageLabelManager 					= transform.GetComponentInChildren<UnitSpecialDamageLabelManager>();
			unitEffects 									= target.GetComponent<UnitGraphicController>().unitEffects;
		}

		public void ShowDamage( int damageValue, DamageColor damageColor, bool isSpecialDamage = false )
		{
			unitDamageLabelManager.ShowDamage( damageValue, this, damageColor, isSpecialDamage );
		}

		public void ShowSpecialDamage( SpecialDamageType type )
        {
            unitSpecialDamageLabelManager.Show(type);
		}

		public GameObject GetFooter()
		{
			return footer.gameObject;
		}

		protected void CalculatePositionScale()
		{
			float 									distance 			= Vector3.Distance( target.transform.position, cameraWorld.transform.position );
			// Runs InverseLerp from max to min, so the scale is 1 at minDistance and 0 at
			// maxDistance. For example, with min 10 and max 30, a distance of 20 gives 0.5, and a
			// distance of 40 gives 0, which the clamp raises to 0.3.
			float 									scale 				= Mathf.InverseLerp( maxDistanceCamera, minDistanceCamera,  distance)	;
			scale 													    = Mathf.Clamp( scale, 0.3f, 1f );
			// The footer is drawn 1.25 times as large as the header.
			footer.localScale											= new Vector3( scale*1.25f, scale*1.25f, 0f );
			header.localScale											= new Vector3( scale, scale, 0f );

			Vector3 					worldPosition       		    = unitEffects.bottom.position;
			// Converts world to viewport with the battle camera, then viewport to world with the
			// UI camera; z is forced to 0 to keep the UI on a single plane.
			Vector3 					viewPosition      			    = cameraWorld.WorldToViewportPoint(worldPosition);
			Vector3 					uiWorldPoint  				    = cameraUI.ViewportToWorldPoint( viewPosition );
			footer.position											= new Vector3( uiWorldPoint.x, uiWorldPoint.y, 0f );

            worldPosition                                               = unitEffects.top.position;
            viewPosition                                                = cameraWorld.WorldToViewportPoint(worldPosition);
            uiWorldPoint                                                = cameraUI.ViewportToWorldPoint( viewPosition );
            header.position                                             = new Vector3( uiWorldPoint.x, uiWorldPoint.y, 0f );

		}
		#endregion
	}
}
