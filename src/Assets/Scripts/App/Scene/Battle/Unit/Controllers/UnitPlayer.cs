/*
 * Drives one player character in battle, from setup through aiming, shooting, collision handling
 * and the end of its turn. InitData sets up the model, scale, stats, ray-caster and guide colours,
 * and InitMovementData resets movement. Update runs each frame only while a player action is under
 * way and the movement has not ended: it samples the ground, tracks being stuck and decides when
 * movement ends. Input goes TouchActionPlayer, then DragActionsPlayer to aim and preview the path,
 * then ReleaseActions to shoot or cancel. A special-skill shot waits for AfterCutInScene, which
 * calls PlayShot with the strength stored at release. The collision methods turn hits into damage,
 * skill effects, sounds and bounce counters kept on battleUnitInfo.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using App.Api.DomainModel;
using App.Api.EnumModel;
using App.Common;
using App.Data.Cache;
using App.Define;
using App.Define.Battle;
using App.Manager;
using App.Scene.Battle.Combat;
using App.Scene.Battle.Effect;
using App.Scene.Battle.SaveLoad;
using App.Scene.Battle.Stage;
using App.Scene.Battle.UI;
using App.Scene.Battle.UI.Tutorial;
using App.Scene.Battle.Unit.RayCast;
using App.Util;
using App.View.Control;
using UnityEngine;
using CharacterInfo = App.Api.DomainModel.CharacterInfo;

namespace App.Scene.Battle.Unit
{
    public sealed class UnitPlayer : UnitMovement
    {
        /// <summary>
        /// Upper limit for NumCollisionsEnemy under the enemy_bound special skill, so its power-up
        /// multiplier stops growing after ten hits.
        /// </summary>
        private const int MAX_POWER_UP_COLLITION_ENEMY = 10;

        /// <summary>
        /// Upper limit for NumCollisionsWall under the wall_bound special skill; each wall or block
        /// hit adds one until this count is reached.
        /// </summary>
        private const int MAX_POWER_UP_COLLITION_WALL  = 10;

        /// <summary>
        /// Full-scale pull length passed to the guide controller when it draws the aim path and
        /// guide line.
        /// </summary>
        private const float MAX_PULL_LENGTH            = 100f;

        #region パラメータ

        /// <summary>
        /// Owner id of this unit, compared with MonsumCache.Uid by IsMine.
        /// </summary>
        public string                            Uid { get; set; }

        private Vector3 previousMousePosition;

        /// <summary>
        /// Position at the end of the previous Update; an unchanged position means the unit is
        /// stuck.
        /// </summary>
        private Vector3 prevPostion;

        /// <summary>
        /// Position at the start of this unit's turn, saved by OnActivePlayer;
        /// TeleportToTurnInitPos returns the unit here when it leaves the map.
        /// </summary>
        private Vector3 turnInitPosition;

        /// <summary>
        /// Set by DoCameraZoomOut so the pull camera is applied once per aim, and cleared by
        /// HidePlayerUIElements.
        /// </summary>
        private bool alreadyCameraZoom;

        /// <summary>
        /// Copy of characterInfo.body_size, used to scale hit effects.
        /// </summary>
        private float bodySize;

        /// <summary>
        /// True while OnTriggerStay is pushing the unit out of an overlap; while it is set, Update
        /// does not end the movement.
        /// </summary>
        private bool isStaying;

        /// <summary>
        /// Picks how activeEffect follows the unit in Update and whether OnCharacterTurnOver fades
        /// it out or removes it at once.
        /// </summary>
        private bool moveFlg;

        /// <summary>
        /// Set by Update when the unit did not move in a frame; it stops the in-turn reposition in
        /// OnTriggerStay until OnActivePlayer clears it.
        /// </summary>
        private bool isFaildReposition;

        private EffectHitInfos effectHitInfos;

        /// <summary>
        /// Time of the last wall contact, used to throttle wall hit effects in ShowHitEffectWall.
        /// </summary>
        private float timePreviousHitWall;

        private MasterController masterController;

        /// <summary>
        /// Time.time of the last enemy contact that fired the contact special skill; used with
        /// enemyBoundHitCountOneFrame to thin out repeated hits in one frame.
        /// </summary>
        private float enemyBoundSbShotTime;

        /// <summary>
        /// Number of extra enemy contacts in the same frame as enemyBoundSbShotTime; reset to 0 on
        /// the first contact of a new frame.
        /// </summary>
        private int enemyBoundHitCountOneFrame;

        [Header("ガイドの色")]
        [SerializeField]
        private Color                            colorGuideReflectionHead;

        [SerializeField]
        private Color                            colorGuideReflectionBase;

        [SerializeField]
        private Color                            colorGuidePenetrationHead;

        [SerializeField]
        private Color                            colorGuidePenetrationBase;

        #endregion

        #region componets

        [SerializeField]
        private Transform                        model;

        [SerializeField]
        private Transform                        graphics;

        [SerializeField]
        private PlayerGraphicsController         _graphicController;
        public PlayerGraphicsController graphicController
        {
            get { return this._graphicController; }
        }
        /// <summary>
        /// Attack speed row matching the special skill's attack type; it stays null when the skill
        /// has neither a shot nor a contact part, and then its start sound is skipped.
        /// </summary>
        private AttackSpeedInfo attackSpeedInfoPlayerSP = null;
        /// <summary>
        /// Rows looked up by the keys "wall_bound" and "enemy_bound"; they supply the block and
        /// unit collision sound keys.
        /// </summary>
        private AttackSpeedInfo attackSpeedInfoWallBound = null;
        private AttackSpeedInfo attackSpeedInfoEnemyBound = null;
        private RaycastHit hit;
        #endregion

        #region unit base

        public BattlePlayerInfo                  battleUnitInfo { get; set; }

        public BattleCharacterInfo               BattleCharacterInfo { get; set; }

        public UserCharacterInfo                 userCharacterInfo { get; set; }

        public CharacterInfo                     characterInfo { get; set; }

        public PlayerUtils                       playerUtils { get; set; }

        public RayCastPlayer                     rayCastPlayer { get; set; }

        public Transform                         activeEffect { get; set; }

        public Transform                         soundEffect { get; set; }

        public float                             strengh_shot { get; set; }

        public Vector3                           directionReposition { get; set; }

        public bool                              isUIHidden { get; set; }

        public Vector3                           previousForward { get; set; }
        #endregion

        #region states

        public bool                              mapInitComplete { get; set; }

        public bool                              IsReady { get; set; }

        public Vector3                           PrevCollisionPos { get; set; }

        public Quaternion                        PrevCollisionRote { get; set; }

        /// <summary>
        /// Facing of the unit. When the collider does not rotate, only the model child turns;
        /// otherwise the root transform turns with it.
        /// </summary>
        public Vector3 PlayerForward
        {
            get { return !masterController.battleGameConfig.colliderRotates ? model.transform.forward : transform.forward; }

            set
            {
                if (!masterController.battleGameConfig.colliderRotates)
                {
                    model.transform.forward = value;
                }
                else
                {
                    transform.forward = value;
                }
            }
        }

        /// <summary>
        /// Transform that aiming rotates, chosen by the same colliderRotates rule as PlayerForward.
        /// </summary>
        public Transform PlayerTransformRotation
        {
            get { return !masterController.battleGameConfig.colliderRotates ? model : transform; }
        }

        public bool IsMine
        {
            get { return this.Uid == MonsumCache.Uid; }
        }

        /// <summary>
        /// Marks that this unit was already hit this turn; it limits blast-off and once-per-turn
        /// skills. OnActivePlayer clears it on every player.
        /// </summary>
        public bool IsCollisionPlayerThisTurn { get; set; }

        #endregion

        #region init

        /// <summary>
        /// Resets movement for a new placement. isMovementEnded is set to true so Update stays idle
        /// until OnActivePlayer starts the turn, and mapInitComplete is cleared so OnTriggerStay
        /// can push the unit out of overlaps along directionReposition.
        /// </summary>
        public void InitMovementData()
        {
            moveFlg = false;
            movementUnit.isMovementEnded = true;
            isStaying                    = false;
            mapInitComplete              = false;
            InitDataUnitMovement();
            directionReposition = masterController.characterReposition.GetRespositionDirCenter(transform.position);
        }

        /// <summary>
        /// Sets up the unit from server battle data. This must run before anything else, since it
        /// fetches masterController and builds battleUnitInfo, playerUtils and rayCastPlayer, which
        /// all other methods use.
        /// </summary>
        public void InitData(BattleCharacterInfo battleCharacterInfo, int battleId)
        {
            masterController = Singleton<MasterController>.Instance;
            // In multiplayer mode without a joined Photon room, the unit is given the local user's
            // id so IsMine is true for it.
            if (MultiPlayController.Instance.BattlePlayMode == BattlePlayMode.Multi && !PhotonNetwork.inRoom)
            {
                battleCharacterInfo.uid = MonsumCache.Uid;
            }
            this.battleId            = battleId;
            this.Uid                 = battleCharacterInfo.uid;
            this.BattleCharacterInfo = battleCharacterInfo;
            this.userCharacterInfo   = battleCharacterInfo.user_character_info;
            this.characterInfo       = userCharacterInfo.CharacterInfo;
            ModelUtil.InitCharacterModelStage(gameObject, userCharacterInfo.character_key, Vector3.one);
            this.unitAnimatorController = transform.GetComponentInChildren<UnitAnimationController>();
            this.unitAnimatorController.InitData(graphicController, characterInfo.GenderType);

            this.battleUnitInfo = new BattlePlayerInfo(this);
            this.playerUtils    = new PlayerUtils(this.characterInfo);

            // The collider is set before RayCastPlayer is built from this transform and the pierce
            // flag.
            SetMeshCollider(masterController.battleGameConfig.collidertypePlayer);
            rayCastPlayer = new RayCastPlayer(this.playerUtils.CanPierceEnemies(), transform);

            // Scale follows body size, and the unit is lifted by 0.45 per unit of size above 1: a
            // body_size of 1.5 raises it by 0.225, and a size of 1 leaves it in place.
            transform.localScale =  Vector3.one * this.characterInfo.body_size;
            transform.position   += Vector3.up * (this.characterInfo.body_size - 1f) * 0.45f;
            bodySize             =  this.characterInfo.body_size;
            this.effectHitInfos  =  new EffectHitInfos();

            InitGraphicsUI();
            // Must come after the transform is scaled and moved, because the reposition direction
            // is computed from the final position.
            InitMovementData();

            // The shot part of the special skill takes priority over the contact part.
            // Enumerable.First throws when nothing matches, so the static attack speed table must
            // hold an entry for the skill's attack type and for both bound keys.
            if (battleUnitInfo.specialSkillChecker.SpecialSkillInfo.SpecialSkillShot != null)
            {
                attackSpeedInfoPlayerSP = MonsumCache.StaticData.attack_speed_infos.First(x=>x.AttackType == battleUnitInfo.specialSkillChecker.SpecialSkillInfo.SpecialSkillShot.AttackType);
            }
            else if (battleUnitInfo.specialSkillChecker.SpecialSkillInfo.SpecialSkillContact != null)
            {
                attackSpeedInfoPlayerSP = MonsumCache.StaticData.attack_speed_infos.First(x => x.AttackType == battleUnitInfo.specialSkillChecker.SpecialSkillInfo.SpecialSkillContact.AttackType);
            }
            attackSpeedInfoWallBound = MonsumCache.StaticData.attack_speed_infos.First(x => x.key == "wall_bound");
            attackSpeedInfoEnemyBound = MonsumCache.StaticData.attack_speed_infos.First(x => x.key == "enemy_bound");
            this.graphicController.GuideController.SetArrowMaterial(characterInfo.CollisionType);
            this.timePreviousHitWall = 0f;

            // Debug path drawing: the stage creator registers the renderer with its tool, while
            // battle starts a one-point line.
            if (masterController.IsShowLineRenderer)
            {
                if (masterController.IsStageCreatorScene())
                {
                    masterController.configStageTool.AddLineRender(this);
                }
                else
                {
                    ShowLineRenderer(new []{Vector3.zero});
                }
            }
        }

        #endregion

        #region event

        /// <summary>
        /// Per-frame work while this unit's action is running; otherwise it returns at once.
        /// </summary>
        private void Update()
        {
            if (!masterController.turnsController.StartActionPlayer || movementUnit.isMovementEnded)
            {
                return;
            }
            OnUpdate();
            
            #region Collisions

            // The first frame of a running action ends the setup phase, so OnTriggerStay moves on
            // from pushing along directionReposition to stepping back along the path.
            if (!mapInitComplete)
            {
                mapInitComplete = true;
            }

            // Every fourth frame while moving, the animation speed is synced, floor friction is
            // applied through SetGroundInfo, and a missing floor sends the unit back to its turn
            // start.
            if (movementUnit.isMoving && Time.frameCount % 4 == 0)
            {
                this.unitAnimatorController.SetSpeed(this.movementUnit.currentSpeed);
                SetGroundInfo();
                if (!IsThereGround())
                {
                    OnCharacterOutOfMap();
                }
            }

            // 移動しない場合の処理
            if (this.transform.position == this.prevPostion)
            {
                this.isStaying           = false;
                this.isFaildReposition   = true;
            }
            
            // Movement ends only after the path is done and no overlap push is in progress.
            if (movementUnit.isMovementComplete && !isStaying)
            {
                movementUnit.isMovementEnded = true;
            }

            #endregion

            // During a shot the effect follows the unit fully; otherwise it stays on the ground at
            // height 0.1 under the unit.
            if (activeEffect != null)
            {
                if (moveFlg)
                {
                    activeEffect.position = transform.position;
                }
                else
                {
                    activeEffect.position = new Vector3(transform.position.x, 0.1f, transform.position.z);
                }
            }

            // Saved last, so the stuck check above compares against the previous frame's position.
            prevPostion = transform.position;
        }

        /// <summary>
        /// Pushes the unit out of an enemy, wall, destructible block or end wall once its path is
        /// complete. It does nothing while the special-skill guide is shown.
        /// </summary>
        private void OnTriggerStay(Collider other)
        {
            if (!movementUnit.isMovementComplete || graphicController.isShowingSPGuide || !IsCollidingWith(other))
            {
                return;
            }

            ///初回AutoRepositionX軸調整
            if (!mapInitComplete)
            {
                this.isStaying               = true;
                movementUnit.isMovementEnded = false;
                transform.position           += directionReposition * Time.deltaTime * 4f;
            }
            else if (IsActivePlayer() && Singleton<MasterController>.Instance.turnsController.StartActionPlayer && !isFaildReposition)
            {
                this.isStaying = true;
                movementUnit.isMovementEnded = false;
                movementUnit.distanceMoved -= Time.deltaTime * 4f;
                movementUnit.UpdateDistanceMoved -= Time.deltaTime * 4f;
                movementUnit.percentageMov = movementUnit.distanceMoved / movementUnit.distance;

                var percentagePerEntireReposition = (movementUnit.percentageMov - movementUnit.UpdatePercentageMov) / (1 - movementUnit.UpdatePercentageMov);
                transform.position = movementUnit.pathMovement.GetPositionPath(percentagePerEntireReposition);
            }
        }

        /// <summary>
        /// Clears the staying flag one frame late. Unity runs trigger callbacks before Update, so
        /// the Update in the same frame still sees isStaying and does not end the movement while
        /// the unit is leaving an overlap.
        /// </summary>
        private IEnumerator OnTriggerExit(Collider other)
        {
            if (!movementUnit.isMovementComplete)
            {
                yield break;
            }

            yield return new WaitForEndOfFrame();

            if (isStaying)
            {
                this.isStaying = false;
            }
        }

        /// <summary>
        /// Checks the precomputed hit list against the distance moved since the last path update.
        /// </summary>
        protected override void CheckCollisions()
        {
            rayCastPlayer.hitMovementList.CheckPosibleHit(movementUnit.UpdateDistanceMoved);
        }

        #endregion

        #region collision

        /// <summary>
        /// Handles this unit striking another player. It applies only when this unit is the active
        /// player and the target is not, so the two units' callbacks do not both act.
        /// </summary>
        public void ColliderPlayer(Collider other, Vector3 direction)
        {
            if (!IsActivePlayer())
            {
                return;
            }

            UnitPlayer playerTarget = other.GetComponent<UnitPlayer>();

            if (playerTarget.IsActivePlayer())
            {
                return;
            }

            // Collision battle skills are handed to the struck ally on every contact; blast-off,
            // however, launches a given ally only once per turn, using the active unit's remaining
            // distance.
            battleUnitInfo.AddCollisionBattleSkills(playerTarget.battleUnitInfo);

            if (!playerTarget.IsCollisionPlayerThisTurn)
            {
                playerTarget.IsCollisionPlayerThisTurn = true;
                if (battleUnitInfo.battleSkillChecker.HasActiveBattleSkill(BattleSkillType.blast_off)) {
                    playerTarget.BlastOff(direction, movementUnit.DistanceRemain);
                }
            }
            if(playerTarget.battleUnitInfo.comboSkillChecker != null)
            {
                playerTarget.battleUnitInfo.comboSkillChecker.CheckComboSkill(PlayerForward);
            }
        }

        /// <summary>
        /// Handles a hit on an enemy: contact special skills, collision battle skills, back-hit
        /// detection, damage by the selected mode, break points, the hit effect and sound, and
        /// finally marking the enemy as hit this turn.
        /// </summary>
        public void CollideEnemy(Collider other)
        {
            if (masterController.IsTutorialStage)
            {
                Singleton<TutorialController>.Instance.enemyCollided = true;
            }
            UnitEnemy enemyTarget             = other.GetComponent<UnitEnemy>();
            this.battleUnitInfo.lastEnemyHit = enemyTarget;

            if (battleUnitInfo.HasContactSpecialSkill())
            {
                // Without enemy_bound, the contact skill fires on the first contact in a frame and
                // then on every third extra contact in that frame. Contacts 1, 4 and 7 in one
                // frame fire; contacts 2, 3, 5 and 6 do not.
                if (!battleUnitInfo.IsSpecialSkillSelected(BehaviourType.enemy_bound))
                {
                    enemyBoundHitCountOneFrame = enemyBoundSbShotTime == Time.time ? enemyBoundHitCountOneFrame + 1 : 0;
                    if (enemyBoundSbShotTime != Time.time || enemyBoundHitCountOneFrame % 3 == 0)
                    {
                        StartCoroutine(battleUnitInfo.specialSkillChecker.ApplyContactSpecialSkill(other));
                        enemyBoundSbShotTime = Time.time;
                    }
                }

                // A general contact skill that carries a delay battle skill adds that skill,
                // already selected, to an enemy only on its first hit this turn.
                if (battleUnitInfo.IsSpecialSkillSelected(BehaviourType.general) && battleUnitInfo.specialSkillChecker.SpecialSkillInfo.SpecialSkillContact.HasBattleSkills)
                {
                    IEnumerable<BattleSkillInfo> bs = battleUnitInfo.specialSkillChecker.SpecialSkillInfo.SpecialSkillContact.BattleSkillListInfo.BattleSkillInfos;
                    if (!enemyTarget.IsCollisionPlayerThisTurn)
                    {
                        if (bs.Any(x => x.BattleSkillType == BattleSkillType.delay))
                        {
                            var battleSkillInfo = bs.First(x => x.BattleSkillType == BattleSkillType.delay);
                            var combatBattleSkillInfo = new CombatBattleSkillInfo(battleSkillInfo, false, false, false);
                            combatBattleSkillInfo.isSelected = true;
                            battleUnitInfo.AddCollisionBattleSkill(enemyTarget.battleUnitInfo, combatBattleSkillInfo);
                        }
                    }
                }
            }

            // Collision skills are added on every hit while a delay skill is active; otherwise
            // only on the enemy's first hit this turn.
            if (!this.IsOneTimeInTurnApplySkill() || !enemyTarget.IsCollisionPlayerThisTurn)
            {
                this.battleUnitInfo.AddCollisionBattleSkills(enemyTarget.battleUnitInfo);
            }

            // The back-hit result is stored on both sides so attacker and defender damage logic
            // see the same value.
            battleUnitInfo.IsBackHit              = IsBackHit(110f, other.transform);
            enemyTarget.battleUnitInfo.IsBackHit = battleUnitInfo.IsBackHit;
            int damage = 0;
            // enemy_bound: each enemy hit adds one to the counter, up to ten, with a power-up
            // effect, and damage is scaled by damage_value to the power of the count. With
            // damage_value 1.2 and three hits the multiplier is 1.728.
            if(battleUnitInfo.IsSpecialSkillSelected(BehaviourType.enemy_bound))
            {
                if (battleUnitInfo.specialSkillChecker.NumCollisionsEnemy < MAX_POWER_UP_COLLITION_ENEMY)
                {
                    EffectManager.Instance.Spawn("power_up", this.graphicController.unitEffects.top.position,this.graphicController.unitEffects.top, 1f, AttributeType.none, "pool_effects");
                    battleUnitInfo.specialSkillChecker.NumCollisionsEnemy += 1;
                }

                var powerMultiplierPerCollision = Mathf.Pow(battleUnitInfo.specialSkillChecker.SpecialSkillInfo.SpecialSkillContact.damage_value,battleUnitInfo.specialSkillChecker.NumCollisionsEnemy);
                damage = battleUnitInfo.CalculateDamage(enemyTarget.battleUnitInfo,
                                                        battleUnitInfo.specialSkillChecker.SpecialSkillInfo.SpecialSkillContact.DamageFormulaType,
                                                        battleUnitInfo.specialSkillChecker.SpecialSkillInfo.SpecialSkillContact.AttributeType,
                                                        powerMultiplierPerCollision);
            }
            else if (battleUnitInfo.IsSpecialSkillSelected(BehaviourType.wall_bound))
            {
                EffectManager.Instance.Spawn("power_up", this.graphicController.unitEffects.top.position, this.graphicController.unitEffects.top, 1f, AttributeType.none, "pool_effects");
                var powerMultiplierPerCollision = 0f;
                if (battleUnitInfo.specialSkillChecker.NumCollisionsWall == 0)
                {
                    powerMultiplierPerCollision = 1;
                }
                else
                {
                    powerMultiplierPerCollision = Mathf.Pow(this.battleUnitInfo.specialSkillChecker.SpecialSkillInfo.SpecialSkillContact.damage_value, this.battleUnitInfo.specialSkillChecker.NumCollisionsWall);
                }
                damage = this.battleUnitInfo.CalculateDamage(enemyTarget.battleUnitInfo, 
                                                            this.battleUnitInfo.specialSkillChecker.SpecialSkillInfo.SpecialSkillContact.DamageFormulaType, 
                                                            this.battleUnitInfo.specialSkillChecker.SpecialSkillInfo.SpecialSkillContact.AttributeType,
                                                            powerMultiplierPerCollision);
            }
            else
            {
                // A normal hit takes its attribute from the selected battle skill, or none, and
                // uses no multiplier.
                var attribute = battleUnitInfo.IsSelectBattleSkill ? battleUnitInfo.SelectedBattleSkill.battleSkillInfo.AttributeType : AttributeType.none;
                damage = battleUnitInfo.CalculateDamage(enemyTarget.battleUnitInfo, DamageFormulaType.none, attribute, 0, AttackSourceType.normal);
            }

            var enemyInfo = enemyTarget.battleUnitInfo.EnemyModeInfo;
            enemyInfo.CalculatePoint(battleUnitInfo.battlePlayerInfo.ActiveDamageType, battleUnitInfo.abilitiesChecker.AttackAbilityAttributeTypeList());

            // Read after CalculateDamage, so it reflects this hit's overkill and picks the heavier
            // hit effect.
            var overkillDamage = enemyTarget.battleUnitInfo.damageInfo.overKillDamage > 0;

            // The effect and enemy_bound sound play only when the enemy is ready for its damage
            // interval, but the damage below is applied on every contact.
            if (enemyTarget.IsIntervalDamageAction())
            {
                ShowHitEffect(enemyTarget.graphicController.unitEffects.center.position, overkillDamage, enemyTarget.transform.name);
                if (attackSpeedInfoEnemyBound != null && attackSpeedInfoEnemyBound.unit_collision_sound_key != string.Empty && battleUnitInfo.SpecialSkillSelected() && battleUnitInfo.specialSkillChecker.SpecialSkillInfo.BehaviourType == BehaviourType.enemy_bound)
                {
                    Singleton<SoundManager>.Instance.PlayBattleSe(attackSpeedInfoEnemyBound.unit_collision_sound_key);
                }
            }

            enemyTarget.Damage(damage, DamageColor.Normal);
            var breakbar = masterController.battleUIController.breakBar;
            // The break bar is refreshed only when it is visible and the enemy has a break gauge.
            if (breakbar.gameObject.activeSelf && enemyInfo.HasBreak)
            {
                masterController.battleUIController.breakBar.SetValueBar();
            }

            enemyTarget.IsCollisionPlayerThisTurn = true;
        }

        /// <summary>
        /// Damages a destructible block. An object with the destructible tag but no
        /// BlockDestructible component is simply destroyed.
        /// </summary>
        public void ColliderDestrutibleBlock(Collider other)
        {
            BlockDestructible destructible = other.GetComponent<BlockDestructible>();

            if (destructible == null)
            {
                if (other.gameObject != null) Destroy(other.gameObject);
                return;
            }
            var attributetype = AttributeType.none;

            // A wall_bound bounce below the cap adds to the counter and gives this hit the skill's
            // attribute; otherwise the block takes neutral damage.
            if (this.battleUnitInfo.IsSpecialSkillSelected(BehaviourType.wall_bound) && this.battleUnitInfo.specialSkillChecker.NumCollisionsWall < MAX_POWER_UP_COLLITION_WALL)
            {
                this.battleUnitInfo.specialSkillChecker.NumCollisionsWall += 1;
                attributetype = battleUnitInfo.specialSkillChecker.SpecialSkillInfo.SpecialSkillContact.AttributeType;
            }
            int damage = battleUnitInfo.CalculateDamage(destructible.battleUnitInfo, DamageFormulaType.none, attributetype, 0, AttackSourceType.normal);
            destructible.Damage(battleUnitInfo, damage);
            ShowHitEffectWallDestructible(destructible.transform.position);
        }

        /// <summary>
        /// Static blocks take no damage; they only add a wall_bound bounce, up to the cap, and play
        /// the wall-bound sound when the sound key is set.
        /// </summary>
        public void CollideStaticBlock(Collider other)
        {
            if (this.battleUnitInfo.IsSpecialSkillSelected(BehaviourType.wall_bound) && this.battleUnitInfo.specialSkillChecker.NumCollisionsWall < MAX_POWER_UP_COLLITION_WALL)
            {
                this.battleUnitInfo.specialSkillChecker.NumCollisionsWall += 1;
            }
            if (attackSpeedInfoWallBound != null && attackSpeedInfoWallBound.block_collision_sound_key != string.Empty && battleUnitInfo.SpecialSkillSelected() && battleUnitInfo.specialSkillChecker.SpecialSkillInfo.BehaviourType == BehaviourType.wall_bound)
            {
                Singleton<SoundManager>.Instance.PlayBattleSe(attackSpeedInfoWallBound.block_collision_sound_key);
            }
        }

        /// <summary>
        /// The end wall shows a wall-hit effect placed from its BoxCollider, then counts bounces
        /// and plays the sound the same way as static blocks.
        /// </summary>
        public void CollideEndWall(Collider other)
        {
            ShowHitEffectWall(other.GetComponent<BoxCollider>());
            
            if (this.battleUnitInfo.IsSpecialSkillSelected(BehaviourType.wall_bound) && this.battleUnitInfo.specialSkillChecker.NumCollisionsWall < MAX_POWER_UP_COLLITION_WALL)
            {
                this.battleUnitInfo.specialSkillChecker.NumCollisionsWall += 1;
            }

            if (attackSpeedInfoWallBound != null && attackSpeedInfoWallBound.block_collision_sound_key != string.Empty && battleUnitInfo.SpecialSkillSelected() && battleUnitInfo.specialSkillChecker.SpecialSkillInfo.BehaviourType == BehaviourType.wall_bound)
            {
                Singleton<SoundManager>.Instance.PlayBattleSe(attackSpeedInfoWallBound.block_collision_sound_key);
            }
        }

        #endregion

        #region actions

        /// <summary>
        /// Makes this unit the acting player. Every player, this one included, is first reset to a
        /// finished, unstaying, unhit state; then this unit's movement is reopened, so the order of
        /// the two steps matters.
        /// </summary>
        public void OnActivePlayer()
        {
            this.turnInitPosition = transform.position;
            masterController.unitsController.players.ForEach(
                x =>
                {
                    x.isStaying                    = false;
                    x.movementUnit.isMovementEnded = true;
                    x.isFaildReposition              = false;
                    x.IsCollisionPlayerThisTurn    = false;
                });
            movementUnit.isMovementEnded = false;
        }

        /// <summary>
        /// Wraps up this unit's turn: restores the Player layer after a special skill, sends the
        /// unit back to its start if it ended off the ground, removes the active effect, clears
        /// hit-effect bookkeeping, computes hate for the active player, and resets damage tracking
        /// on every player.
        /// </summary>
        public void OnCharacterTurnOver()
        {
            if (battleUnitInfo.SpecialSkillSelected())
            {
                SetLayer(Layers.Player.StringValue());
                masterController.battleBackUIController.ShowSlingMask(false);
            }
            if (!IsThereGround())
            {
                OnCharacterOutOfMap();
            }
            // After a shot the effect fades out over half a second; otherwise it is removed at
            // once.
            if (moveFlg)
            {
                StartCoroutine(FadeOutSPEffect(0.5f));
            }
            else
            {
                SetActiveSPActiveEffect(false);
            }
            this.effectHitInfos.Clear();

            masterController.battleUIController.HideUIPull(false);

            masterController.unitsController.players.ForEach(x =>
            {
                if (x == masterController.unitsController.GetActivePlayer())
                {
                    x.battleUnitInfo.CalculateHate();                    
                }

                x.battleUnitInfo.objectsDealDamage.ResetDamage();
                x.battleUnitInfo.damageInfo.Reset();                
            });

            if (masterController.IsShowLineRenderer)
            {
                LineRenderer lineRenderer = gameObject.GetComponent<LineRenderer>();
                lineRenderer.SetVertexCount(0);
            }
        }

        /// <summary>
        /// Fades the active effect's particles in ten steps of time/10 seconds. The start alpha is
        /// read on step 0, and step i sets alpha a-0.1*i: from 1.0 it goes 1.0, 0.9 and so on to
        /// 0.1. After the effect is removed, the original alphas are put back on the same particle
        /// systems.
        /// </summary>
        private IEnumerator FadeOutSPEffect(float time = 0.5f)
        {
            if (activeEffect != null)
            {
                var particles = activeEffect.GetComponentsInChildren<ParticleSystem>();
                var    color = new Color();
                var    alpha = new float[particles.Length];
                for (var i = 0; i < 10; i++)
                {
                    for (var x = 0; x < particles.Length; x++)
                    {
                        color = particles[x].startColor;
                        if (i == 0)
                        {
                            alpha[x] = color.a;
                        }
                        color.a = 0.1f * (10f * alpha[x] - i);
                        particles[x].startColor = color;
                    }
                    yield return new WaitForSeconds(time / 10f);
                }

                SetActiveSPActiveEffect(false);
                for (var x = 0; x < particles.Length; x++)
                {
                    color   = particles[x].startColor;
                    color.a = alpha[x];
                    particles[x].startColor = color;
                }
            }
        }

        public void OnCharacterOutOfMap()
        {
            TeleportToTurnInitPos();
        }

        /// <summary>
        /// Start of an aim, before DragActionsPlayer and ReleaseActions.
        /// </summary>
        public void TouchActionPlayer()
        {
            ShowPlayerUIElements();
        }

        /// <summary>
        /// Aims the unit from a drag and previews the shot. The 2D drag vector is laid on the XZ
        /// plane and turned by the camera yaw, mirrored and turned a further 180 degrees when the
        /// camera is not on the bottom side. A strength of zero or less hides the guides.
        /// </summary>
        public void DragActionsPlayer(Vector3 direction, float strength, bool isSpecialForward = false, float dragDistance = 0f, bool isDragEnd = false)
        {
            if (masterController.cameraController.bottomSide)
            {
                PlayerTransformRotation.LookAt(transform.position + new Vector3(direction.x, 0f, direction.y));
                PlayerTransformRotation.rotation *= Quaternion.Euler(0f, Singleton<MasterController>.Instance.battleCamera.transform.eulerAngles.y, 0f);
            }
            else
            {
                PlayerTransformRotation.LookAt(transform.position - new Vector3(direction.x, 0f, direction.y));
                PlayerTransformRotation.rotation *= Quaternion.Euler(0f, Singleton<MasterController>.Instance.battleCamera.transform.eulerAngles.y + 180f, 0f);
            }
            graphics.rotation = PlayerTransformRotation.rotation;
            
            if (strength <= 0)
            {
                graphicController.ShowPullGuide(false);
                graphicController.HideSpecialSkillGuide();
            }
            else
            {
                DoCameraZoomOut();
                // Shot distance is strength times locomotion: a strength of 50 with Locomotion 2
                // gives a path of 100.
                movementUnit.distance = strength * userCharacterInfo.Locomotion;
                // A special skill that stops at a guide shows only its own guide, driven by
                // strength, instead of the ray-cast path.
                if (battleUnitInfo.IsStopGuideSpecialSkill())
                {
                    battleUnitInfo.specialSkillChecker.CheckShowGuideSpecialSkill(strength);
                }
                else
                {
                    // A special forward, used by replayed shots, makes the ray cast follow the
                    // given direction instead of the transform.
                    if (isSpecialForward)
                    {
                        rayCastPlayer.specialForward = direction;
                    }
                    else
                    {
                        rayCastPlayer.specialForward = Vector3.zero;
                    }

                    rayCastPlayer.CalculatePath(transform, movementUnit.distance);
                    
                    // At drag end only the path is computed, with no guide redrawn; that path is
                    // what PlayShot uses.
                    if (!isDragEnd)
                    {
                        if (masterController.IsShowLineRenderer)
                        {
                            rayCastPlayer.CalculatePath(transform, movementUnit.distance);
                            ShowLineRenderer(rayCastPlayer.CastPathToArray());
                        }
                        else
                        {
                            graphicController.ShowPullGuide(true, strength);
                        }

                        graphicController.GuideController.ShowPath(strength, MAX_PULL_LENGTH);

                        if (battleUnitInfo.abilitiesChecker.HasAbility(SubAbilityGroupType.show_guide_line))
                        {
                            graphicController.GuideController.ShowGuideLine(rayCastPlayer, MAX_PULL_LENGTH, battleUnitInfo.GetActiveAbilityInfo(SubAbilityGroupType.show_guide_line).fixed_value);
                            graphicController.GuideController.ShowArrowGuideLine(false);
                        }
                        else
                        {
                            graphicController.GuideController.ShowArrowGuideLine(true);
                        }
                    }

                    Singleton<MasterController>.Instance.cameraController.ZoomPull(dragDistance);
                }                
            }
        }

        /// <summary>
        /// Commits or cancels the aimed shot and returns true when the unit starts moving. The
        /// strength is stored first because a special-skill shot is played later by
        /// AfterCutInScene. The local moveFlg hides the field of the same name, which PlayShot and
        /// BlastOff set themselves.
        /// </summary>
        public bool ReleaseActions(float strengh_shot, bool saveShotInfo = true, bool isPlayCanselSE = true)
        {
            this.strengh_shot = strengh_shot;

            // Shot info is saved only in the battle scene and when asked, so replays that pass
            // false do not overwrite what they are loading.
            if (masterController.IsBattleScene())
            {
                if (saveShotInfo && masterController.saveLoadStageRuntime.stageInfoRuntime != null)
                {
                    masterController.saveLoadStageRuntime.stageInfoRuntime.SaveShotInfo();
                }
            }
            var moveFlg = false;

            if (strengh_shot > 0)
            {
                Singleton<BlockTouchController>.Instance.CancelInvokeMethod();

                if (battleUnitInfo.SpecialSkillSelected())
                {
                    masterController.battleData.detailData.usedBattleSkillThisTurn = true;
                    // A release special skill whose stop guide sits in a bad position is cancelled
                    // like an empty pull.
                    if (battleUnitInfo.HasReleaseSpecialSkill() && battleUnitInfo.IsStopGuideSpecialSkill() && battleUnitInfo.IsGuideSpeciallBadPosition())
                    {
                        moveFlg = CancelShot(isPlayCanselSE);
                    }
                    else
                    {
                        // A special skill only starts its cut-in animation here and stops the
                        // looping set sound; the movement itself begins in AfterCutInScene.
                        masterController.battleUIController.battleUIMenusManager.ShowSpAnimation(true, this.userCharacterInfo.character_key, characterInfo.SpecialSkillInfo.name);
                        if (masterController.IsTutorialStage)
                        {
                            Singleton<TutorialController>.Instance.playerPulled = true;

                        }

                        StopSound();
                        moveFlg = true;
                    }
                }
                else
                {
                    if (masterController.IsTutorialStage)
                    {
                        Singleton<TutorialController>.Instance.playerPulled = true;

                    }
                    masterController.battleData.detailData.usedBattleSkillThisTurn = false;
                    Singleton<SoundManager>.Instance.PlayBattleSe(SEType.S1003CharaShot);
                    moveFlg = PlayShot(strengh_shot);
                }
                // The active player's thinking state is kept only when no movement started; a
                // started move also stops the turn timer.
                Singleton<MasterController>.Instance.battleUIController.GetActivePlayer().IsThinking = !moveFlg;
                if (moveFlg)
                {
                    Singleton<MasterController>.Instance.unitsController.SetCountTurnTimeCoroutine(false);
                }
            }
            else
            {
                moveFlg = CancelShot(isPlayCanselSE);
            }
            return moveFlg;
        }

        /// <summary>
        /// Starts the shot along the ray-cast path, unless the special skill uses a stopped guide,
        /// and then runs the turn bookkeeping: it begins the action, hides the aim UI, updates
        /// skill use counts, adds release battle skills and starts the forced-next-turn coroutine.
        /// It returns true in every case.
        /// </summary>
        private bool PlayShot(float strengh_shot)
        {
            SetGroundInfo();

            this.battleUnitInfo.hateChecker.Reset();

            if (!battleUnitInfo.IsStopGuideSpecialSkill())
            {
                rayCastPlayer.CalculatePath(transform, movementUnit.distance);
                movementUnit.CompleteCalculationPath(
                    transform,
                    rayCastPlayer.CastPathToArray());
                movementUnit.movingSpeed = movementUnit.speed;
                movementUnit.InitMovement();
                movementUnit.PlayMovement(true, false);
                this.previousForward = this.PlayerForward;

                // For a special skill, the set effect is replaced by a burst effect that follows
                // the unit's transform; IsReady is left to AfterCutInScene.
                if(this.battleUnitInfo.SpecialSkillSelected())
                {
                    EffectManager.Instance.Despawn(activeEffect, "pool_effects");
                    this.activeEffect = EffectManager.Instance.Spawn("chara_burst", this.transform.position, 1f, AttributeType.none, "pool_effects");
                    this.activeEffect.GetComponent<RotateParticle>().TargetTf = this.transform;
                }
                else
                {
                    // A normal shot gets a trail effect that fades over half a second, and the
                    // unit is ready at once.
                    this.activeEffect = EffectManager.Instance.Spawn("trajectory_light", this.transform.position, 1f, AttributeType.none, "pool_effects");
                    StartCoroutine(NormalShotDpan());
                    IsReady = true;
                }

                moveFlg = true;
            }

            masterController.turnsController.StartActionPlayer = true;
            HidePlayerUIElements(false);

            battleUnitInfo.UpdateUseTimesBattleSkills();
            masterController.battleUIController.FooterTopController.SkillsController.UpdateUIAfterPull();

            battleUnitInfo.AddReleaseBattleSkills();
            if (battleUnitInfo.SpecialSkillSelected() && battleUnitInfo.specialSkillChecker.SpecialSkillInfo.BehaviourType == BehaviourType.multistage_hit)
            {
                if (attackSpeedInfoPlayerSP != null && attackSpeedInfoPlayerSP.start_sound_key != string.Empty)
                {
                    Singleton<SoundManager>.Instance.PlayBattleSe(attackSpeedInfoPlayerSP.start_sound_key);
                }
            }
            StartCoroutine(masterController.turnsController.ForcedNextTurn());
            return true;
        }

        /// <summary>
        /// Launches this unit when another player with blast-off hits it. The distance is at least
        /// 10, so a remaining distance of 4 still launches 10 units. It aims like DragActionsPlayer
        /// and moves like PlayShot, but it does no turn bookkeeping and does not touch
        /// StartActionPlayer.
        /// </summary>
        public void BlastOff(Vector3 direction, float strength, bool showDebugLine = false)
        {
            strengh_shot = Mathf.Max(strength, 10f);
            PlayerForward             = direction;
            if (masterController.cameraController.bottomSide)
            {
                PlayerTransformRotation.LookAt(transform.position + new Vector3(direction.x, 0f, direction.y));
                PlayerTransformRotation.rotation *= Quaternion.Euler(0f, Singleton<MasterController>.Instance.battleCamera.transform.eulerAngles.y, 0f);
            }
            else
            {
                PlayerTransformRotation.LookAt(transform.position - new Vector3(direction.x, 0f, direction.y));
                PlayerTransformRotation.rotation *= Quaternion.Euler(0f, Singleton<MasterController>.Instance.battleCamera.transform.eulerAngles.y + 180f, 0f);
            }
            graphics.rotation = PlayerTransformRotation.rotation;
            
            movementUnit.distance        = strengh_shot;
            rayCastPlayer.specialForward = direction;

            if (showDebugLine && masterController.IsShowLineRenderer)
            {
                rayCastPlayer.CalculatePath(transform, movementUnit.distance);
                ShowLineRenderer(rayCastPlayer.CastPathToArray());
            }

            // Friction is sampled before the path is computed; SetGroundInfo may itself rebuild
            // the path through UpdateFriction, and the path here replaces it.
            SetGroundInfo();
            rayCastPlayer.CalculatePath(transform, movementUnit.distance);

            movementUnit.CompleteCalculationPath(
                transform,
                rayCastPlayer.CastPathToArray());
            movementUnit.movingSpeed = movementUnit.speed;
            movementUnit.InitMovement();
            movementUnit.PlayMovement(true, false);
            
            movementUnit.isMovementEnded = false;
            this.previousForward         = this.PlayerForward;
            this.activeEffect            = EffectManager.Instance.Spawn("trajectory_light", this.transform.position, 1f, AttributeType.none, "pool_effects");
            StartCoroutine(NormalShotDpan());
            IsReady = true;
            moveFlg = true;
        }

        private IEnumerator NormalShotDpan()
        {
            yield return StartCoroutine(FadeOutSPEffect(0.5f));
        }

        /// <summary>
        /// Returns the aim to its idle state and always returns false, which callers use as the
        /// moved result.
        /// </summary>
        public bool CancelShot(bool isPlaySe = true)
        {
            HidePlayerUIElements(true);
            movementUnit.InitValues(unitAnimatorController);
            if (isPlaySe)
            {
                Singleton<SoundManager>.Instance.PlayBattleSe(SEType.S0003Cancel);
            }
            Singleton<MasterController>.Instance.battleUIController.ShowCameraAndSkillButtons();
            return false;
        }

        /// <summary>
        /// True when the ground layer lies within 3 units straight below the unit.
        /// </summary>
        public bool IsThereGround()
        {
            var ray = new Ray(transform.position, -transform.up);

            if (Physics.Raycast(ray, 3f, LayerConst.groundLayerMask))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Tags that the overlap push in OnTriggerStay reacts to; other players are not among them.
        /// </summary>
        private bool IsCollidingWith(Collider other)
        {
            var tagObject = other.tag;

            if (tagObject == BattleConstants.ENEMY_TAG ||
                tagObject == BattleConstants.WALL_TAG ||
                tagObject == BattleConstants.WALL_DESTRUCTIBLE_TAG ||
                tagObject == BattleConstants.END_WALL_TAG)
            {
                return true;
            }

            return false;
        }

        #endregion

        #region UI

        /// <summary>
        /// Shows the aim UI only when it is hidden, so repeated touches do nothing.
        /// </summary>
        private void ShowPlayerUIElements()
        {
            if (!isUIHidden)
            {
                return;
            }

            masterController.battleUIController.HideUIPull(true);
            graphicController.HideUIDuringPulling();


            if (!battleUnitInfo.IsStopGuideSpecialSkill())
            {
                SetColorGuide();
            }

            this.isUIHidden = false;
        }

        private void SetColorGuide()
        {
            if (characterInfo.CollisionType == CollisionType.reflection)
            {
                graphicController.GuideController.SetColor(characterInfo.CollisionType, colorGuideReflectionBase, colorGuideReflectionHead);
            }
            else
            {
                graphicController.GuideController.SetColor(characterInfo.CollisionType, colorGuidePenetrationBase, colorGuidePenetrationHead);
            }
        }

        /// <summary>
        /// Hides the aim UI once, guarded by isUIHidden. Passing true means the shot was cancelled,
        /// which resets the camera and shows the cancel UI; false means the unit is moving.
        /// Resetting alreadyCameraZoom lets the next aim zoom out again.
        /// </summary>
        private void HidePlayerUIElements(bool cancelMovement)
        {
            if (isUIHidden)
            {
                return;
            }

            if (cancelMovement)
            {
                if (masterController.cameraController.IsCameraPullPosition())
                {
                    masterController.cameraController.SetCameraPosition();
                }
                else
                {
                    masterController.cameraController.SetCameraRotatePosition();
                }
            }

            this.alreadyCameraZoom = false;
            this.isUIHidden        = true;

            if (!battleUnitInfo.IsStopGuideSpecialSkill())
            {
                graphicController.GuideController.ClearGuideLine();
            }
            else
            {
                graphicController.HideSpecialSkillGuide();
            }

            if (cancelMovement)
            {
                graphicController.ShowUICancel();
                masterController.battleUIController.HideUIPull(false);
            }
            else
            {
                graphicController.HideUIDuringMovement();
            }

            masterController.cameraController.flagCameraInteraction = true;
        }

        private void DoCameraZoomOut()
        {
            if (alreadyCameraZoom)
            {
                return;
            }
            masterController.cameraController.SetCameraPull();
            alreadyCameraZoom = true;            
        }

        /// <summary>
        /// Starts with isUIHidden true so the first TouchActionPlayer shows the aim UI.
        /// </summary>
        private void InitGraphicsUI()
        {
            isUIHidden = true;
            graphicController.InitData(this);
        }

        #endregion

        #region utils

        /// <summary>
        /// Measures the angle between the enemy's forward and the direction from the enemy to this
        /// unit. Vector3.Angle gives 0 to 180 degrees, so with backHitAngle 110 an angle of 120
        /// counts as a back hit and 90 does not. The defender must carry a UnitEnemy component.
        /// </summary>
        private bool IsBackHit(float backHitAngle, Transform defender)
        {
            var defenderForward        = defender.GetComponent<UnitEnemy>().EnemyForward;
            var defenderAttackerVector = (transform.position - defender.position).normalized;
            float angleBetweenTwoVectors = Vector3.Angle(defenderForward, defenderAttackerVector);
            return angleBetweenTwoVectors >= backHitAngle && angleBetweenTwoVectors <= 180;
        }

        /// <summary>
        /// Scales the target, then flattens it to the pivot's height so the turn is a yaw only.
        /// </summary>
        public void LookAt(Vector3 position, float multiplier = 1f)
        {
            position *= multiplier;
            position.y = this.PlayerTransformRotation.position.y;
            this.PlayerTransformRotation.LookAt(position);
        }

        /// <summary>
        /// Runs after the special-skill cut-in and plays the shot stored by ReleaseActions. Without
        /// a release skill the unit is ready at once. A stopped-guide skill completes its movement
        /// right after PlayShot, and the skill's wait turn is reset last.
        /// </summary>
        public void AfterCutInScene()
        {

            if (this.battleUnitInfo.HasReleaseSpecialSkill())
            {
                StartCoroutine(this.battleUnitInfo.specialSkillChecker.ApplyReleaseSpecialSkill(this));
            }
            else
            {
                this.IsReady = true;
            }

            PlayShot(strengh_shot);           
            if (this.battleUnitInfo.IsStopGuideSpecialSkill())
            {
                this.movementUnit.MovementCompleteNormal();
            }
            this.battleUnitInfo.specialSkillChecker.ResetWaitTurn();
        }

        public bool IsActivePlayer()
        {
            return this.masterController.unitsController.battleIdActivePlayer == this.battleId;
        }

        /// <summary>
        /// Applies damage as a negative change to hit points and shows the accumulated damage. The
        /// damage motion plays only while standing still, and only when the damage info asks for
        /// it.
        /// </summary>
        public override void Damage(int damage, DamageColor damageColor)
        {
            battleUnitInfo.UpdateHitPoints(-damage);
            graphicController.uiController.ShowDamage(battleUnitInfo.damageInfo.accumulatedDamage, damageColor);
            if (!movementUnit.isMoving && battleUnitInfo.damageInfo.isMotionPlay)
            {
                unitAnimatorController.Play(MotionName.Damage);
            }
            battleUnitInfo.ResetSpecialDamegeStatus();
        }

        /// <summary>
        /// Rebuilds the remaining path for a new floor friction while keeping the current speed.
        /// The distance left is divided by friction: 6 left at friction 2 becomes 3, and at
        /// friction 0.5 becomes 12.
        /// </summary>
        public void UpdateFriction(float friction, Transform transformDirection)
        {
            movementUnit.StopMovement();
            movementUnit.movingSpeed = movementUnit.currentSpeed;

            movementUnit.distance = movementUnit.DistanceRemain / friction;
            rayCastPlayer.CalculatePath(transformDirection, movementUnit.distance);
            movementUnit.CompleteCalculationPath(
                transform,
                rayCastPlayer.CastPathToArray());
            movementUnit.PlayMovement(false, false);
        }

        /// <summary>
        /// Recomputes the path after a hit changes the motion. Updates closer together than two
        /// frame times are dropped, for example 0.02 s apart when deltaTime is 0.016. The timestamp
        /// lives on masterController, so the throttle is shared by all units, and it is set even
        /// when multistage_hit then skips the update.
        /// </summary>
        public void UpdateRayCast(AttackSourceType attackSourceType)
        {
            if ((masterController.lastTimeRayCastUpdated > 0) &&
                (Time.time - masterController.lastTimeRayCastUpdated < Time.deltaTime * 2))
            {
                return;
            }

            masterController.lastTimeRayCastUpdated = Time.time;

            if (battleUnitInfo.IsSpecialSkillSelected(BehaviourType.multistage_hit))
            {
                return;
            }
            StartCoroutine(DelayRayCast(attackSourceType));
        }

        /// <summary>
        /// Runs only in the player phase. A hit from an enemy waits two frames before the path is
        /// rebuilt from the current transform and remaining distance, and then movement resumes.
        /// </summary>
        private IEnumerator DelayRayCast(AttackSourceType attackSourceType)
        {
            if (masterController.turnsController.gamePhase != GamePhase.Player)
            {
                yield break;
            }
            if (attackSourceType == AttackSourceType.enemy)
            {
                yield return StartCoroutine(WaitFor.Frames(2));
            }
            movementUnit.StopMovement();
            rayCastPlayer.CalculatePath(transform, movementUnit.DistanceRemain);
            movementUnit.CompleteCalculationPath(transform, rayCastPlayer.CastPathToArray());
            if (masterController.IsShowLineRenderer)
            {
                ShowLineRenderer(rayCastPlayer.CastPathToArray());
            }
            movementUnit.PlayMovement(false, true);
            yield return null;
        }

        /// <summary>
        /// Calcula la direccion de la nueva posición del personaje
        /// </summary>
        /// <param name="steps">número de pasos hacia atrás calculados. El paso 1 no se ha implementado porque hay errores, ya que Array.EmpyArray por ahora necesita dos posiciones para calcular la dirección</param>
        /// <returns></returns>
        public Vector3 GetDirectionStepBefore(int steps = 2)
        {

            // Values of 1 or below become 2, so the direction always comes from two recorded
            // steps.
            if (steps <= 1)
            {
                steps = 2;
            }
            var stepsBeforeCurrentPosition   = this.movementUnit.StepBack(steps);
            var currentPosition              = this.movementUnit.StepBack(steps - 1);
            var newDirectionShot             = (currentPosition - stepsBeforeCurrentPosition).normalized;
            return newDirectionShot;
        }

        /// <summary>
        /// Spawns the hit effect chosen by effectHitInfos, unless PlayHitEffect refuses it for this
        /// target. A weakness_hit also shows a back-attack overlay on the battle UI.
        /// </summary>
        private void ShowHitEffect(Vector3 pos, bool overkillDamage, string targetName)
        {
            var nameEffect = effectHitInfos.SetUpShowHitEffect(overkillDamage, this.battleUnitInfo);

            if (!effectHitInfos.PlayHitEffect(nameEffect, targetName))
            {
                return;
            }
            if (nameEffect == "weakness_hit")
            {
                EffectManager.Instance.SpawnUI("ui_backattack_hit", Vector3.zero, Singleton<MasterController>.Instance.battleUIController.transform);
            }

            EffectManager.Instance.Spawn(nameEffect, pos, bodySize);
        }

        /// <summary>
        /// Destructible blocks show a wood effect only when the unit has the destroy_percentage
        /// ability.
        /// </summary>
        private void ShowHitEffectWallDestructible(Vector3 pos)
        {
            if (battleUnitInfo.abilitiesChecker.HasAbility(battleUnitInfo.activeAbilities, SubAbilityGroupType.destroy_percentage))
            {
                EffectManager.Instance.Spawn("wood_collision", pos, bodySize);
            }
        }

        /// <summary>
        /// Draws a debug path on a LineRenderer added on demand; the vertex count is reset first so
        /// a shorter path leaves no old points.
        /// </summary>
        private void ShowLineRenderer(Vector3[] points)
        {
            LineRenderer lineRenderer = this.transform.GetOrAddComponent< LineRenderer>();
            lineRenderer.SetVertexCount(0);
            lineRenderer.SetWidth(0.1f, 0.1f);

            if (points.Length > 0)
            {
                lineRenderer.SetVertexCount(points.Length);
            }
            lineRenderer.SetPositions(points);
        }

        private void ShowHitEffectWall(BoxCollider wallCollider)
        {

            #region Calculando posicion y rotación del efecto

            var rotation = Vector3.zero;
            var pos      = Vector3.zero;

            // A collider taller and deeper than 1 is taken as a wall facing along X, so the effect
            // is turned 90 degrees and moved 0.75 collider radii toward the wall's side of the
            // origin. Any other collider shifts the effect along Z instead.
            if (wallCollider.size.y > 1 && wallCollider.size.z > 1)
            {
                rotation = new Vector3(0, 90f, 0);
                pos      = this.transform.position;
                if (wallCollider.transform.position.x > 0)
                {
                    pos.x += this.colliderRadius * 0.75f;
                }
                else
                {
                    pos.x -= this.colliderRadius * 0.75f;
                }
            }
            else
            {
                pos = this.transform.position;
                if (wallCollider.transform.position.z > 0)
                {
                    pos.z += this.colliderRadius * 0.75f;
                }
                else
                {
                    pos.z -= this.colliderRadius * 0.75f;
                }
            }
            #endregion            
            // The timestamp is refreshed on every contact, even a skipped one, so a run of
            // contacts each closer than the gap shows only the first effect.
            if (Time.time - timePreviousHitWall > BattleConstants.GAP_TIME_EFFECT)
            {
                EffectManager.Instance.Spawn("wall_hit", pos, Quaternion.Euler(rotation), bodySize);
            }

            timePreviousHitWall = Time.time;
        }

        /// <summary>
        /// Sends the unit back to its turn-start position and turns every BoxCollider under the
        /// map's collider root back on. Offline it replays the saved shot slightly changed; in a
        /// Photon room it only marks the movement complete.
        /// </summary>
        private void TeleportToTurnInitPos()
        {
            this.transform.position = turnInitPosition;
            var colliders = masterController.mapManager.CurrentMapRoot.GetChildTransformRecursive(BattleConstants.COLLIDERS);
            for (var i = 0; i < colliders.childCount; i++)
            {
                colliders.GetChild(i).GetComponent<BoxCollider>().enabled = true;
            }

            if (!PhotonNetwork.inRoom)
            {
                this.PlayShotModified();
            }
            else
            {
                this.movementUnit.isMovementComplete = true;
            }
        }

        /// <summary>
        /// True spawns the ground set effect and the looping set sound; false removes the effect
        /// and stops the sound, and does nothing when no effect exists.
        /// </summary>
        public void SetActiveSPActiveEffect( bool value)
        {
            if (value)
            {
                var pos = new Vector3( this.transform.position.x, 0.1f, this.transform.position.z);
                activeEffect = EffectManager.Instance.Spawn("sb_chara_effect", pos, 1f, AttributeType.none, "pool_effects");
                this.soundEffect = Singleton<SoundManager>.Instance.PlayBattleSeControlLoop(SEType.S1018SbSet, true);
            }
            else if (!value && activeEffect != null)
            {
                EffectManager.Instance.Despawn(activeEffect, "pool_effects");
                activeEffect = null;
                this.StopSound();
            }
        }

        public void StopSound()
        {
            if (this.soundEffect != null)
            {
                Singleton<SoundManager>.Instance.StopBattleSe(this.soundEffect);
                this.soundEffect = null;
            }
        }

        /// <summary>
        /// Reads the floor under the unit, within 3 units, to set the run effect and apply
        /// friction. Friction is rebuilt only for a non-1 value that differs from the current one,
        /// so moving onto a friction-1 floor leaves currentFriction unchanged here.
        /// </summary>
        private void SetGroundInfo()
        {
            var ray = new Ray(transform.position, -transform.up);
            RaycastHit hit;
            
            if (Physics.Raycast(ray, out hit, 3f, LayerConst.staticDefaultLayerMask))
            {
                if (hit.transform.tag == BattleConstants.GROUND_TAG)
                {

                    var floor                   = hit.transform.GetComponent<Floor>();
                    unitAnimatorController.effectRun = floor.moveEffectKey;
                    if (floor.friction != 1f && movementUnit.currentFriction != floor.friction)
                    {
                        movementUnit.currentFriction = floor.friction;
                        UpdateFriction(floor.friction, transform);
                    }
                }
            }
        }

        /// <summary>
        /// Replays the shot stored in the runtime save.
        /// </summary>
        public void PlayShotSaved()
        {
            var shotInfo = masterController.saveLoadStageRuntime.stageInfoRuntime.LoadShotInfo();
            PlayShotToInfo(shotInfo);
        }

        /// <summary>
        /// Replays a shot through the same touch, drag and release path as live input, without
        /// saving again, and then faces the shot direction.
        /// </summary>
        private void PlayShotToInfo(ShotInfo shotInfo)
        {
            TouchActionPlayer();
            DragActionsPlayer(shotInfo.direction, shotInfo.strengh, true);
            ReleaseActions(shotInfo.strengh, false);
            transform.LookAt(transform.position + (Vector3)shotInfo.direction * 2);
        }

        /// <summary>
        /// Replays the saved shot with 0.1 added to the direction's X, so (0.5, 0.8) becomes (0.6,
        /// 0.8). It returns quietly when there is no save data.
        /// </summary>
        private void PlayShotModified()
        {
            ShotInfo shotInfo = null;
            if (masterController.saveLoadStageRuntime != null && masterController.saveLoadStageRuntime.stageInfoRuntime != null)
            {
                shotInfo = masterController.saveLoadStageRuntime.stageInfoRuntime.LoadShotInfo();
            }
            if (shotInfo == null)
            {
                return;
            }
            TouchActionPlayer();
            
            Vector3 direction = shotInfo.direction;
            direction.x = direction.x + 0.1f;
            DragActionsPlayer(direction, shotInfo.strengh, true);
            ReleaseActions(shotInfo.strengh, false);
            transform.LookAt(transform.position + direction * 2);
        }

        /// <summary>
        /// Moves this unit and all its children, inactive ones included, to the named layer.
        /// NameToLayer returns -1 for an unknown name, which is logged and ignored. Guide collider
        /// detectors are always kept on the Player layer.
        /// </summary>
        public void SetLayer(string layerName)
        {
            int layer = LayerMask.NameToLayer(layerName);
            if (layer < 0 || layer > 31)
            {
                UnityEngine.Debug.Log("SetLayer Failure  layer = " + layer + ", layerName = " + layerName);

                return;
            }
            var trs = GetComponentsInChildren<Transform>(true);
            trs.ForEach(x => { x.gameObject.layer = layer; });

            var guideLayers = GetComponentsInChildren<GuideColliderDetector>(true);
            guideLayers.ForEach(x =>
            {
                x.gameObject.layer = LayerMask.NameToLayer(Layers.Player.StringValue());
            });
        }

        /// <summary>
        /// Sets the battle unit when the user is no longer the active Player
        /// </summary>
        public void Inactive()
        {
            // Clears readiness and completes any movement before releasing with zero strength,
            // which saves the shot info in battle and cancels without the cancel sound.
            this.IsReady = false;
            this.movementUnit.MovementCompleteNormal();
            ReleaseActions(0.0f,true,false);
        }

        /// <summary>
        /// AplyInfo at this moment in the player.
        /// </summary>
        /// <param name="runtime"></param>
        public void SynchronizeBattleInfo(PlayerRuntime runtime) {
            // Applies the runtime snapshot's position and rotation to the transform; the player
            // info applies the rest.
            this.transform.position = runtime.position;
            this.transform.rotation = runtime.rotation;
            this.battleUnitInfo.battlePlayerInfo.SynchronizeBattleInfo(runtime);
        }

        /// <summary>
        /// False while a delay battle skill is active, which lets CollideEnemy add collision skills
        /// on every hit instead of only the first hit this turn.
        /// </summary>
        private bool IsOneTimeInTurnApplySkill()
        {
            var state = true;

            if (this.battleUnitInfo.battleSkillChecker.HasActiveBattleSkill(BattleSkillType.delay))
            {
                state = false;
            }

            return state;
        }

        #endregion
    }
}
