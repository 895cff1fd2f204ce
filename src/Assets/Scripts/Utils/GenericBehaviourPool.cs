/*
 * Pool of prefab copies of one component under one parent. Spawn drops destroyed entries, then
 * reuses the first item that is inactive or that the reuse condition accepts. Failing that, it
 * creates a new item if growth is allowed or the pool is empty; otherwise it hands back the first
 * item even while it is active.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GenericBehaviourPool<T> where T : Component
{
    private readonly T prefab;
    private readonly Transform parent;
    private readonly bool canGrow;
    private readonly List<T> items = new List<T>();
    private Func<T, bool> reuseCondition;

    public GenericBehaviourPool(T prefab, Transform parent, int initialCount, bool canGrow)
    {
        this.prefab = prefab;
        this.parent = parent;
        this.canGrow = canGrow;

        for (int i = 0; i < initialCount; i++)
        {
            Create().gameObject.SetActive(false);
        }
    }

    public void SetReuseCondition(Func<T, bool> condition)
    {
        reuseCondition = condition;
    }

    public T Spawn()
    {
        // Destroyed Unity objects compare equal to null, so this drops them.
        items.RemoveAll(x => x == null);

        T item = items.Find(x => !x.gameObject.activeSelf || (reuseCondition != null && reuseCondition(x)));
        if (item == null)
            item = canGrow || items.Count == 0 ? Create() : items[0];

        item.gameObject.SetActive(true);
        return item;
    }

    private T Create()
    {
        T item = UnityEngine.Object.Instantiate(prefab, parent);
        items.Add(item);
        return item;
    }
}
