/*
 * On Awake, builds a queue of `size` inactive copies for each configured pool, keyed by the
 * prefab's name; two pools with one prefab name make Dictionary.Add throw. SpawnFromPool takes the
 * copy at the head, activates and places it, then puts it straight back at the tail. With 3
 * copies, the fourth spawn therefore reuses the first even if it is still active. An unknown name
 * logs a warning and returns null, and a size of 0 leaves an empty queue whose Dequeue throws.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps inactive copies of each prefab and hands them out by the prefab's name, reusing the oldest.
/// </summary>
public class ObjectPooler : MonoBehaviour
{
    [System.Serializable]
    public class Pool
    {
        public GameObject prefab;
        public int size;
    }

    [SerializeField] private List<Pool> _pools = new List<Pool>();
    private Dictionary<string, Queue<GameObject>> _poolDictionary;

    public static ObjectPooler Singleton { get; private set; }

    void Awake()
    {
        Singleton = this;
        _poolDictionary = new Dictionary<string, Queue<GameObject>>();

        foreach (Pool pool in _pools)
        {
            Queue<GameObject> objectPool = new Queue<GameObject>();

            for (int i = 0; i < pool.size; i++)
            {
                GameObject obj = Instantiate(pool.prefab);
                obj.SetActive(false);
                objectPool.Enqueue(obj);
            }

            _poolDictionary.Add(pool.prefab.name, objectPool);
        }
    }

    public GameObject SpawnFromPool(string tag, Vector3 position, Quaternion rotation)
    {
        if (!_poolDictionary.ContainsKey(tag))
        {
            Debug.LogWarning("Pool with tag " + tag + " doesn't exist.");
            return null;
        }

        GameObject objectToSpawn = _poolDictionary[tag].Dequeue();
        objectToSpawn.SetActive(true);
        objectToSpawn.transform.position = position;
        objectToSpawn.transform.rotation = rotation;
        _poolDictionary[tag].Enqueue(objectToSpawn);

        return objectToSpawn;
    }
}
