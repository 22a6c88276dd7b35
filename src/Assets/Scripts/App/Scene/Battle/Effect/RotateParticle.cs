/*
 * RotateParticle sets a particle system's start rotation around y each frame, from the direction
 * this object moved and the rotation of TargetTf. TargetTf must be assigned before anything
 * happens. TrailRendererHelper clears a trail by setting its time to zero for one frame.
 */
using UnityEngine;
using App.Define;
using System.Collections;
using App.Define.Battle;

namespace App.Scene.Battle.Effect
{
    /// <summary>
    /// Rotate particle.
    /// </summary>
    public class RotateParticle : MonoBehaviour
    {
        [SerializeField]
        private ParticleSystem _targetPS;

        private Vector3 initStartRotation3D;

        //コンポーネントのキャッシュ
        private Transform _targetTf;

        public Transform TargetTf
        {
            get { return _targetTf; }
            set { _targetTf = value; }
        }

        Vector3 beforePos;

        // Use this for initialization
        void Start()
        {
            // Captured once, and every frame rebuilds the y rotation from this base, so changes
            // never accumulate.
            initStartRotation3D = _targetPS.startRotation3D;
            beforePos = transform.position;
        }

        // Update is called once per frame
        void Update()
        {
            // Without TargetTf nothing updates, beforePos included.
            if (_targetTf != null)
            {
                float radian = 0.0f;
                // Movement since the last frame picks the branch: dominant axis first, then the x
                // and z signs. Moving from (0,0,0) to (1,0,0.5) is x-dominant with both rising, so
                // y becomes base y + rotation y + w; with base 0 and an identity rotation that
                // gives 1. Zero movement falls into the last branch.
                if (Mathf.Abs(transform.position.x - beforePos.x) > Mathf.Abs(transform.position.z - beforePos.z))
                {
                    if ((transform.position.x < beforePos.x)&&( transform.position.z > beforePos.z))
                    {
                        // Uses the raw quaternion y and w components of TargetTf's local rotation,
                        // not an angle.
                        radian = initStartRotation3D.y + _targetTf.localRotation.y - _targetTf.localRotation.w;
                    }
                    else if((transform.position.x > beforePos.x) && (transform.position.z > beforePos.z))
                    {
                        radian = initStartRotation3D.y + _targetTf.localRotation.y + _targetTf.localRotation.w;
                    }
                    else if ((transform.position.x < beforePos.x) && (transform.position.z < beforePos.z))
                    {
                        radian = initStartRotation3D.y * _targetTf.localRotation.y * _targetTf.localRotation.w;
                    }
                    else
                    {
                        radian = initStartRotation3D.y * _targetTf.localRotation.y * _targetTf.localRotation.w;
                    }
                }
                else
                {
                    if ((transform.position.x < beforePos.x) && (transform.position.z > beforePos.z))
                    {
                        radian = initStartRotation3D.y - _targetTf.localRotation.y - _targetTf.localRotation.w;
                    }
                    else if ((transform.position.x > beforePos.x) && (transform.position.z > beforePos.z))
                    {
                        radian = initStartRotation3D.y + _targetTf.localRotation.y * _targetTf.localRotation.w;
                    }
                    else if ((transform.position.x < beforePos.x) && (transform.position.z < beforePos.z))
                    {
                        radian = initStartRotation3D.y - _targetTf.localRotation.y * _targetTf.localRotation.w;
                    }
                    else
                    {
                        radian = initStartRotation3D.y - _targetTf.localRotation.y * _targetTf.localRotation.w;
                    }
                }
                _targetPS.startRotation3D = new Vector3(initStartRotation3D.x, radian, initStartRotation3D.z);
                // Stored so the next frame compares against this position.
                beforePos = transform.position;
            }
        }
    }

    /// <summary>
    /// Trail renderer helper.
    /// </summary>
    [RequireComponent(typeof(TrailRenderer))]
    public class TrailRendererHelper : MonoBehaviour
    {
        [SerializeField]
        private TrailRenderer mTrail;
        private float mTime;
        // Use this for initialization
        public void InitTrailRender()
        {
            // Saves the configured trail time. ResetTrails then sets it to 0 until the end of the
            // frame, which drops the existing trail points, and restores it.
            mTime = mTrail.time;
            StartCoroutine(ResetTrails());
        }
        IEnumerator ResetTrails()
        {
            mTrail.time = 0.0f;
            yield return new WaitForEndOfFrame();
            mTrail.time = mTime;
        }
    }
}
