/*
 * Returns a pooled particle effect to its pool through EffectManager once all its particles have
 * died or a set lifetime runs out. AutoDestroyObject instead hands its own destruction, with
 * timeSec, to ALBELORUnityEx.RunAfterDelay.
 */
using App.Manager;
using UnityEngine;

namespace App.Scene.Battle.Effect
{
    /// <summary>
    /// Auto despawn particle sys.
    /// </summary>
    public sealed class AutoDespawnParticle : MonoBehaviour
    {
        [SerializeField]
        private float timeToDespawn;
        [SerializeField]
        private Controller.PrefabPoolController.PoolName poolName;
        private float currentTime;
        private ParticleSystem ps;

        private void Awake()
        {
            ps = transform.GetComponentInChildren<ParticleSystem>();
        }

        private void OnEnable()
        {
            // Reset on every enable, so a reused pooled instance restarts its countdown.
            currentTime = timeToDespawn;
        }
        
        private void Update()
        {
            if (ps == null)
            {
                return;
            }
            currentTime -= Time.deltaTime;
            if (Time.frameCount % 30 == 0)
            {
                // Checked only on every 30th frame. If timeToDespawn is 0 or less, only particle
                // liveness (children included) ends the effect.
                if (!ps.IsAlive(true) || timeToDespawn > 0 && currentTime <= 0)
                {
                    EffectManager.Instance.Despawn(transform, poolName.ToString());
                }
            }
        }
    }

    public class AutoDestroyObject : MonoBehaviour
    {
        [SerializeField] protected float timeSec = 3.0f;

        public void Start()
        {
            ALBELORUnityEx.RunAfterDelay(this, () => { Destroy(gameObject); }, timeSec);
        }
    }
}
