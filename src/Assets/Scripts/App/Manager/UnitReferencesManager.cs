/*
 * Keeps a shared list of UnitReferences, one per character key, built from the graphic info
 * entries in MonsumCache.StaticData. AddAllUnits loads the player units and then the enemy units
 * of the current battle preparation, one after another, through AddUnit coroutines. Each unit is
 * added only after its InitData coroutine finishes. Keys already present are skipped.
 * ClearAllUnits frees every unit and empties the list.
 */
using App.Api.DomainModel;
using App.Common;
using App.Data.Cache;
using App.Scene.Battle.Unit;
using App.Util;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace App.Manager
{
    /// <summary>
    /// ユニットレフェレンスプールマネージャークラス
    /// </summary>
    public class UnitReferencesManager : Singleton<UnitReferencesManager>
    {
        public List<UnitReferences> unitRefereces;
        
        private void Awake()
        {
            if (this.unitRefereces == null)
            {
                this.unitRefereces = new List<UnitReferences>();
            }
        }

        /// <summary>
        /// First throws InvalidOperationException when no graphic info has this key.
        /// </summary>
        public IEnumerator AddUnit(string key)
        {
            if (HasKey(key))
            {
                yield break;
            }

            CharacterGraphicInfo characterGraphicInfo = MonsumCache.StaticData.character_graphic_infos.First(x => x.key == key);
            var unitRef = new UnitReferences();
            // The unit is added only after InitData has finished, so GetUnit never returns a
            // half-loaded unit.
            yield return StartCoroutine(unitRef.InitData(characterGraphicInfo));
            unitRefereces.Add(unitRef);        
        }

        public IEnumerator AddAllUnits()
        {
            var preparationResponse = MasterController.Instance.battleData.preparationResponse;

            //　 Add Player Unit
            foreach (var userUnit in preparationResponse.UserCharacterInfos)
            {
                var key = userUnit.character_key;
                // A key shared by several units is loaded once, because AddUnit skips keys already
                // present.
                yield return StartCoroutine(AddUnit(key));
            }

            //     Add Enemy Unit
            for (var i = 0; i < preparationResponse.enemy_dynamic_infos.Length; i++)
            {
                yield return StartCoroutine(
                    AddUnit(preparationResponse.enemy_dynamic_infos[i].EnemyInfo.GetCleanKey())
                );
            }
        }

        public UnitReferences GetUnit(string key)
        {
            // First throws InvalidOperationException if the key was never added.
            return unitRefereces.First(x => x.key == key);
        }

        public void ClearAllUnits()
        {
            // Each unit frees its own data before the list drops it; GC.Collect then reclaims what
            // was released.
            unitRefereces.ForEach(x => x.ClearMemory());
            unitRefereces.Clear();

            GC.Collect();
        }

        private bool HasKey(string key)
        {
            return unitRefereces.Any(x => x.key == key);
        }
    }
}
