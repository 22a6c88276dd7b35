/*
 * Base component for stage objects that register with the current map's manager and carry a dead
 * flag, which subclasses extend with their own destroy and restore behaviour. A subclass calls
 * SetObjectId during its own initialisation. That call records the current map id, takes an object
 * id from the map manager and adds the object to the manager.
 */
namespace App.Scene.Battle.Stage
{
    using App.Common;
    using App.Define;
    using App.Define.Battle;
    using UnityEngine;

    public class MapObject : MonoBehaviour
    {
        public int objectId { get; private set; }

        public int mapId { get; private set; }

        public bool isDead { get; private set; }

        /// <summary>
        /// The map id is read before registering, so the object is tagged with whichever map is
        /// current at the moment of init.
        /// </summary>
        protected void SetObjectId()
        {
            mapId = Singleton<MasterController>.Instance.mapManager.CurrentMapId;
            objectId = Singleton<MasterController>.Instance.mapManager.SetObjectId;
            Singleton<MasterController>.Instance.mapManager.AddMapObject(this);
        }

        /// <summary>
        /// Empty by default; TreasureBoxStatic overrides it to set the second of the two flags it
        /// needs before removal.
        /// </summary>
        public virtual void ActivePlayerDead(UnitType unitType = UnitType.Player)
        {

        }

        public virtual void Dead(UnitType unittype = UnitType.Player)
        {
            isDead = true;
        }

        public virtual void Restore()
        {
            isDead = false;
        }

        public void SetLayer(string layerName)
        {
            var layer = LayerMask.NameToLayer(layerName);

            // NameToLayer returns -1 for an unknown name, and Unity layers run from 0 to 31, so
            // anything outside that range is logged and nothing is changed.
            if (layer < 0 || layer > 31)
            {
                Debug.Log("SetLayer Failure  layer = " + layer + ", layerName = " + layerName);
                return;
            }

            // Passing true includes inactive children, so disabled parts of the hierarchy also
            // move to the new layer.
            Transform[] array = this.GetComponentsInChildren<Transform>(true);
            array.ForEach(x => x.gameObject.layer = layer);
        }
    }
}
