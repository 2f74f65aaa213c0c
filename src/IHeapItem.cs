/// <summary>
/// An item that Heap can hold: it remembers its own slot in the heap's array, so the heap can find
/// it without searching.
/// </summary>
public interface IHeapItem<T> : System.IComparable<T>
{
    int HeapIndex { get; set; }
}
