/*
 * Keeps nodes in a List, for Count, indexing and enumeration in insertion order, while linking
 * them into a ring through Next and Previous.
 */
using System.Collections;
using System.Collections.Generic;

public class CircularLinkedList<T> : IEnumerable<T>
{
    public class Node
    {
        public T Value;
        public Node Next;
        public Node Previous;
    }

    protected List<Node> nodes = new List<Node>();

    public int Count { get { return nodes.Count; } }

    public Node this[int index] { get { return nodes[index]; } }

    // The last node's Next is the first, and the first's Previous the last
    public void AddLast(T value)
    {
        Node node = new Node { Value = value };
        // On the first add, first is the new node and its null Previous falls back to itself, so
        // it links to itself; later adds go between the old last node and the first.
        Node first = nodes.Count > 0 ? nodes[0] : node;
        node.Previous = first.Previous ?? node;
        node.Next = first;
        node.Previous.Next = node;
        first.Previous = node;
        nodes.Add(node);
    }

    public IEnumerator<T> GetEnumerator()
    {
        foreach (Node node in nodes)
        {
            yield return node.Value;
        }
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
}
