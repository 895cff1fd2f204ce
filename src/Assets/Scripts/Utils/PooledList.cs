/*
 * Shows a chosen number of template copies inside a container. SetCount instantiates copies until
 * there are enough, activates the first count and deactivates the rest, and never destroys any.
 * Enumeration stops at Count, but the indexer reads every created item.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PooledList<T> : IEnumerable<T> where T : Component
{
    private readonly T template;
    private readonly Transform container;
    private readonly List<T> items = new List<T>();

    public int Count { get; private set; }

    public T this[int index] { get { return items[index]; } }

    public PooledList(T template, Transform container)
    {
        this.template = template;
        this.container = container;

        // A template placed inside the container is hidden so it does not show as an entry.
        if (template.transform.parent == container)
            template.gameObject.SetActive(false);
    }

    public void SetCount(int count)
    {
        while (items.Count < count)
        {
            T item = Object.Instantiate(template, container);
            item.gameObject.SetActive(false);
            items.Add(item);
        }

        for (int i = 0; i < items.Count; i++)
        {
            items[i].gameObject.SetActive(i < count);
        }

        Count = count;
    }

    public IEnumerator<T> GetEnumerator()
    {
        for (int i = 0; i < Count; i++)
        {
            yield return items[i];
        }
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
}
