/*
 * Builds one object pool per enemy prefab in the level's scene enemy list and routes spawn and
 * recycle requests to it by prefab name. Pools exist only after Awake has run, so spawning must
 * happen later.
 */
using System.Collections.Generic;
using UnityEngine;

public class PoolControl : MonoBehaviour
{
    public ObjectToPool[] prefabsToPool;
    private Dictionary<string, ObjectPool> pools;
    private LevelControl levelControl;

    private void Awake()
    {
        levelControl = GetComponent<LevelControl>();
        // Any inspector values in prefabsToPool are replaced by entries taken from the level's
        // enemy list.
        prefabsToPool = new ObjectToPool[levelControl.sceneEnemyList.Count];

        for (int i = 0; i < levelControl.sceneEnemyList.Count; i++)
        {
            ObjectToPool objectToPool = new ObjectToPool();
            objectToPool.prefab = levelControl.sceneEnemyList[i].prefab;
            prefabsToPool[i] = objectToPool;
        }

        for (int i = 0; i < prefabsToPool.Length; i++)
        {
            CreatePool(prefabsToPool[i].prefab);
        }
    }

    public void CreatePool(GameObject prefab)
    {
        // Created lazily so CreatePool also works if called before Awake.
        if (pools == null)
        {
            pools = new Dictionary<string, ObjectPool>();
        }

        ObjectPool pool = new ObjectPool(prefab);
        // Keys are prefab names, so two prefabs with the same name make Dictionary.Add throw.
        pools.Add(prefab.name, pool);
    }

    public GameObject Spawn(string prefabName)
    {
        // An unknown name yields null, so callers must check the result.
        if (!pools.ContainsKey(prefabName))
        {
            return null;
        }

        return pools[prefabName].Spawn();
    }

    public void Recycle(string prefabName, GameObject obj)
    {
        // Objects for an unknown name are left untouched, neither deactivated nor pooled.
        if (!pools.ContainsKey(prefabName))
        {
            return;
        }

        pools[prefabName].Recycle(obj);
    }
}
