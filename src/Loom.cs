/*
 * Lets code on any thread schedule actions onto Unity's main thread: on the next Update, after a
 * delay in seconds, or after a delay in frames. It also runs work on the thread pool with a cap on
 * how many items run at once. Immediate actions go to mActions and delayed ones to mDelayed.
 * Update drains both queues, runs the delayed items that are due and requeues the rest. A Loom
 * must exist first, through Initialize or one placed in a scene, because Awake records the main
 * thread and Current, which every queue method uses.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using UnityEngine;

public class Loom : MonoBehaviour
{
    private const string TAG = "Loom";
    
    public static int sMaxThreads = 8;
    private static int sNumThreads;
	
	// 主线程中待执行的事件
    private readonly ThreadSafeQueue<Action> mActions = new ThreadSafeQueue<Action>(100);
    private readonly ThreadSafeQueue<DelayedQueueItem> mDelayed = new ThreadSafeQueue<DelayedQueueItem>(100);
    private readonly List<DelayedQueueItem> mDelayTemp = new List<DelayedQueueItem>();
    
    private static Loom sCurrent;
    private static bool sInitialized;
    // Engine time and frame count may only be read on the main thread; other threads take them
    // as of the last Update.
    private static Thread sMainThread;
    private float mTime;
    private int mFrameCount;

    public static void Initialize()
    {
        if (!sInitialized)
        {
            if (!Application.isPlaying)
            {
                return;
            }
            sInitialized = true;
            var g = new GameObject(TAG);
            sCurrent = g.AddComponent<Loom>();
        }
    }

    public static Loom Current
    {
        get
        {
            return sCurrent;
        }
    }

    void Awake()
    {
        sCurrent = this;
        sInitialized = true;
        sMainThread = Thread.CurrentThread;
        // The object is kept across scene loads so queued actions keep running.
        DontDestroyOnLoad(this);
    }

    public void QueueOnMainThread(Action action)
    {
        QueueOnMainThread(action, 0f);
    }

    public void QueueOnMainThread(Action action, float time)
    {
        // Delays of 0.001 s or less are treated as immediate and run on the next Update.
        if (time > 0.001f)
        {
            Current.mDelayed.EnqueueSafe(
                new DelayedQueueItem
                {
                    Time = (Thread.CurrentThread == sMainThread ? Time.time : Current.mTime) + time,
                    Action = action
                });
        }
        else
        {
            Current.mActions.EnqueueSafe(action);
        }
    }

    // delayFrame: 1 = single frame
    public void QueueOnMainThreadWaitFrame(Action action, int delayFrame)
    {
        // For example, delayFrame 1 queued from the main thread on frame 100 runs in the first
        // Update where frameCount is at least 101. A negative delay is already due, so it runs on
        // the next Update.
        if (delayFrame != 0)
        {
            Current.mDelayed.EnqueueSafe(
                new DelayedQueueItem
                {
                    IsDelayFrame = true,
                    Frame = (Thread.CurrentThread == sMainThread ? Time.frameCount : Current.mFrameCount) + delayFrame,
                    Action = action
                });
        }
        else
        {
            Current.mActions.EnqueueSafe(action);
        }
    }

    public Thread RunAsync(Action a)
    {
        // Blocks the calling thread, polling every millisecond, while sMaxThreads items are
        // running. The counter goes up here and down in RunAction's finally, so an action that
        // throws still frees its slot.
        while (sNumThreads >= sMaxThreads)
        {
            Thread.Sleep(1);
        }
        Interlocked.Increment(ref sNumThreads);
        ThreadPool.QueueUserWorkItem(RunAction, a);
        return null;
    }

    private void RunAction(object action)
    {
        try
        {
            ((Action)action)();
        }
        catch(Exception e)
        {
            // Exceptions are logged here and not rethrown, so they do not reach the pool thread.
            Debug.LogError($"RunAction Error:{e}");
        }
        finally
        {
            Interlocked.Decrement(ref sNumThreads);
        }
    }

    void OnDisable()
    {
        // Only the current instance clears sCurrent. sInitialized stays true, so Initialize does
        // not create another Loom afterwards.
        if (sCurrent == this)
        {
            sCurrent = null;
        }
    }

    /// <summary>
    /// Frame is used when IsDelayFrame is set; otherwise Time is used.
    /// </summary>
    private struct DelayedQueueItem
    {
        public bool IsDelayFrame;
        public int Frame;
        public float Time;
        public Action Action;
    }

    void Update()
    {
        // These snapshots are the time and frame that other threads base their delays on.
        mTime = Time.time;
        mFrameCount = Time.frameCount;
        // Actions queued by other actions during this loop also run in it, because dequeuing
        // continues until the queue is empty.
        while (mActions.TryDequeue(out var action))
        {
            action();
        }

        // Items that are not yet due are set aside and re-enqueued after the loop. Pushing them
        // straight back would make the while loop dequeue them again without end.
        mDelayTemp.Clear();
        while (mDelayed.TryDequeue(out var item))
        {
            if (item.IsDelayFrame)
            {
                if (item.Frame <= Time.frameCount)
                {
                    item.Action();
                }
                else
                {
                    mDelayTemp.Add(item);
                }
            }
            else
            {
                if (item.Time <= Time.time)
                {
                    item.Action();
                }
                else
                {
                    mDelayTemp.Add(item);
                }
            }
        }

        foreach (var item in mDelayTemp)
        {
            mDelayed.Enqueue(item);
        }
    }
}
