/*
 * Breakable block or door with hit points and an optional treasure drop. Damage either breaks a
 * door outright for an attacker with the unlock ability, or goes through ApplyDamage, which lowers
 * HP, updates the HP bar and calls Dead at zero. Dead disables the collider, refreshes the moving
 * player's ray cast and the first block above, records the break, drops treasure, wakes physics
 * bodies and deactivates the object; Restore brings the collider, HP UI and object back. In a
 * network room the drop waits for two flags, one set by GetMineTreasure and one by
 * ActivePlayerDead, and happens once. ReLoadBattleInfo and SynchronizeBattleInfo apply saved or
 * received block state.
 */
using System.Linq;
using UnityEngine;

namespace App.Scene.Battle.Stage
{
    using Common = App.Common;
    public sealed class BlockDestructible : BlockDamage
    {
        UI.BlockGraphicsController graphicController;

        /// <summary>
        /// hitPoints is the starting HP; it seeds the battle info and HP bar in InitData, and a
        /// value of 0 makes Destructible false.
        /// </summary>
        [Header("破壊の設定")]
        public int hitPoints;
        public Api.EnumModel.EffectType destroyEffectKey;
        public Api.EnumModel.EffectType collisionEffectKey;
        public enum DestructibleObject
        {
            block = 0,
            door = 1
        }
        public DestructibleObject destructibleType;

        [Header("高箱のキー")]
        public string stage_drop_info_key;
        /// <summary>
        /// Treasure handshake: GetMineTreasure sets isGotTreasure, ActivePlayerDead sets
        /// isGotActivePlayerTreasure, and isCheckedTreasure makes the drop happen at most once
        /// after both are set.
        /// </summary>
        private bool isGotTreasure;
        private bool isGotActivePlayerTreasure;
        private bool isCheckedTreasure;
        private TreasureBoxStatic treasureBoxStatic;
        public TreasureBoxStatic TreasureBoxObject { get { return treasureBoxStatic; } }

        #region 初期化

        /// <summary>
        /// Replaces rather than extends the base setup: it assigns the object id later sent in the
        /// break RPC, resets the handshake flags, and seeds the battle info and HP bar with
        /// hitPoints.
        /// </summary>
        public void InitData()
        {
            this.SetObjectId();
            this.isGotTreasure = false;
            this.isGotActivePlayerTreasure= false;
            this.isCheckedTreasure = false;

            this.battleUnitInfo = new Unit.BattleBlockInfo(this, this.hitPoints);
            this.graphicController = this.transform.GetComponentInChildren<UI.BlockGraphicsController>();
            this.graphicController.InitData(this.hitPoints);
            this.SetGravity();
        }

        #endregion
        #region 戦闘ステータスのHP表示
        public void ShowStatusInfo()
        {
            // Toggles the HP display; ApplyDamage forces it back on.
            this.graphicController.uiController.UIVisible = !this.graphicController.uiController.UIVisible;
        }

        #endregion
        #region プロパティ

        public bool Destructible
        {
            get { return this.hitPoints > 0; }
        }

        #endregion

        #region 破壊処理

        private void ApplyDamage(int damage, Define.Battle.UnitType unitType)
        {
            // A zero effect key skips the collision effect.
            if (this.collisionEffectKey != 0)
            {
                Transform effectPoint = ALBELORUnityEx.GetChildTransformRecursive(this.transform, "pos_effects", true);
                MapUtils.ShowCollisionEffect(effectPoint, this.collisionEffectKey.ToString());
            }
                        
            this.graphicController.uiController.UIVisible = true;
            // HP falls by the damage; for example, 30 HP and 12 damage leave 18, and the bar and
            // the floating number show that hit.
            this.battleUnitInfo.UpdateHitPoints(-damage); 
            this.graphicController.uiController.SetHPBar(this.battleUnitInfo.hit_point);
            this.graphicController.uiController.ShowDamage(damage, Define.Battle.DamageColor.Normal, false);

            // Offline, the attacker's unit type passed on here decides which treasure prefab
            // drops.
            if (this.battleUnitInfo.IsDead)
            {
                this.Dead(unitType);
            }
        }

        public override void Dead(Define.Battle.UnitType unitType = Define.Battle.UnitType.Player)
        {
            // Guards against a second break, for example a door unlock and a sync arriving for the
            // same block.
            if (this.isDead)
            {
                return;
            }

            base.Dead(unitType);

            if (this.gameObject.GetComponent<BoxCollider>() != null)
            {
                // The collider is disabled before the casts below, so physics queries no longer
                // see this block.
                this.gameObject.GetComponent<BoxCollider>().enabled = false;
            }
            
            // This runs only while the active player is still moving. The player's ray cast is
            // redone with the attack source that broke this block. Then a thin upward box cast of
            // three times the block's y scale (3 units at scale 1) finds the first collider above;
            // if that collider is a Block with a Rigidbody that is not already watching, it starts
            // its own landing watch.
            if (!Common.Singleton<MasterController>.Instance.unitsController.GetActivePlayer().movementUnit.isMovementComplete)
            {
                Common.Singleton<MasterController>.Instance.unitsController.GetActivePlayer().UpdateRayCast(this.battleUnitInfo.lastAttackSourceType);

                // checking player dropdown
                Ray ray = new Ray(this.transform.position, this.transform.up);
                Vector3 boxHalfSize = this.GetComponent<BoxCollider>().size * 0.5f * 0.9f;
                boxHalfSize.y = CHECK_GROUND_RAYCAST_SIZE_Y;
                RaycastHit hit;
                if (Physics.BoxCast(ray.origin, boxHalfSize, ray.direction, out hit, Quaternion.identity, this.transform.localScale.y * 3f, Define.Battle.LayerConst.staticLayerMask))
                {
                    Block hitBlock = hit.collider.GetComponent<Block>();
                    if (hitBlock != null && !hitBlock.IsCheckGround && hitBlock.GetComponent<Rigidbody>())
                    {
                        hitBlock.CheckGroundAndUpdateRayCast(this.battleUnitInfo.lastAttackSourceType);
                    }
                }
            }

            // Records the block by object name in the battle's broken-object keys.
            Common.Singleton<MasterController>.Instance.battleData.detailData.break_object_keys.Add(this.gameObject.name);

            // Go out the treasure.
            if (PhotonNetwork.inRoom)
            {
                // Online, the drop goes through the handshake and always uses the Player prefab;
                // offline, the else branch drops at once using the given unit type.
                this.GetMineTreasure(Define.Battle.UnitType.Player);
            }
            else
            {
                this.CheckDropTreasure(unitType);
            }

            if (this.destroyEffectKey != 0)
            {
                Common.Singleton<Manager.EffectManager>.Instance.Spawn(this.destroyEffectKey.ToString(), this.transform.position, 1f, Api.EnumModel.AttributeType.none, "pool_effects");
            }

            if (this.graphicController != null)
            {
                this.graphicController.uiController.gameObject.SetActive(false);
            }

            // Deactivation comes last; it also runs Block.OnDisable, which clears IsCheckGround.
            this.AwakeObjects();
            
            this.gameObject.SetActive(false);
        }

        public override void Restore()
        {
            // HP is not reset here; callers such as SynchronizeBattleInfo set it afterwards.
            base.Restore();

            if (this.gameObject.GetComponent<BoxCollider>() != null)
            {
                this.gameObject.GetComponent<BoxCollider>().enabled = true;
            }

            if (this.graphicController != null)
            {
                this.graphicController.uiController.gameObject.SetActive(true);
            }

            this.gameObject.SetActive(true);
        }

        #endregion
        #region ダメージ処理

        public void Damage(Unit.BattleUnitInfo attacker, int damage)
        {
            // A door breaks outright, regardless of HP, when the attacker has the unlock ability;
            // the ability's name is shown as a label first.
            if (destructibleType == DestructibleObject.door && attacker.abilitiesChecker.HasUnlock())
            {
                Common.Singleton<MasterController>.Instance.battleUIController.abilityLabelController.SetRow(
                    attacker.abilitiesChecker.GetAttackAbilityInfo(Api.EnumModel.SubAbilityGroupType.unlock).name
                    );
                this.Dead(attacker.unitType);
            }
            else
            {
                this.ApplyDamage(damage, attacker.unitType);
            }
        }

        #endregion
        #region Private Variables
        private void CheckDropTreasure(Define.Battle.UnitType unitType)
        {
            // If no object_box_colors entry matches this object's name, nothing drops.
            var objectBoxInfo = Common.Singleton<MasterController>.Instance.battleData.preparationResponse.object_box_colors.FirstOrDefault(x => x.object_name == this.gameObject.name);
            if (objectBoxInfo != null)
            {
                // Player kills load the TreasureDrop prefab; any other unit type loads
                // TreasureStaticDrop.
                UnityEngine.Object obj = Resources.Load(unitType == Define.Battle.UnitType.Player ? Define.Resource.PrefabStageObject.TreasureDrop.StringValue() : Define.Resource.PrefabStageObject.TreasureStaticDrop.StringValue());

                Vector3 pos = this.transform.position;
                // The treasure drops at the block's base: y falls by half the renderer's bounds
                // height times the y scale, for example 0.5 for a 1-high mesh at scale 1.
                pos.y -= ((transform.GetComponent<MeshRenderer>().bounds.size.y * 0.5f) * transform.localScale.y);
                GameObject obj2 = Object.Instantiate(obj, pos, Quaternion.Euler(0f, 180f, 0f)) as GameObject;
                if (unitType == Define.Battle.UnitType.Player)
                {
                    obj2.GetComponent<TreasureBox>().InitData(objectBoxInfo);
                }
                else
                {
                    // Static treasure is kept under the map root, named after this block, and
                    // exposed through TreasureBoxObject.
                    obj2.transform.SetParent(Common.Singleton<MasterController>.Instance.mapManager.CurrentMapRoot);
                    obj2.name = this.gameObject.name;
                    this.treasureBoxStatic = obj2.GetComponent<TreasureBoxStatic>();
                    this.treasureBoxStatic.InitData();
                }
            }
        }

        private void GetMineTreasure(Define.Battle.UnitType unitType = Define.Battle.UnitType.Player)
        {
            this.isGotTreasure = true;

            // Only the client that owns the active player sends the CheckMapObjectBreak RPC to
            // others, with this object's id and unit type, and sets the second flag itself; on
            // other clients that flag waits for an ActivePlayerDead call.
            if (Common.Singleton<MasterController>.Instance.unitsController.GetActivePlayer().IsMine)
            {
                Common.Singleton<MasterController>.Instance.Photon.photonView.RPC("CheckMapObjectBreak", PhotonTargets.Others, this.objectId, (int)unitType);
                this.ActivePlayerDead(Define.Battle.UnitType.Player);
            }

            // The flags are checked from both entry points, so whichever is set last triggers the
            // drop.
            this.CheckDead(unitType);
        }

        public override void ActivePlayerDead(Define.Battle.UnitType unitType = Define.Battle.UnitType.Player)
        {
            this.isGotActivePlayerTreasure = true;
            this.CheckDead(unitType);
        }

        private void CheckDead(Define.Battle.UnitType unitType)
        {
            if (this.isCheckedTreasure)
            {
                return;
            }

            // For example, on the owning client isGotTreasure is set first, then ActivePlayerDead
            // sets the other flag and drops; the later CheckDead from GetMineTreasure returns on
            // isCheckedTreasure.
            if (this.isGotTreasure && this.isGotActivePlayerTreasure)
            {
                this.isCheckedTreasure = true;
                this.CheckDropTreasure(unitType);
            }
        }

        private void AwakeObjects()
        {
            Transform mapRoot = Common.Singleton<MasterController>.Instance.mapManager.CurrentMapRoot;

            // Only active children are listed, and Block.WakeUp itself skips bodies that are not
            // sleeping or sit below height 1.
            Block[] blocks = mapRoot.GetComponentsInChildren<Block>();

            foreach (var block in blocks)
            {
                if (block.GetComponent<Rigidbody>() != null)
                {
                    block.WakeUp();
                }
            }

            BlockDestructible[] dBlocks = mapRoot.GetComponentsInChildren<BlockDestructible>();

            foreach (var dBlock in dBlocks)
            {
                if (dBlock.GetComponent<Rigidbody>() != null)
                {
                    dBlock.WakeUp();
                }
            }

            TreasureBoxStatic[] treasures = mapRoot.GetComponentsInChildren<TreasureBoxStatic>();

            foreach (var treasure in treasures)
            {
                if (treasure.GetComponent<Rigidbody>() != null)
                {
                    treasure.WakeUp();
                }
            }
        }

        /// <summary>
        /// Restores a saved block. A dead block goes through base.Dead only, so this class's casts,
        /// treasure handshake and destroy effect do not run. A static treasure is recreated when
        /// the save says one existed, using the Enemy type to pick that prefab.
        /// </summary>
        public void ReLoadBattleInfo(SaveLoad.BlockRuntime runtime)
        {
            this.transform.position = (Vector3)runtime.position;

            if (runtime.isDead)
            {
                base.Dead();

                if (runtime.HasTreasureBoxStatic)
                {
                    this.CheckDropTreasure(Define.Battle.UnitType.Enemy);
                }

                if (this.gameObject.GetComponent<BoxCollider>() != null)
                {
                    this.gameObject.GetComponent<BoxCollider>().enabled = false;
                }

                Common.Singleton<MasterController>.Instance.battleData.detailData.break_object_keys.Add(this.gameObject.name);

                if (this.graphicController != null)
                {
                    this.graphicController.uiController.gameObject.SetActive(false);
                }

                this.AwakeObjects();

                this.gameObject.SetActive(false);
            }
            else
            {
                // A living block only gets hitPoints back; that value reaches the battle info and
                // HP bar only if InitData runs afterwards.
                this.hitPoints = runtime.hp;
            }
        }

        public void SynchronizeBattleInfo(SaveLoad.BlockRuntime runtime)
        {
            this.transform.position = (Vector3)runtime.position;

            // A remote break runs the full Dead, including effects and treasure, and skips the HP
            // copy.
            if (!this.isDead && runtime.isDead)
            {
                this.Dead();
                return;
            }

            if (this.isDead && !runtime.isDead)
            {
                this.Restore();
                // Passes runtime.hp to UpdateHitPoints, the same call ApplyDamage makes with a
                // negative amount.
                this.battleUnitInfo.UpdateHitPoints(runtime.hp);
            }

            this.hitPoints = runtime.hp;
        }

        #endregion
    }
}
