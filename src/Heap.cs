/// <summary>
/// A binary heap of at most maxSize items, used as the open set of the A* search. The item that
/// compares greatest is first; Node compares greater when its cost is lower.
/// </summary>
public class Heap<T> where T : IHeapItem<T>
{
    T[] items;
    int count;

    public Heap(int maxSize)
    {
        items = new T[maxSize];
    }

    public int Count
    {
        get { return count; }
    }

    public void Add(T item)
    {
        item.HeapIndex = count;
        items[count] = item;
        count++;
        SortUp(item);
    }

    public T RemoveFirst()
    {
        T first = items[0];
        count--;
        items[0] = items[count];
        items[0].HeapIndex = 0;
        items[count] = default(T);
        if (count > 0)
        {
            SortDown(items[0]);
        }
        return first;
    }

    /// <summary>
    /// An item's HeapIndex may be left over from an earlier search, so the slot is checked too.
    /// </summary>
    public bool Contains(T item)
    {
        int index = item.HeapIndex;
        return index >= 0 && index < count && ReferenceEquals(items[index], item);
    }

    void SortUp(T item)
    {
        while (item.HeapIndex > 0)
        {
            T parent = items[(item.HeapIndex - 1) / 2];
            if (item.CompareTo(parent) <= 0)
            {
                break;
            }
            Swap(item, parent);
        }
    }

    void SortDown(T item)
    {
        while (true)
        {
            int left = item.HeapIndex * 2 + 1;
            int right = left + 1;
            if (left >= count)
            {
                return;
            }

            int child = left;
            if (right < count && items[right].CompareTo(items[left]) > 0)
            {
                child = right;
            }

            if (item.CompareTo(items[child]) >= 0)
            {
                return;
            }
            Swap(item, items[child]);
        }
    }

    void Swap(T a, T b)
    {
        int indexA = a.HeapIndex;
        items[indexA] = b;
        items[b.HeapIndex] = a;
        a.HeapIndex = b.HeapIndex;
        b.HeapIndex = indexA;
    }
}
