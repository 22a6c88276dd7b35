/*
 * Drives the battle camera as an orbit around a pivot. Yaw, a fixed pitch and a distance define
 * the pose, and Apply places the camera that far back along the rotated forward axis. The pivot is
 * the active player's position when following that player, otherwise the map center. Every move
 * goes through MoveTo, which either snaps or starts a smoothed coroutine; while the coroutine
 * runs, movementType is Automatic and touch gestures and pull zoom are ignored. Until InitData
 * runs, distance is 0 and interaction is off.
 */
using System.Collections;
using UnityEngine;
using App.Common;

namespace App.Scene.Battle.CameraBattle
{
    /// <summary>
    /// バトルカメラ. 注視点（マップの中心か行動中のプレイヤー）の周りを回り、距離（ズーム）と
    /// 下側（手前）・上側（奥）どちらから見るかを持つ. 移動はアニメーションする.
    /// </summary>
    public class CameraController : MonoBehaviour
    {
        public enum MovementType
        {
            Manual,
            Automatic,
        }

        /// <summary>
        /// This is the total turn for one button step; it is split across the loop count passed to
        /// Rotation(int, int).
        /// </summary>
        private const float ROTATE_BUTTON_DEGREES = 45f;
        /// <summary>
        /// Swipe delta.x is multiplied by this value, so a delta of 0.5 turns the camera 45
        /// degrees.
        /// </summary>
        private const float ROTATE_DRAG_DEGREES = 90f;
        /// <summary>
        /// A live drag in LateUpdate turns 0.3 degrees per pixel; for example, 100 pixels gives 30
        /// degrees.
        /// </summary>
        private const float DRAG_DEGREES_PER_PIXEL = 0.3f;
        /// <summary>
        /// Spreading the fingers 40 pixels wider moves the camera 2 units closer.
        /// </summary>
        private const float PINCH_DISTANCE_PER_PIXEL = 0.05f;
        /// <summary>
        /// ZoomPull reaches maxDistance at this drag length.
        /// </summary>
        private const float ZOOM_PULL_PIXELS = 400f;
        /// <summary>
        /// This fraction sets the pull distance and is also the lowest rate ZoomPull uses; with a
        /// range of 16 to 26 it gives a distance of 19.
        /// </summary>
        private const float PULL_ZOOM_RATE = 0.3f;

        /// <summary>
        /// Pinch zoom is clamped to this range, and minDistance is the rest distance that every
        /// reset returns to.
        /// </summary>
        [Header("距離")]
        public float minDistance = 16f;
        public float maxDistance = 26f;

        /// <summary>
        /// This is the Euler x angle of every orbit pose; a positive value tilts the view down
        /// toward the pivot.
        /// </summary>
        [Header("見下ろす角度")]
        public float pitch = 55f;

        /// <summary>
        /// The animated resets use this duration; a value of 0 or less makes them snap.
        /// </summary>
        [Header("移動の時間（秒）")]
        public float movTimeAnimation = 0.5f;

        /// <summary>
        /// Yaw accumulates without wrapping, and bottomSide folds it through DeltaAngle.
        /// </summary>
        private float yaw;
        private float distance;
        /// <summary>
        /// Chooses whether the pivot is the active player or the map center.
        /// </summary>
        private bool followActivePlayer;
        /// <summary>
        /// Only SetCameraPull sets this flag, and the resets clear it; ZoomPull changes the
        /// distance without touching it.
        /// </summary>
        private bool pullPosition;
        private MovementType movementType = MovementType.Manual;
        private Coroutine moveCoroutine;
        /// <summary>
        /// This is last frame's touch state, so a drag or pinch moves the camera only from its
        /// second frame onward and never jumps when the gesture starts.
        /// </summary>
        private int lastTouchCount;
        private Vector2 lastTouchPosition;
        private float lastPinchDistance;

        public bool flagCameraInteraction { get; set; }
        public bool FlagRotation { get; set; }
        public bool flagZoom { get; set; }
        public bool isStopShake { get; set; }
        public bool IsStopZoomUpTarget { get; set; }

        /// <summary>
        /// 手前（マップの下側）から見ているか.
        /// </summary>
        public bool bottomSide
        {
            // Headings within 90 degrees of 0 count as the bottom side, with exactly 90 included;
            // for example, yaw 135 counts as the top side.
            get { return Mathf.Abs(Mathf.DeltaAngle(yaw, 0f)) <= 90f; }
        }

        /// <summary>
        /// Returns to the bottom-side rest pose without animation; drag and pinch stay off until
        /// FlagRotation and flagZoom are set.
        /// </summary>
        public void InitData()
        {
            yaw = 0f;
            distance = minDistance;
            followActivePlayer = false;
            pullPosition = false;
            flagCameraInteraction = true;
            FlagRotation = false;
            flagZoom = false;
            Apply(0f);
        }

        /// <summary>
        /// Automatic is set when a move coroutine starts, and Manual is set when a move finishes or
        /// snaps.
        /// </summary>
        public MovementType GetSetMovementType()
        {
            return movementType;
        }

        #region 位置

        /// <summary>
        /// 基本の位置（見る側の正面、基本の距離）に戻す.
        /// </summary>
        public void SetCameraPosition()
        {
            // The heading snaps to 0 or 180, whichever matches the current side; for example, yaw
            // 200 is on the top side and becomes 180.
            yaw = bottomSide ? 0f : 180f;
            distance = minDistance;
            pullPosition = false;
            Apply(movTimeAnimation);
        }

        /// <summary>
        /// 回した向きのまま基本の距離に戻す.
        /// </summary>
        public void SetCameraRotatePosition()
        {
            distance = minDistance;
            pullPosition = false;
            Apply(movTimeAnimation);
        }

        /// <summary>
        /// 引っ張り中の位置（少し引いた位置）にする.
        /// </summary>
        public void SetCameraPull()
        {
            // Unlike ZoomPull, this path also sets pullPosition.
            distance = Mathf.Lerp(minDistance, maxDistance, PULL_ZOOM_RATE);
            pullPosition = true;
            Apply(movTimeAnimation);
        }

        public bool IsCameraPullPosition()
        {
            return pullPosition;
        }

        /// <summary>
        /// 引っ張った長さ（ピクセル）に合わせて引く.
        /// </summary>
        public void ZoomPull(float dragDistance)
        {
            // Ignored during an animated move, because Apply would stop that move and snap.
            if (movementType == MovementType.Automatic)
            {
                return;
            }
            // The rate never drops below the pull rate, so short drags stay at the pull distance.
            // With a range of 16 to 26, a 200-pixel drag gives a rate of 0.5 and a distance of 21,
            // and 400 pixels or more gives 26.
            float rate = Mathf.Max(PULL_ZOOM_RATE, Mathf.InverseLerp(0f, ZOOM_PULL_PIXELS, dragDistance));
            distance = Mathf.Lerp(minDistance, maxDistance, rate);
            Apply(0f);
        }

        public void SetCameraActivePlayer()
        {
            followActivePlayer = true;
            SetCameraRotatePosition();
        }

        public void SetCameraCenter()
        {
            followActivePlayer = false;
            SetCameraRotatePosition();
        }

        /// <summary>
        /// 手前と奥を入れ替える.
        /// </summary>
        public void ChangeCamera()
        {
            ChangeToBottomCamera(!bottomSide);
        }

        public void ChangeToBottomCamera(bool bottom)
        {
            // Sets yaw to exactly 0 or 180, discarding any rotation that had built up.
            yaw = bottom ? 0f : 180f;
            Apply(movTimeAnimation);
        }

        #endregion

        #region 回転

        /// <summary>
        /// スワイプの量で回す.
        /// </summary>
        public void Rotation(Vector2 delta)
        {
            if (!flagCameraInteraction)
            {
                return;
            }
            // Only flagCameraInteraction gates this, not FlagRotation or movement type, and the
            // call snaps, which cancels any animated move.
            yaw += delta.x * ROTATE_DRAG_DEGREES;
            Apply(0f);
        }

        /// <summary>
        /// 回転ボタン: loop 回の呼び出しで一段（buttonType の符号の向きに）回す.
        /// </summary>
        public void Rotation(int buttonType, int loop)
        {
            if (!flagCameraInteraction || loop <= 0)
            {
                return;
            }
            // Each call adds 45 divided by loop degrees, so loop calls add up to 45; for example,
            // loop 5 adds 9 per call. Mathf.Sign(0) is 1, so a buttonType of 0 turns in the
            // positive direction.
            yaw += Mathf.Sign(buttonType) * ROTATE_BUTTON_DEGREES / loop;
            Apply(0f);
        }

        #endregion

        #region 演出

        /// <summary>
        /// target を見ながら pos へ time 秒で寄る.
        /// </summary>
        public void StartZoomUpToTarget(Transform target, Vector3 pos, float time)
        {
            // The look direction uses the target's position at the moment of the call; the camera
            // does not track the target if it moves during the animation.
            MoveTo(pos, Quaternion.LookRotation(target.position - pos), time);
        }

        public void ZoomUpToTargetImmediate(Transform target, Vector3 pos)
        {
            MoveTo(pos, Quaternion.LookRotation(target.position - pos), 0f);
        }

        /// <summary>
        /// 寄った位置から元の位置へ戻る.
        /// </summary>
        public void StopZoomUpToTarget()
        {
            // Returning recomputes the orbit pose from yaw and distance, which the zoom-up did not
            // change.
            if (IsStopZoomUpTarget)
            {
                return;
            }
            Apply(movTimeAnimation);
        }

        public void ShakeCamera(float time, float amountX, float amountY)
        {
            if (isStopShake)
            {
                return;
            }
            iTween.ShakePosition(gameObject, iTween.Hash("amount", new Vector3(amountX, amountY, 0f), "time", time));
        }

        #endregion

        /// <summary>
        /// 回転モード中はドラッグで回し、ピンチで寄る.
        /// </summary>
        private void LateUpdate()
        {
            int touchCount = Input.touchCount;
            // Touch history is cleared whenever gestures are not allowed, so a gesture already in
            // progress starts fresh when gestures are re-enabled.
            if (!flagCameraInteraction || !FlagRotation || movementType == MovementType.Automatic)
            {
                lastTouchCount = 0;
                return;
            }
            if (touchCount == 1)
            {
                Vector2 position = Input.GetTouch(0).position;
                // The first frame of a drag only records the position.
                if (lastTouchCount == 1)
                {
                    yaw += (position.x - lastTouchPosition.x) * DRAG_DEGREES_PER_PIXEL;
                    Apply(0f);
                }
                lastTouchPosition = position;
            }
            else if (touchCount >= 2 && flagZoom)
            {
                // Spreading the fingers lowers the distance and pinching raises it, within the
                // clamp; for example, distance 20 with a 40-pixel spread becomes 18.
                float pinch = Vector2.Distance(Input.GetTouch(0).position, Input.GetTouch(1).position);
                if (lastTouchCount >= 2)
                {
                    distance = Mathf.Clamp(distance - (pinch - lastPinchDistance) * PINCH_DISTANCE_PER_PIXEL, minDistance, maxDistance);
                    Apply(0f);
                }
                lastPinchDistance = pinch;
            }
            lastTouchCount = touchCount;
        }

        private Vector3 Pivot()
        {
            MasterController master = Singleton<MasterController>.Instance;
            // The active player is followed only when the units controller and its players exist;
            // y is set to 0 so that height comes only from pitch and distance.
            if (followActivePlayer && master.unitsController != null && master.unitsController.players != null)
            {
                Vector3 position = master.unitsController.GetActivePlayer().transform.position;
                return new Vector3(position.x, 0f, position.z);
            }
            return master.mapManager.MapCenter;
        }

        private void Apply(float time)
        {
            // For example, with pitch 55, yaw 0 and distance 16, the camera sits about 13.1 above
            // the pivot and 9.2 behind it on z.
            Quaternion rotation = Quaternion.Euler(pitch, yaw, 0f);
            MoveTo(Pivot() - rotation * Vector3.forward * distance, rotation, time);
        }

        private void MoveTo(Vector3 position, Quaternion rotation, float time)
        {
            // Any running move is stopped first, so two coroutines never drive the transform at
            // once.
            if (moveCoroutine != null)
            {
                StopCoroutine(moveCoroutine);
                moveCoroutine = null;
            }
            // Snaps when the time is zero or the object is inactive, because a coroutine cannot be
            // started on an inactive object.
            if (time <= 0f || !gameObject.activeInHierarchy)
            {
                transform.position = position;
                transform.rotation = rotation;
                movementType = MovementType.Manual;
                return;
            }
            moveCoroutine = StartCoroutine(MoveCoroutine(position, rotation, time));
        }

        private IEnumerator MoveCoroutine(Vector3 position, Quaternion rotation, float time)
        {
            movementType = MovementType.Automatic;
            Vector3 startPosition = transform.position;
            Quaternion startRotation = transform.rotation;
            // The start pose is captured when the coroutine begins, so a move started during
            // another move continues from wherever the earlier one stopped. SmoothStep eases both
            // ends.
            for (float elapsed = 0f; elapsed < time; elapsed += Time.deltaTime)
            {
                float rate = Mathf.SmoothStep(0f, 1f, elapsed / time);
                transform.position = Vector3.Lerp(startPosition, position, rate);
                transform.rotation = Quaternion.Slerp(startRotation, rotation, rate);
                yield return null;
            }
            // The loop can stop short of rate 1, so the final pose is set exactly here.
            transform.position = position;
            transform.rotation = rotation;
            movementType = MovementType.Manual;
            moveCoroutine = null;
        }
    }
}
