/*
 * Turns touches on this collider into a slingshot-style pull for the active battle player. A press
 * places a guide, dragging away from it sets the aim and a 0 to 1 strength, and lifting fires the
 * shot through the player's ReleaseActions. Each NGUI callback checks shared gates, applies its
 * effect through the public PullTouch methods and, inside a Photon room, sends the same method
 * name as an RPC so other clients replay it. IsReleaseComplete and IsAlreadyReleased stop a double
 * release, a second finger cancels a pull outside rotation mode, and holding an enemy opens its
 * attack list; InitData has to run first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using App.Common;
using App.Manager;
using App.Define;
using App.Api.EnumModel;
using App.Scene.Battle.CameraBattle;
using Ionic.Zlib;
using App.Scene.Battle.SaveLoad;
using App.Scene.Battle.Unit;

namespace App.Scene.Battle.UI
{
    public class PullTouchUIController : MonoBehaviour
    {
        #region property
        /// <summary>
        /// Fraction of the 1136-unit reference height that counts as a full pull; InitData turns
        /// 0.15 into pullMaxPixels = round(170.4) = 170.
        /// </summary>
        private float screen_percentage = 0.15f;
        [SerializeField]
        private GameObject pull_group;

        private Color physicalGuideColor;
        private Color magicalGuideColor;
        private UITexture pull_image = null;

        /// <summary>
        /// Seconds an enemy must be held, measured in real time from lastTap, before Update opens
        /// its attack list.
        /// </summary>
        private float longTapDuration = 0.5f;

        private CameraController cameraController = null;
        private bool isTouchingEnemy = false;
        private bool _showAttacksEnemy = false;
        /// <summary>
        /// Setting true raycasts at the pointer only on a false-to-true change and opens the hit
        /// enemy's attack menu at the pointer in UI coordinates. If the ray hits nothing the flag
        /// still turns true, so no new raycast happens until it is set false. Setting false always
        /// closes the menu when the battle UI exists.
        /// </summary>
        private bool ShowAttacksEnemy
        {
            get { return _showAttacksEnemy; }
            set
            {
                if (value)
                {
                    if (!_showAttacksEnemy)
                    {
                        RaycastHit hit;
                        Ray ray = battleCamera.ScreenPointToRay(Input.mousePosition);
                        if (Physics.Raycast(ray, out hit, float.PositiveInfinity, App.Define.Battle.LayerConst.enemyLayerMask))
                        {
                            UnitEnemy enemy = hit.transform.GetComponent<UnitEnemy>();
                            MasterController.Instance.battleUIController.battleUIMenusManager.ShowEnemyAttacksMenu(
                                true,
                                enemy.battleUnitInfo.battleAttackEnemyList,
                                MouseToScreenPoint);
                        }
                    }
                }
                else
                {
                    if (MasterController.Instance.battleUIController != null)
                    {
                        MasterController.Instance.battleUIController.battleUIMenusManager.ShowEnemyAttacksMenu(false, null, new Vector3());
                    }
                }
                _showAttacksEnemy = value;
            }
        }
        private bool _cancelShot = false;
        /// <summary>
        /// Only the false-to-true change tears the pull down. The guide and area lines are hidden,
        /// the active player's shot is cancelled with the current IsPlayCancelSE value, which is
        /// then reset to true, and the enemy menu closes. Setting false only clears the flag, which
        /// Update does once every finger is lifted.
        /// </summary>
        public bool CancelShot
        {
            get { return _cancelShot; }
            set
            {
                if (value && !_cancelShot)
                {
                    PullGuideVisibility = false;
                    AreaLineVsibility = false;
                    MasterController.Instance.unitsController.GetActivePlayer().CancelShot(IsPlayCancelSE);
                    IsPlayCancelSE = true;
                    ShowAttacksEnemy = false;
                    //キャンセル状態にして、照準官をタッチしたままの状態にすると、タッチを離してもデータ初期化が行われず解除されない状態になっている。
                    //あまり下手に手を加えたくないため、タッチとどっちを信じるか迷ったがドラッグは終了している為、どうてんの条件にすることで対応
                }
                _cancelShot = value;
            }
        }
        /// <summary>
        /// Switches multi-touch and camera rotate, zoom and interaction together; leaving rotation
        /// mode puts the camera back with SetCameraPosition. Because flagZoom is set here, Update
        /// treats two fingers as a cancel only outside rotation mode.
        /// </summary>
        private bool RotationModeEnabled
        {
            set
            {
                Input.multiTouchEnabled = value;
                cameraController.flagCameraInteraction = value;
                cameraController.FlagRotation = value;
                cameraController.flagZoom = value;
                if (!value)
                {
                    cameraController.SetCameraPosition();
                }
            }
        }

        /// <summary>
        /// Showing the guide needs currentPos and ActivePlayer set beforehand. It moves the guide
        /// to currentPos, resets the stretched image and tints both by the player's damage type. It
        /// then records that spot (z 0) as initPos, the anchor every drag distance and direction is
        /// measured from.
        /// </summary>
        private bool PullGuideVisibility
        {
            set
            {
                if (value)
                {
                    pull_image.height = pullImageInitHeight;
                    pull_group.transform.localPosition = currentPos;
                    initPos = new Vector3(pull_group.transform.localPosition.x, pull_group.transform.localPosition.y, 0);
                    var color = ActivePlayer.battleUnitInfo.ActiveDamageType == DamageType.magical ? magicalGuideColor : physicalGuideColor;
                    pull_group.GetComponent<UITexture>().color = color;
                    pull_image.color = color;
                }
                else
                {
                    if (pull_image != null)
                    {
                        pull_image.gameObject.SetActive(value);
                    }
                }

                pull_group.SetActive(value);
            }
        }

        /// <summary>
        /// Maps the pointer from screen pixels into a 640 by 1136 space centred on the origin; on a
        /// 1080-pixel-wide screen widthMult is 640/1080, so x 540 maps to 320 - 320 = 0.
        /// </summary>
        private Vector3 MouseToScreenPoint
        {
            get
            {
                Vector3 iPhoneMousePosition = Input.mousePosition;
                return new Vector3(iPhoneMousePosition.x * widthMult - (640.0f / 2.0f), Input.mousePosition.y * heightMult - (1136 / 2), 0);
            }
        }

        private bool AreaLineVsibility
        {
            set
            {
                // The area lines are looked up by child name on every set; a map without them is
                // skipped.
                var areaObj = MasterController.Instance.mapManager.CurrentMapRoot.FindChild("area_lines");
                if (areaObj == null)
                {
                    return;
                }

                areaObj.gameObject.SetActive(value);
            }
        }


        /// <summary>
        /// 発射した時にtrueにする。
        /// 多重レリーズを防止するために使ってます。
        /// 外部のスクリプトでfalseに戻してください。
        /// </summary>
        public bool IsReleaseComplete { get; set; }

        /// <summary>
        /// True from the start of PullTouchDragEnd until 0.1 s after it applies the shot, and reset
        /// by OnDragStart; while true, drag steps and drag starts for that shot are ignored.
        /// </summary>
        public bool IsAlreadyReleased { get; set; }

        /// <summary>
        /// While true, drag start, drag and drag end are ignored; within this class only InitData
        /// clears it.
        /// </summary>
        public bool IsCantOperationTime { get; set; }

        /// <summary>
        /// ほんとは初期化用フラグだけど名前考えるの面倒だったからIsPlayCancelSEにしてる
        /// 照準固定時にキャンセルはされるが、敵にタッチしたままの為、
        /// 照準を固定した時に青色のキャンセルがかってに行われていたので初期化するフラグとして使用
        /// </summary>
        public bool IsPlayCancelSE { get; set; }
        #endregion

        #region InitData
        /// <summary>
        /// Must run before any touch event. It resets the shot flags and caches the camera
        /// controller and battle camera that the handlers dereference. It also fixes the scales
        /// used by MouseToScreenPoint and by the pull strength.
        /// </summary>
        public void InitData()
        {
            IsPlayCancelSE = true;
            // CancelShot is set false here, so its teardown does not run.
            CancelShot = false;
            isTouchingEnemy = false;
            IsAlreadyReleased = false;
            IsCantOperationTime = false;

            cameraController = MasterController.Instance.cameraController;
            battleCamera = MasterController.Instance.battleCamera;

            //ロケーターの誤差判定調整。
            heightMult = 1136f / NGUITools.screenSize.y;
            widthMult = 640f / NGUITools.screenSize.x;

            //引っ張っ線の初期設定。
            pullMaxPixels = Mathf.RoundToInt(1136 * screen_percentage);
            pullMinForce = MasterController.Instance.battleGameConfig.pullminForce;
            // The pull image is the child named "pull_image"; its starting height is kept so each
            // new guide can be reset to it and stretched from it.
            pull_image = pull_group.GetChildTransformRecursive("pull_image", true).GetComponent<UITexture>();
            pullImageInitHeight = pull_image.height;
            physicalGuideColor = Util.ColorUtil.HexToColor("FFDCB0FF");
            magicalGuideColor = Util.ColorUtil.HexToColor("F5B4FFFF");
        }
        #endregion

        #region public property
        /// <summary>
        /// Refreshed from the units controller on every press-down in PullTouchPress; the drag and
        /// release paths use whatever was set last.
        /// </summary>
        public UnitPlayer ActivePlayer { get; set; }

        //ロケーター誤差判定調整用
        private float heightMult;
        private float widthMult;
        private Camera battleCamera;

        private float pullMaxPixels;
        private Vector3 initPos;
        private Vector3 currentPos;
        private Vector3 toDirection;
        private float strenghShot;
        private float distance;

        private float pullMinForce;
        private float currentAngle;
        private bool cameraBottomSide;

        private int pullImageInitHeight;

        /// <summary>
        /// realtimeSinceStartup at the press that landed on an enemy.
        /// </summary>
        private float lastTap;
        #endregion

        /// <summary>
        /// Counts drag events since the last drag start to thin out drag RPCs.
        /// </summary>
        private int dragCnt;

        #region TouchEvent

        void Update()
        {
            // Nothing here runs while the player action has started, so the menu and cancel state
            // are left as they are.
            if (MasterController.Instance.turnsController.StartActionPlayer)
            {
                return;
            }

            // A held enemy press opens the attack menu once longTapDuration has passed; before
            // that the setter is asked to close it.
            if (isTouchingEnemy)
            {
                if (Time.realtimeSinceStartup - lastTap > longTapDuration)
                {
                    ShowAttacksEnemy = true;
                }
                else
                {
                    ShowAttacksEnemy = false;
                }
            }
            if (ShowAttacksEnemy && Input.touchCount == 0)
            {
                ShowAttacksEnemy = false;
            }

            // Lifting every finger clears a cancel; a second finger outside rotation mode (zoom
            // off) cancels the pull in progress.
            if (CancelShot && Input.touchCount == 0)
            {
                CancelShot = false;
            }
            else if (!CancelShot
                && Input.touchCount >= 2
                && !MasterController.Instance.cameraController.flagZoom)
            {
                CancelShot = true;
            }

        }

        /// <summary>
        /// NGUI press callback. It works out whether the press hit an enemy and whether to show the
        /// pull guide, and applies that through PullTouchPress. In a room it relays the same values
        /// to other clients when the active player is local.
        /// </summary>
        void OnPress(bool isDown)
        {
            if (CancelShot || (!MasterController.Instance.turnsController.isInButtle))
            {
                return;
            }

            var setCameraVisibility = false;
            if (isDown)
            {
                // The enemy raycast runs only when MouseTouchController reports a touch-down.
                if (MouseTouchController.Instance.GetTouchDown())
                {
                    RaycastHit hit1;
                    Ray ray = battleCamera.ScreenPointToRay(Input.mousePosition);
                    isTouchingEnemy = Physics.Raycast(ray, out hit1, float.PositiveInfinity, App.Define.Battle.LayerConst.enemyLayerMask);
                }
                else
                {
                    isTouchingEnemy = false;
                }
                if (isTouchingEnemy)
                {
                    lastTap = Time.realtimeSinceStartup;
                }
                if (cameraController != null)
                {
                    // The guide is shown only outside camera rotation mode and when the press is
                    // not on an enemy; on release this stays false.
                    setCameraVisibility = !cameraController.FlagRotation && !isTouchingEnemy;
                }
            }

            PullTouchPress(MouseToScreenPoint, isDown, setCameraVisibility);

            if (PhotonNetwork.inRoom && ActivePlayer.IsMine)
            {
                MasterController.Instance.Photon.photonView.RPC(
                  "PullTouchPress",
                  PhotonTargets.Others,
                  MouseToScreenPoint,
                  isDown,
                  setCameraVisibility);
            }
        }

        /// <summary>
        /// A drag always ends the enemy long-press state and clears IsAlreadyReleased before the
        /// gates below, even when the drag is then ignored.
        /// </summary>
        void OnDragStart()
        {
            if (isTouchingEnemy)
            {
                ShowAttacksEnemy = false;
                isTouchingEnemy = false;
            }

            IsAlreadyReleased = false;

            if (cameraController.FlagRotation || CancelShot || (!MasterController.Instance.turnsController.isInButtle))
            {
                return;
            }

            // Only the client that owns the active player drives the pull, unless Photon debug
            // mode is on; other clients receive it through RPCs.
            if (!ActivePlayer.IsMine && !(MasterController.Instance.IsDebugModeToPhoton))
            {
                return;
            }

            if (IsCantOperationTime)
            {
                return;
            }

            // Both branches run the drag start locally; inside a room it is also sent to the other
            // clients.
            if (PhotonNetwork.inRoom)
            {
                PullTouchDragStart(MouseToScreenPoint);

                MasterController.Instance.Photon.photonView.RPC(
                    "PullTouchDragStart",
                    PhotonTargets.Others,
                    MouseToScreenPoint);
            }
            else
            {
                PullTouchDragStart(MouseToScreenPoint);
            }

            // Reset so the first OnDrag always sends an RPC.
            dragCnt = 0;
        }

        void OnDrag(Vector2 delta)
        {
            if (cameraController.FlagRotation || CancelShot || (!MasterController.Instance.turnsController.isInButtle))
            {
                return;
            }

            if (!ActivePlayer.IsMine && !(MasterController.Instance.IsDebugModeToPhoton))
            {
                return;
            }

            if (IsCantOperationTime)
            {
                return;
            }

            // Distance is measured in the x-y plane from initPos, the anchor set when the guide
            // appeared.
            distance = Vector2.Distance(initPos, MouseToScreenPoint);
            // Strength is the distance as a fraction of pullMaxPixels, with the first pullMinForce
            // of that range cut off and the rest stretched back to 0..1. With pullMaxPixels 170
            // and pullMinForce 0.2, distance 85 gives 0.5, then 0.3, then 0.375; any distance
            // under 34 gives 0.
            strenghShot = Mathf.InverseLerp(0, pullMaxPixels, distance);
            strenghShot = Mathf.Clamp(strenghShot - pullMinForce, 0, 1 - pullMinForce);
            strenghShot *= 1 / (1 - pullMinForce);

            //自分のプレイヤーのみ引っ張る
            PullTouchDrag(MouseToScreenPoint, strenghShot, distance);

            if (PhotonNetwork.inRoom)
            {
                // The local player is updated on every drag event, but other clients only on every
                // fourth one (dragCnt 0, 4, 8, ...).
                if (dragCnt++ % 4 == 0)
                {
                    MasterController.Instance.Photon.photonView.RPC(
                        "PullTouchDrag",
                        PhotonTargets.Others,
                        MouseToScreenPoint,
                        strenghShot,
                        distance);
                }
            }
        }


        void OnDragEnd()
        {
            if (cameraController.FlagRotation || CancelShot || (!MasterController.Instance.turnsController.isInButtle))
            {
                return;
            }

            if (!ActivePlayer.IsMine && !(MasterController.Instance.IsDebugModeToPhoton))
            {
                return;
            }

            if (IsCantOperationTime)
            {
                return;
            }
            // The shot is built from the last values OnDrag stored, not from the release position.
            var shotInfo = new ShotInfo();
            shotInfo.direction = ActivePlayer.PlayerForward;
            shotInfo.toDirection = toDirection;
            shotInfo.strengh = strenghShot;
            shotInfo.distance = distance;

            ActivePlayer.battleUnitInfo.battlePlayerInfo.battleSkillChecker.GrantDamageType(ActivePlayer.battleUnitInfo.ActiveDamageType);
            // One seed, 0 to 998, goes to both the local coroutine and the RPC, so every client
            // stores the same battleData.seed.
            var seed = UnityEngine.Random.Range(0, 999);
            if (PhotonNetwork.inRoom)
            {
                StartCoroutine(PullTouchDragEnd(shotInfo, seed));
                // The shot data is sent as JSON compressed with GZipStream.CompressString.
                var compressedStr = GZipStream.CompressString(JsonUtility.ToJson(shotInfo));

                MasterController.Instance.Photon.photonView.RPC(
                    "PullTouchDragEnd",
                    PhotonTargets.Others,
                    compressedStr,
                    seed);
            }
            else
            {
                // Offline, the release goes straight to ReleaseActions and skips PullTouchDragEnd,
                // so IsReleaseComplete and IsAlreadyReleased are not set on this path.
                if (ActivePlayer.ReleaseActions(shotInfo.strengh, true))
                {
                    BlockTouchController.Instance.SetActive(true);
                }
            }
        }

        /// <summary>
        /// On resume (pauseStatus false), a pull that has not been released and whose touch is not
        /// blocked is cancelled through CancelShot.
        /// </summary>
        void OnApplicationPause(bool pauseStatus)
        {
            //アプリの終了２回通ってたから、こっちで処理を分ける。
            if (!pauseStatus && !IsAlreadyReleased
                && MasterController.Instance.battleUIController != null
                && !BlockTouchController.Instance.isActiveAndEnabled)
            {
                CancelShot = true;
            }
        }

        #endregion

        #region PublicMethod

        /// <summary>
        /// カメラの回転モードのOnとOffを設定
        /// </summary>
        public void CameraRotation()
        {
            // Toggles rotation mode from the camera's current rotation flag.
            RotationModeEnabled = !cameraController.FlagRotation;
        }

        /// <summary>
        /// Entry point for both the local press and the "PullTouchPress" RPC. Press-down is ignored
        /// once a shot is complete, while release hides the guide, area lines and enemy menu
        /// whatever the state.
        /// </summary>
        public void PullTouchPress(Vector3 mousePosition, bool isDown, bool pullGuidVisibility)
        {
            if (isDown)
            {
                if (IsReleaseComplete)
                {
                    return;
                }

                // currentPos must be set before PullGuideVisibility, which moves the guide there
                // and takes initPos from it.
                currentPos = mousePosition;
                ActivePlayer = MasterController.Instance.unitsController.GetActivePlayer();

                PullGuideVisibility = pullGuidVisibility;
            }
            else
            {
                ShowAttacksEnemy = false;
                isTouchingEnemy = false;
                PullGuideVisibility = false;
                AreaLineVsibility = false;
            }
        }

        /// <summary>
        /// Local and RPC entry for a drag start: it re-anchors the guide at the drag start point,
        /// shows the area lines and starts the player's touch action.
        /// </summary>
        public void PullTouchDragStart(Vector3 mousePosition)
        {
            if (IsReleaseComplete || IsAlreadyReleased)
            {
                return;
            }

            currentPos = mousePosition;
            PullGuideVisibility = true;
            AreaLineVsibility = true;

            if (MasterController.Instance.IsTutorialStage)
            {

                App.Scene.Battle.UI.Tutorial.TutorialController.Instance.PlayerPullStarted = true;
            }

            // The camera side is fixed here for the whole drag, so the angle branch in
            // PullTouchDrag cannot switch mid-drag.
            cameraBottomSide = MasterController.Instance.cameraController.bottomSide;

            ActivePlayer.TouchActionPlayer();
        }

        /// <summary>
        /// Local and RPC entry for each drag step; strength and distance come from the caller
        /// rather than being recomputed, so remote clients reuse the sender's values.
        /// </summary>
        public void PullTouchDrag(Vector3 mousePosition, float strenghShot, float distance)
        {
            if (IsReleaseComplete || IsAlreadyReleased)
            {
                return;
            }

            // ボタンタッチ中は向き変更無し
            if (MasterController.Instance.battleUIController.CameraButtonIndexes.Count > 0)
            {
                return;
            }

            currentPos = mousePosition;
            // The aim points from the current pointer back to the anchor, opposite the drag, and
            // it is scaled by 10 when passed to the player.
            toDirection = (initPos - currentPos).normalized;

            ActivePlayer.DragActionsPlayer(toDirection * 10.0f, strenghShot, false, distance, false);

            ((Component)pull_image).gameObject.SetActive(strenghShot > 0);
            // The pull line is hidden at strength 0 and grows linearly to 12 times its starting
            // height at full strength; a starting height of 20 at strength 0.5 gives 130.
            pull_image.height = Mathf.RoundToInt(Mathf.Lerp(pullImageInitHeight, pullImageInitHeight * 12, strenghShot));

            //cameraBottomSideの状態でangleを決定
            if (cameraBottomSide)
            {
                // Both branches compare the aim angle with that of Vector3.forward read as (x, z),
                // which is 90 degrees. Together with the sign flip below, each gives a guide
                // rotation of the aim angle minus 90 degrees, so aiming straight up gives 0 and
                // straight right gives -90.
                currentAngle = Mathf.DeltaAngle(
                    Mathf.Atan2(toDirection.y, toDirection.x) * Mathf.Rad2Deg,
                    Mathf.Atan2(Vector3.forward.z, Vector3.forward.x) * Mathf.Rad2Deg);
            }
            else
            {
                currentAngle = Mathf.DeltaAngle(
                    -Mathf.Atan2(toDirection.y, toDirection.x) * Mathf.Rad2Deg,
                    -Mathf.Atan2(Vector3.forward.z, Vector3.forward.x) * Mathf.Rad2Deg);
            }

            if (cameraBottomSide)
            {
                pull_group.transform.localRotation = Quaternion.Euler(0, 0, -currentAngle);
            }
            else
            {
                pull_group.transform.localRotation = Quaternion.Euler(0, 0, currentAngle);
            }

            //2017/09/20 発射地点の水平線からきり離したらサブボタン表示
            MasterController.Instance.battleUIController.ShowCameraAndSkillButtons(strenghShot <= 0f);

            // The move sound is requested on every drag step.
            SoundManager.Instance.PlayBattleSeControlLoop(SEType.S1020ArrowMove);
        }

        /// <summary>
        /// Applies a release, from the local drag end or the "PullTouchDragEnd" RPC; the guide is
        /// hidden first, even when a shot is already complete.
        /// </summary>
        public IEnumerator PullTouchDragEnd(ShotInfo shotInfo, int seed)
        {
            PullGuideVisibility = false;
            ActivePlayer.graphicController.ShowPullGuide(false, 0);

            if (IsReleaseComplete)
            {
                yield break;
            }

            // Touch is blocked and IsAlreadyReleased is set before any wait, so no new pull starts
            // while a remote client syncs its camera.
            BlockTouchController.Instance.SetActive(true);
            IsAlreadyReleased = true;
            if (MasterController.Instance.IsTutorialStage)
            {
                App.Scene.Battle.UI.Tutorial.TutorialController.Instance.PlayerPullStarted = false;
            }

            if (PhotonNetwork.inRoom)
            {
                MasterController.Instance.battleData.seed = seed;

                // Only clients watching another player's shot wait for the camera buttons to
                // settle before applying it.
                if (!ActivePlayer.IsMine)
                {
                    yield return StartCoroutine(WaitSyncCameraRotate());
                }
            }
            // The sender's facing and a final drag step (last flag true) are applied before the
            // release, so every client fires from the same aim.
            ActivePlayer.PlayerForward = shotInfo.direction;
            ActivePlayer.DragActionsPlayer(shotInfo.toDirection * 10.0f, shotInfo.strengh, false, shotInfo.distance, true);
            if (ActivePlayer.ReleaseActions(shotInfo.strengh, false))
            {
                // IsReleaseComplete stays true until ResetReleaseComplete, which blocks presses
                // and drags for the rest of that shot.
                IsReleaseComplete = true;
                BlockTouchController.Instance.SetActive(true);
            }
            else
            {
                //発動しない時はブロックをオフ。
                BlockTouchController.Instance.SetActive(false);
            }

            //多重で引っ張られないように調整
            yield return new WaitForSeconds(0.1f);

            IsAlreadyReleased = false;
        }

        public void ResetReleaseComplete()
        {
            IsReleaseComplete = false;
        }

        #endregion

        #region Private Method

        /// <summary>
        /// Waits at least 1 s in total: 0.5 s, then a poll every 0.2 s until no camera button is
        /// held, then it hides the camera buttons and waits 0.5 s more.
        /// </summary>
        private IEnumerator WaitSyncCameraRotate()
        {
            yield return new WaitForSeconds(.5f);

            MasterController.Instance.battleUIController.FooterTopController.Show(false);
            while (MasterController.Instance.battleUIController.CameraButtonIndexes.Count > 0)
            {
                yield return new WaitForSeconds(.2f);
            }

            MasterController.Instance.battleUIController.CameraButtonController.Show(false);

            yield return new WaitForSeconds(.5f);
        }
        #endregion
    }
}
