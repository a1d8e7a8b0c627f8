/*
 * A serializable holder for the prefab one pool is built from.
 */
using UnityEngine;

[System.Serializable]
public class ObjectToPool
{
    public GameObject prefab;
}
