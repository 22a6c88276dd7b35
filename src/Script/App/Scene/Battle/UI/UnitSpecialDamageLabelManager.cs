/*
 * Shows stacked text animations for critical, back-attack and weakness hits. Awake loads one
 * prefab for each. Show keeps damages and damageTypes as parallel lists holding at most one entry
 * per type: a repeated type gets a fresh instance in its existing slot, and a new type is
 * appended. Show then stacks the entries 120 units apart and schedules Hide, which destroys every
 * entry and clears both lists, so all labels disappear together.
 */
using System.Collections;
using System.Collections.Generic;
using App.Define.Battle;
using UnityEngine;
using App.Common;

namespace App.Scene.Battle.UI
{
    public class UnitSpecialDamageLabelManager : MonoBehaviour 
    {
        #region Fields

        GameObject prefabCritical           = null;
        GameObject prefabBackAttack         = null;
        GameObject prefabWeakness           = null;

        /// <summary>
        /// Kept the same length and order as damageTypes, so index i in one list refers to the same
        /// entry in the other.
        /// </summary>
        List<GameObject> damages            = new List<GameObject>();
        List<SpecialDamageType> damageTypes = new List<SpecialDamageType>();

        #endregion Fields

        #region Methods

        void Awake()
        {
            prefabCritical  = Resources.Load( Define.Resource.PrefabDirectoryPath.BattleUI.StringValue() + "text_anime_critical" ) as GameObject;
            prefabBackAttack= Resources.Load( Define.Resource.PrefabDirectoryPath.BattleUI.StringValue() + "text_anime_backattack" ) as GameObject;
            prefabWeakness  = Resources.Load( Define.Resource.PrefabDirectoryPath.BattleUI.StringValue() + "text_anime_weakness" ) as GameObject;
        }

        public void Show( SpecialDamageType damageType )
        {
            if( damageType == SpecialDamageType.None ) return;

            // Starting index at Count means "not found"; the loop below replaces it with the slot
            // of a matching type.
            int index = damages.Count;

            damages.ForEachWithIndex( ( x, i ) =>
            {
                if( damageTypes[i] == damageType ) 
                {
                    StopCoroutine("Hide");
                    StartCoroutine( Hide( 0.5f ) );
                    index = i;
                }
            } );

            // For example, with [Critical] stored and Weakness arriving, index stays 1, which is
            // not below Count 1, so Weakness is appended. If Critical arrives again, index is 0,
            // and the old object is destroyed and replaced in place.
            if( index >= damages.Count ) 
            {
                damageTypes.Add( damageType );
            }
            else
            {
                Destroy( damages[index] );
            }

            switch( damageType ) 
            {
                case SpecialDamageType.Critical:
                    if( index < damages.Count ) 
                    {
                        damages[index] = NGUITools.AddChild( gameObject, prefabCritical );
                    }
                    else 
                    {
                        damages.Add( NGUITools.AddChild( gameObject, prefabCritical ) );
                    }
                    break;
                case SpecialDamageType.BackAttack:
                    if( index < damages.Count ) 
                    {
                        damages[index] = NGUITools.AddChild( gameObject, prefabBackAttack );
                    }
                    else 
                    {
                        damages.Add( NGUITools.AddChild( gameObject, prefabBackAttack ) );
                    }
                    break;
                case SpecialDamageType.Weakness:
                    if( index < damages.Count ) 
                    {
                        damages[index] = NGUITools.AddChild( gameObject, prefabWeakness );
                    }
                    else 
                    {
                        damages.Add( NGUITools.AddChild( gameObject, prefabWeakness ) );
                    }
                    break;
            }

            damages.ForEachWithIndex( ( x, i ) =>
            {
                // Entry i is placed at i * 120 above this object's own localPosition, e.g. three
                // entries sit at +0, +120 and +240.
                x.transform.localPosition     = new Vector3( transform.localPosition.x, transform.localPosition.y + i * 120, transform.localPosition.z );    
                StartCoroutine( Hide( 0.5f ) );
            } );
        }

        IEnumerator Hide( float waitTime )
        {
            yield return new WaitForSeconds( waitTime );

            // Destroys every tracked object, then clears both lists so the next Show starts from
            // empty.
            damages.ForEachWithIndex( ( x, i ) =>
            {
                Destroy( damages[i] );
            });
            damages.Clear();
            damageTypes.Clear();
        }
        #endregion Methods
    }
}
