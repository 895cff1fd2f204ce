/*
 * GameObject pool: Spawn reuses the first inactive object, else creates one when growth is allowed
 * or the pool is empty, else reactivates the first object even if it is in use.
 */
using System.Collections.Generic;
using UnityEngine;

public class ObjectPool
{
    private readonly GameObject prefab;
    private readonly Transform parent;
    private readonly bool canGrow;
    private readonly List<GameObject> items = new List<GameObject>();

    public ObjectPool(GameObject prefab, Transform parent, int initialCount, bool canGrow)
    {
        this.prefab = prefab;
        this.parent = parent;
        this.canGrow = canGrow;

        for (int i = 0; i < initialCount; i++)
        {
            Create();
        }
    }

    public GameObject Spawn()
    {
        items.RemoveAll(x => x == null);

        GameObject item = items.Find(x => !x.activeSelf);
        if (item == null)
            item = canGrow || items.Count == 0 ? Create() : items[0];

        item.SetActive(true);
        return item;
    }

    private GameObject Create()
    {
        GameObject item = Object.Instantiate(prefab, parent);
        // New objects start inactive so preallocated ones count as free; Spawn activates them.
        item.SetActive(false);
        items.Add(item);
        return item;
    }
}
