/*
 * A lock-free first-in, first-out queue built as a singly linked list with a dummy head node. The
 * first real item is always _head.Next, and the head node's own Item is already consumed. Enqueue
 * links a new node after the tail with CompareExchange and then swings _tail to it. TryDequeue
 * moves _head to its successor and reads that node's Item. Either side first pushes a lagging
 * _tail forward when it finds one.
 */
using System.Threading;
using UnityEngine;

public class ThreadSafeQueue<T>
{
    class Node<K>
    {
        internal K Item;
        internal Node<K> Next;

        public Node(K item, Node<K> next)
        {
            Item = item;
            Next = next;
        }
    }

    Node<T> _head;
    Node<T> _tail;

    public ThreadSafeQueue()
    {
        _head = new Node<T>(default(T), null);
        _tail = _head;
    }

    public ThreadSafeQueue(int capacity)
    {
        _head = new Node<T>(default(T), null);
        _tail = _head;
    }

	// 线程队列是不是空队列
    public bool IsEmpty
    {
        // This is a snapshot that another thread can change right after it is read.
        get { return _head.Next == null; }
    }

    public void EnqueueSafe(T item)
    {
        Enqueue(item);
    }

    public void Enqueue(T item)
    {
        var cell = new Node<T>(item, null);
        while (true)
        {
            Node<T> curTail = _tail;
            Node<T> curTailNext = curTail.Next;
            // Re-reading _tail confirms that curTail and its Next were read as a consistent pair;
            // otherwise the loop retries.
            if (curTail == _tail)
            {
                if (curTailNext == null)
                {
                    // The link succeeds only if the tail's Next is still null. A thread that loses
                    // this race loops and tries again on the new tail.
                    if (Interlocked.CompareExchange(ref curTail.Next, cell, curTailNext) == curTailNext)
                    {
                        // If this swing fails, another thread has already advanced _tail, so the
                        // enqueue is still complete.
                        Interlocked.CompareExchange(ref _tail, cell, curTail);
                        return;
                    }
                }
                else
                {
                    Interlocked.CompareExchange(ref _tail, curTailNext, curTail);
                }
            }
        }
    }

    /// <summary>
    /// 出队列
    /// </summary>
    public void Clear(out T t)
    {
        while (TryDequeue(out t)) ;
    }

    public bool TryDequeue(out T result)
    {
        result = default(T);
        int count = 0;
        do
        {
            Node<T> curHead = _head;
            Node<T> curTail = _tail;
            Node<T> curHeadNext = curHead.Next;
            if (curHead == _head)
            {
                if (curHeadNext == null)
                {
                    result = default(T);
                    return false;
                }
                else if (curHead == curTail)
                    Interlocked.CompareExchange(ref _tail, curHeadNext, curTail);
                else
                {
                    // The item is read before the swap. Once the swap succeeds, curHeadNext
                    // becomes the new dummy head.
                    result = curHeadNext.Item;
                    if (Interlocked.CompareExchange(ref _head, curHeadNext, curHead) == curHead)
                    {
                        break;
                    }
                }
            }
            count++;
        } while (count <= 100000);
        if (count > 100000)
        {
            result = default(T);
            Debug.LogError("ThreadSafeQueue TryDequeue Failed!");
        }

        return true;
    }
}
