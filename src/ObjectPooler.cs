using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps ready copies of each itemsToPool prefab. An object is free while it is inactive, so a
/// caller returns it with SetActive(false); destroyed ones are dropped from the pool.
/// </summary>
public class ObjectPooler : MonoBehaviour
{
    /// <summary>
    /// Index into itemsToPool; index 2 is the "+points" label.
    /// </summary>
    public enum OBJ_ID
    {
        TILE = 0,
        TILE_ICE = 1,
    }

    public static ObjectPooler SharedInstance;

    public List<ObjectPoolItem> itemsToPool;

    List<GameObject>[] pooledObjects;

    void Awake()
    {
        SharedInstance = this;
        pooledObjects = new List<GameObject>[itemsToPool.Count];
        for (int i = 0; i < itemsToPool.Count; i++)
        {
            pooledObjects[i] = new List<GameObject>();
            for (int j = 0; j < itemsToPool[i].amountToPool; j++)
            {
                CreatePooledObject(i);
            }
        }
    }

    GameObject CreatePooledObject(int index)
    {
        GameObject obj = Instantiate(itemsToPool[index].objectToPool);
        obj.SetActive(false);
        obj.transform.SetParent(transform, false);
        pooledObjects[index].Add(obj);
        return obj;
    }

    public GameObject GetPooledObject(OBJ_ID id)
    {
        return GetPooledObject((int)id);
    }

    /// <summary>
    /// Hands out an inactive copy; the caller activates it. When all are in use the pool grows if
    /// shouldExpand is set, otherwise the copy handed out longest ago is taken back.
    /// </summary>
    public GameObject GetPooledObject(int index)
    {
        List<GameObject> pool = pooledObjects[index];
        pool.RemoveAll(obj => obj == null);
        for (int i = 0; i < pool.Count; i++)
        {
            if (!pool[i].activeSelf)
            {
                GameObject obj = pool[i];
                // Moved to the end, so the front of the list holds the copies out longest.
                pool.RemoveAt(i);
                pool.Add(obj);
                return obj;
            }
        }
        if (itemsToPool[index].shouldExpand || pool.Count == 0)
        {
            return CreatePooledObject(index);
        }
        GameObject oldest = pool[0];
        pool.RemoveAt(0);
        pool.Add(oldest);
        oldest.SetActive(false);
        return oldest;
    }
}
