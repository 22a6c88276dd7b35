/*
 * Base graphics controller for a battle unit. It holds the unit's effect anchors and the spawned
 * UI object efGO, which subclasses create. InitDataBase records the UI controller, initialises the
 * effect positions and builds a lookup from each EffectPosition value to the child transform with
 * that name. OnDestroy destroys efGO together with the unit.
 */
using System;
using App.Common;
using App.Define.Battle;
using App.Scene.Battle.Unit;
using UnityEngine;

namespace App.Scene.Battle.UI
{
	public class UnitGraphicController : MonoBehaviour 
	{
		#region fields

		public UnitEffects  unitEffects;

		protected GameObject efGO;
		private Transform[] effectsTransformPositions;

		#endregion fields

		#region properties

	    public Unit2DUIController baseUIController 
		{
	        get; set; 
        }

        #endregion properties

        #region methods

	    protected void InitDataBase(Unit2DUIController uiController)
        {
	        baseUIController                = uiController;
	        unitEffects.InitEffectPositions(transform);

            var values                      = Enum.GetValues(typeof(EffectPosition));
            effectsTransformPositions        = new Transform[values.Length];
	        
            // Each index is cast straight to EffectPosition, so the enum values must run 0 to n-1.
            // For example, members valued 0, 1 and 2 fill slots 0 to 2, and GetEffectTransform
            // reads the array back with the same cast.
            for (var i = 0; i < effectsTransformPositions.Length; i++)
	        {
	            var effectPosition = (EffectPosition)i;
                effectsTransformPositions[i] = transform.GetChildTransformRecursive(effectPosition.StringValue(), true);
	        }
	    }

	    protected void OnDestroy()
	    {
	        Destroy(efGO);
	    }

		/// <summary>
		/// efGO must already have been spawned by a subclass.
		/// </summary>
		public void ShowUIUnit( bool show )
		{
			efGO.SetActive( show );
		}

		public Transform GetEffectTransform( EffectPosition effectPosition )
		{
		    return effectsTransformPositions[(int) effectPosition];
		}

		#endregion methods
	}
}
