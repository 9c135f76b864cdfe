/*
 * Keeps inactive copies of one prefab so they can be reused instead of instantiated. Free slots
 * are pool indices in a list used as a stack, and objects in use are mapped from Unity instance id
 * to their index so Release can free the right slot. When no slot is free, Create doubles the
 * pool.
 */
using UnityEngine;
using System.Collections.Generic;

namespace NGameObjectPool
{
    public class GameObjectPool
    {
        public GameObjectPool(int poolSize, GameObject prefab, GameObject parent)
        {
            this.prefab = prefab;
            
            freeList = new List<int>();
            usedDictionary = new Dictionary<int, int>();

            this.poolSize = poolSize;
            pool = new GameObject[poolSize];

            for (int i = 0; i < poolSize; i++)
            {
                GameObject gameObject = (GameObject)GameObject.Instantiate(prefab);
                pool[i] = gameObject;
                gameObject.SetActive(false);
                gameObject.transform.parent = parent.transform;
                GameObject.DontDestroyOnLoad(gameObject);

                freeList.Add(i);
            }
        }

        /// <summary>
        /// Create doesn't activate the object, so the caller must; Release deactivates it again.
        /// </summary>
        public GameObject Create()
        {
            if (freeList.Count == 0)
            {
                // Example: a pool of 4 with all in use grows to 8, freeing indices 4 to 7, and the
                // last added, 7, is handed out.
                Resize(poolSize * 2);
            }

            int freeIndex = freeList[freeList.Count - 1];
            GameObject result = pool[freeIndex];

            freeList.RemoveAt(freeList.Count - 1);

            int instanceId = result.GetInstanceID();
            usedDictionary.Add(instanceId, freeIndex);

            return result;
        }

        public void Release(GameObject instance)
        {
            int instanceId = instance.GetInstanceID();

            // Objects not taken from this pool, or already released, are ignored, so a second
            // release doesn't free a slot twice.
            if (usedDictionary.ContainsKey(instanceId))
            {
                int toFree = usedDictionary[instanceId];
                usedDictionary.Remove(instanceId);
                freeList.Add(toFree);

                instance.SetActive(false);
            }
        }

        private void Resize(int newSize)
        {
            int oldSize = poolSize;
            poolSize = newSize;

            System.Array.Resize(ref pool, poolSize);
            for (int i = oldSize; i < poolSize; i++)
            {
                // Objects added here get no parent, since the constructor's parent is not stored.
                GameObject gameObject = (GameObject)GameObject.Instantiate(prefab);
                pool[i] = gameObject;
                gameObject.SetActive(false);
                GameObject.DontDestroyOnLoad(gameObject);

                freeList.Add(i);
            }
        }

        private GameObject[] pool;
        private int poolSize;
        private Dictionary<int, int> usedDictionary;
        private List<int> freeList;
        private GameObject prefab;
    }
}
