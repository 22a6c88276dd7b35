/*
 * Chest placed in the stage that drops its reward when a player touches it, with a two-step
 * hand-off in networked rooms. InitData resets the flags, registers the object and finds this
 * chest's colour entry by GameObject name; without an entry the chest is hidden. Offline, a touch
 * calls Dead at once. In a room, GetMineTreasure sets isTreasureGot, and Dead runs only after
 * ActivePlayerDead has also set isActivePlayerTreasureGot. Dead records the object key and counts
 * the broken box; ReLoadBattleInfo and SynchronizeBattleInfo apply saved runtime data.
 */
using System.Linq;
using App.Api.DomainModel;
using App.Api.EnumModel;
using App.Common;
using App.Manager;
using App.Define;
using App.Define.Battle;
using App.Scene.Battle.SaveLoad;
using UnityEngine;

namespace App.Scene.Battle.Stage
{
    public class TreasureBoxStatic : TreasureBox
    {
        [Header("高箱のキー")]
        public string stage_drop_info_key;

        private Rigidbody  rigidBodyRef;
        /// <summary>
        /// Guards both the trigger and Dead, so a chest is taken and counted only once until
        /// Restore.
        /// </summary>
        private bool       alreadyTaken;
        private bool       isTreasureGot;
        private bool       isActivePlayerTreasureGot;
        public int         object_id;

        public void InitData()
        {
            this.alreadyTaken = false;
            this.isTreasureGot = false;
            this.isActivePlayerTreasureGot = false;
            this.SetObjectId();

            // Matching uses object_name equal to the GameObject name, so the scene object's name
            // must match the server entry.
            treasureInfo = Singleton<MasterController>.Instance.battleData.preparationResponse.object_box_colors.FirstOrDefault(x => x.object_name == this.gameObject.name);

            if (treasureInfo != null)
            {
                SelectMaterial();
                this.treasureAnimator.Play("show");
            }
            else
            {
                // A hidden chest still continues below to fetch its Rigidbody and set gravity.
                this.gameObject.SetActive(false);
            }

            this.rigidBodyRef = GetComponent<Rigidbody>();
            SetGravity();
        }

        void OnTriggerEnter(Collider other)
        {
            if (other.tag == Tags.Player.StringValue() && this.alreadyTaken == false)
            {
                if (PhotonNetwork.inRoom)
                {
                    this.GetMineTreasure();
                }
                else
                {
                    this.Dead();
                }
            }
        }

        private void GetMineTreasure(UnitType unitType = UnitType.Player)
        {
            this.isTreasureGot = true;
            this.DeadEffect();

            // Only when the active player belongs to this client does it send the RPC and set the
            // second flag itself; otherwise that flag waits for ActivePlayerDead to be called.
            if (Singleton<MasterController>.Instance.unitsController.GetActivePlayer().IsMine)
            {
                // Sends the object id and unit type to all other clients in the room.
                Singleton<MasterController>.Instance.Photon.photonView.RPC("CheckMapObjectBreak", PhotonTargets.Others, new object[] { objectId, (int)unitType });
                this.ActivePlayerDead();
            }
            // Example: on the owning client both flags are true here and Dead runs; on another
            // client isActivePlayerTreasureGot is still false, so Dead waits.
            this.CheckDead();
        }

        public override void ActivePlayerDead(UnitType unitType = UnitType.Player)
        {
            this.isActivePlayerTreasureGot = true;
            this.CheckDead();
        }


        private void DeadEffect()
        {
            this.treasureAnimator.Play("destroy_temp");
        }

        private void CheckDead()
        {
            if (this.isTreasureGot && this.isActivePlayerTreasureGot)
            {
                this.Dead();
            }
        }

        public override void Dead(UnitType unitType = UnitType.Player)
        {
            if (this.alreadyTaken)
            {
                return;
            }

            // Offline touches reach here with isTreasureGot false and play the destroy animation,
            // while the networked path flies the reward to the UI.
            if (this.isTreasureGot == false)
            {
                this.treasureAnimator.Play("destroy");
            }
            else
            {
                this.GoToUITreasure();
            }

            base.Dead(unitType);
            // Set after base.Dead, so any later call returns at the top.
            this.alreadyTaken = true;

            Singleton<SoundManager>.Instance.PlayBattleSe(SEType.S1015BoxDrop, false);

            // The break is recorded only when InitData found colour info for this chest.
            if (this.treasureInfo != null)
            {
                Singleton<MasterController>.Instance.battleData.detailData.break_object_keys.Add(this.treasureInfo.object_name);
                Singleton<MasterController>.Instance.battleData.detailData.break_static_treasure_box_count++;
            }
        }

        public override void Restore()
        {
            base.Restore();
            this.alreadyTaken = false;
            gameObject.SetActive(true);
            this.treasureAnimator.Play("show");
        }

        private void SetGravity()
        {
            if (this.rigidBodyRef != null)
            {
                this.rigidBodyRef.useGravity = true;
            }
        }

        public void WakeUp()
        {
            if (rigidBodyRef.IsSleeping())
            {
                // Only a sleeping body at height 1 or above is woken; sleeping chests resting
                // lower stay asleep.
                if (transform.position.y >= 1)
                {
                    rigidBodyRef.WakeUp();
                }
            }
        }

        public void ReLoadBattleInfo(BlockRuntime runtime)
        {
            // A chest saved as dead is marked dead and taken without a sound and without recording
            // the break again.
            if (runtime.isDead)
            {
                base.Dead();
                this.treasureAnimator.Play("destroy");
                this.alreadyTaken = true;
            }
            else
            {
                this.transform.position = runtime.position;
            }
        }

        /// <summary>
        /// Only the position is copied; dead state is not applied here.
        /// </summary>
        public void SynchronizeBattleInfo(BlockRuntime runtime)
        {
            transform.position = runtime.position;
        }
    }
}
