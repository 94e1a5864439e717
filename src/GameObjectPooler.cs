using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pool of copies of one prefab. GetPooledObject hands out a free (inactive) copy, active, so the
/// caller can read its components at once (InvaderMonster.Shoot); deactivating it gives it back.
/// The pool grows when every copy is in use.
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
                pooledObject.SetActive(true);
                return pooledObject;
            }
        }

        GameObject created = CreateObject();
        created.SetActive(true);
        return created;
    }

    private GameObject CreateObject()
    {
        GameObject go = Instantiate(PooledObject);
        go.SetActive(false);
        _pooledObjects.Add(go);
        return go;
    }
}
