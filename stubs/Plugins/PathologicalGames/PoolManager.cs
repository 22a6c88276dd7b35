// Stands in for PathologicalGames PoolManager: named spawn pools that keep despawned instances and spawn them again.
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
	public static class PoolManager
	{
		public static readonly SpawnPoolsDict Pools = new SpawnPoolsDict();
	}

	public class SpawnPoolsDict
	{
		private readonly Dictionary<string, SpawnPool> pools = new Dictionary<string, SpawnPool>();

		public SpawnPool this[string poolName] { get { return this.pools[poolName]; } }
		public bool ContainsKey(string poolName) { return this.pools.ContainsKey(poolName); }

		public SpawnPool Create(string poolName) { return this.Create(poolName, new GameObject(poolName + "Pool")); }

		public SpawnPool Create(string poolName, GameObject owner)
		{
			SpawnPool pool = owner.AddComponent<SpawnPool>();
			pool.poolName = poolName;
			this.pools[poolName] = pool;
			return pool;
		}

		internal void Remove(SpawnPool pool)
		{
			SpawnPool known;
			if (this.pools.TryGetValue(pool.poolName, out known) && known == pool) this.pools.Remove(pool.poolName);
		}
	}

	public class SpawnPool : MonoBehaviour
	{
		public string poolName = string.Empty;
		public readonly PrefabsDict prefabs = new PrefabsDict();
		public readonly List<PrefabPool> prefabPools = new List<PrefabPool>();
		private readonly List<Transform> spawned = new List<Transform>();

		public Transform group { get { return this.transform; } }

		public void CreatePrefabPool(PrefabPool prefabPool)
		{
			if (this.prefabPools.Exists(x => x.prefab == prefabPool.prefab)) return;
			this.prefabPools.Add(prefabPool);
			this.prefabs[prefabPool.prefab.name] = prefabPool.prefab;
			while (prefabPool.despawned.Count < prefabPool.preloadAmount) prefabPool.despawned.Add(this.Make(prefabPool));
		}

		public Transform Spawn(string prefabName) { return this.Spawn(this.prefabs[prefabName]); }
		public Transform Spawn(Transform prefab) { return this.Spawn(prefab, Vector3.zero, Quaternion.identity); }

		public Transform Spawn(Transform prefab, Vector3 pos, Quaternion rot)
		{
			PrefabPool prefabPool = this.prefabPools.Find(x => x.prefab == prefab);
			if (prefabPool == null)
			{
				prefabPool = new PrefabPool(prefab) { preloadAmount = 0 };
				this.CreatePrefabPool(prefabPool);
			}
			Transform instance;
			if (prefabPool.despawned.Count > 0)
			{
				instance = prefabPool.despawned[0];
				prefabPool.despawned.RemoveAt(0);
			}
			else instance = this.Make(prefabPool);
			instance.position = pos;
			instance.rotation = rot;
			instance.gameObject.SetActive(true);
			prefabPool.spawned.Add(instance);
			this.spawned.Add(instance);
			return instance;
		}

		public void Despawn(Transform instance)
		{
			PrefabPool prefabPool = this.prefabPools.Find(x => x.spawned.Contains(instance));
			if (prefabPool == null)
			{
				Debug.LogError(string.Format("SpawnPool {0}: {1} was not spawned by this pool", this.poolName, instance));
				return;
			}
			prefabPool.spawned.Remove(instance);
			this.spawned.Remove(instance);
			instance.gameObject.SetActive(false);
			instance.parent = this.group;
			prefabPool.despawned.Add(instance);
		}

		public bool IsSpawned(Transform instance) { return this.spawned.Contains(instance); }

		private Transform Make(PrefabPool prefabPool)
		{
			var made = (GameObject)Instantiate(prefabPool.prefab.gameObject, prefabPool.prefab.position, prefabPool.prefab.rotation);
			made.name = prefabPool.prefab.name + (prefabPool.spawned.Count + prefabPool.despawned.Count + 1).ToString("000");
			made.transform.parent = this.group;
			made.SetActive(false);
			return made.transform;
		}

		private void OnDestroy() { PoolManager.Pools.Remove(this); }
	}

	// The prefabs of a pool by name. One the pool was never given (its art is not in the repository, so
	// Resources.LoadAll did not list it) is a blank placeholder.
	public class PrefabsDict
	{
		private readonly Dictionary<string, Transform> prefabs = new Dictionary<string, Transform>();

		public Transform this[string name]
		{
			get
			{
				Transform prefab;
				// PoolManager's PrefabsDict throws KeyNotFoundException for an unknown name; this
				// one loads it from Resources instead.
				return this.prefabs.TryGetValue(name, out prefab) ? prefab : Resources.Load<GameObject>(name).transform;
			}
			internal set { this.prefabs[name] = value; }
		}
		public bool ContainsKey(string name) { return this.prefabs.ContainsKey(name); }
		public int Count { get { return this.prefabs.Count; } }
	}

	public class PrefabPool
	{
		public Transform prefab;
		public int preloadAmount = 1;
		/// <summary>
		/// The culling settings are kept but never used, so despawned instances pile up here. The
		/// real PrefabPool destroys those above cullAbove after cullDelay seconds when
		/// cullDespawned is on.
		/// </summary>
		public bool cullDespawned;
		public int cullAbove = 50;
		public int cullDelay = 60;
		internal readonly List<Transform> spawned = new List<Transform>();
		internal readonly List<Transform> despawned = new List<Transform>();

		public PrefabPool(Transform prefab) { this.prefab = prefab; }
	}
}
