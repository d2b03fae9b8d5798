/*
 * Holds serializable pool settings; the constructor raises amountToPool to at least 2, so 0
 * becomes 2.
 */
using UnityEngine;

[System.Serializable]
public class ObjectPoolItem{

    public GameObject objectToPool;
    public int amountToPool;
    public bool shouldExpand = true;

    public ObjectPoolItem(GameObject obj, int amt, bool exp = true){
        objectToPool = obj;
        amountToPool = Mathf.Max(amt, 2);
        shouldExpand = exp;
    }

}
