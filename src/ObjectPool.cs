/*
 * Keeps inactive copies of one prefab in a queue, so enemies can be reused instead of destroyed
 * and recreated. Spawned objects come from the queue or are instantiated when it is empty, and
 * recycled ones go back deactivated.
 */
using System.Collections.Generic;
using UnityEngine;

public class ObjectPool
{
    private Queue<GameObject> pool;
    private GameObject prefab;
    private Transform parent;
    private GameObject canvas;

    public ObjectPool(GameObject _prefab)
    {
        pool = new Queue<GameObject>();
        prefab = _prefab;
        parent = new GameObject(prefab.name + " Pool").transform;
        // Needs a scene object tagged "EnemyCanvas"; all pooled copies sit under a holder parented
        // to it.
        canvas = GameObject.FindGameObjectWithTag("EnemyCanvas");
        parent.parent = canvas.transform;

        for (int i = 0; i < Constants.INITIAL_CAPACITY; i++)
        {
            GameObject obj = Object.Instantiate(prefab);
            obj.transform.parent = parent;
            obj.SetActive(false);
            pool.Enqueue(obj);
        }
    }

    public GameObject Spawn()
    {
        GameObject obj;

        if (pool.Count > 0)
        {
            obj = pool.Dequeue();
        }
        else
        {
            // An empty queue grows the pool rather than failing, and the new copy is returned to
            // the queue only on Recycle.
            obj = Object.Instantiate(prefab);
            obj.transform.parent = parent;
        }

        obj.SetActive(true);
        return obj;
    }

    public void Recycle(GameObject obj)
    {
        obj.SetActive(false);
        pool.Enqueue(obj);
    }
}
