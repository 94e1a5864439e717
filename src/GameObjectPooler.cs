using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pool of copies of one prefab. GetPooledObject hands out an inactive copy, which the caller
/// activates; deactivating it gives it back. The pool grows when every copy is in use.
/// </summary>
public class GameObjectPooler : MonoBehaviour
{
    public GameObject PooledObject;
    public int PooledAmount = 10;

    private readonly List<GameObject> _pooledObjects = new List<GameObject>();

    private void Awake()
    {
        for(int i = 0; i < PooledAmount; i++)
        {
            CreateObject();
        }
    }

    public GameObject GetPooledObject()
    {
        _pooledObjects.RemoveAll(go => go == null);
        foreach(GameObject pooledObject in _pooledObjects)
        {
            if(!pooledObject.activeSelf)
            {
                return pooledObject;
            }
        }

        return CreateObject();
    }

    private GameObject CreateObject()
    {
        GameObject go = Instantiate(PooledObject);
        go.SetActive(false);
        _pooledObjects.Add(go);
        return go;
    }
}
