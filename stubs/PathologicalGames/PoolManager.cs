// Stand-in for PathologicalGames' PoolManager: named pools (a SpawnPool component registers under
// its poolName) that spawn copies of prefabs and keep despawned ones, switched off, for reuse.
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
		readonly Dictionary<string, SpawnPool> pools = new Dictionary<string, SpawnPool>();

		/// <summary>The pool of that name, or null when there is none.</summary>
		public SpawnPool this[string poolName]
		{
			get { SpawnPool p; return pools.TryGetValue(poolName, out p) && p != null ? p : null; }
		}

		internal void Add(SpawnPool pool) { pools[pool.poolName] = pool; }
		internal void Remove(SpawnPool pool) { if (this[pool.poolName] == pool) pools.Remove(pool.poolName); }

		/// <summary>Destroys the pool with all its instances.</summary>
		public bool Destroy(string poolName)
		{
			SpawnPool p = this[poolName];
			pools.Remove(poolName);
			if (p == null) return false;
			Object.Destroy(p.gameObject);
			return true;
		}
	}

	public class SpawnPool : MonoBehaviour
	{
		public string poolName = "";
		/// <summary>The prefabs that can be spawned by name.</summary>
		public List<Transform> prefabs = new List<Transform>();

		readonly Dictionary<Transform, Transform> prefabOf = new Dictionary<Transform, Transform>();
		readonly List<Transform> despawned = new List<Transform>();

		void Awake()
		{
			if (poolName == "") poolName = name.Replace("Pool", "");
			PoolManager.Pools.Add(this);
		}

		void OnDestroy() { PoolManager.Pools.Remove(this); }

		public Transform Spawn(string prefabName) { return Spawn(prefabName, Vector3.zero, Quaternion.identity); }

		public Transform Spawn(string prefabName, Vector3 pos, Quaternion rot)
		{
			Transform prefab = prefabs.Find(p => p != null && p.name == prefabName);
			if (prefab == null) throw new KeyNotFoundException("The pool " + poolName + " has no prefab " + prefabName);
			return Spawn(prefab, pos, rot);
		}

		public Transform Spawn(Transform prefab) { return Spawn(prefab, Vector3.zero, Quaternion.identity); }

		/// <summary>A despawned copy of the prefab if there is one, else a new copy, active at the place.</summary>
		public Transform Spawn(Transform prefab, Vector3 pos, Quaternion rot)
		{
			if (!prefabs.Contains(prefab)) prefabs.Add(prefab);
			despawned.RemoveAll(t => t == null);
			Transform inst = despawned.Find(t => prefabOf[t] == prefab);
			if (inst != null) despawned.Remove(inst);
			else
			{
				inst = Instantiate(prefab, pos, rot);
				inst.name = prefab.name + (prefabOf.Count + 1).ToString("000");
				inst.parent = transform;
				prefabOf[inst] = prefab;
			}
			inst.position = pos;
			inst.rotation = rot;
			inst.gameObject.SetActive(true);
			return inst;
		}

		/// <summary>Switches the instance off and keeps it for the next spawn of its prefab.</summary>
		public void Despawn(Transform instance)
		{
			if (instance == null || !prefabOf.ContainsKey(instance))
			{
				Debug.LogError("The pool " + poolName + " did not spawn " + (instance != null ? instance.name : "null"));
				return;
			}
			instance.gameObject.SetActive(false);
			if (!despawned.Contains(instance)) despawned.Add(instance);
		}
	}
}
