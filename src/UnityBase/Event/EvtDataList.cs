/*
 * Keeps one event id's listeners as pooled EvtData entries sorted by ascending priority, with
 * equal priorities in insertion order, and calls them in that order. During a dispatch, removals
 * and once-listeners only clear their entry and set hasDirty; when the outermost Event call
 * finishes, CheckDirty removes and disposes the cleared entries, so indices stay stable while
 * callbacks run. Dispose hands the list back to the event manager.
 */
using UnityBase.ObjPool;
using System.Collections.Generic;

namespace UnityBase.Event
{
    public class EvtDataList : List<EvtData>, IRecyclable
    {
        /// <summary>
        /// True while a dispatch runs; it makes RemoveEvt defer removal instead of shifting indices
        /// under the loop.
        /// </summary>
        public bool evting;
        /// <summary>
        /// Set when cleared entries still sit in the list, giving CheckDirty work to do.
        /// </summary>
        public bool hasDirty;

        public EvtData AddEvt(EvtCallback listener, object attachParam = null, bool once = false, int priority = 0)
        {
            if (listener == null)
            {
                return null;
            }
            EvtData evd = null;
            // Listeners are matched by delegate equality, so the same method on the same target
            // counts as one listener.
            for (int i = 0; i < Count; i++)
            {
                EvtData tmp = this[i];
                if (tmp != null && tmp.callback == listener)
                {
                    evd = tmp;
                    break;
                }
            }
            if (evd == null)
            {
                evd = UB.objPool.GetObj<EvtData>();
                evd.callback = listener;
                evd.priority = priority;
                int index = 0;
                // Scans from the end for the last entry whose priority is at most the new one and
                // inserts after it. Example: for priorities [0, 5, 5, 10], a new 5 goes to index
                // 3, after both fives; a priority below all of them stays at index 0.
                for (int i = Count - 1; i >= 0; i--)
                {
                    if (priority >= this[i].priority)
                    {
                        index = i + 1;
                        break;
                    }
                }
                Insert(index, evd);
            }
            // This applies to new and existing entries alike, so re-adding a callback updates its
            // parameter and once flag but keeps its first priority and position.
            evd.attachParam = attachParam;
            evd.once = once;
            return evd;
        }

        public void RemoveEvt(EvtCallback listener)
        {
            if (listener == null)
            {
                return;
            }
            for (int i = 0; i < Count; ++i)
            {
                EvtData evd = this[i];
                if (evd != null && evd.callback == listener)
                {
                    // The entry is cleared either way; during a dispatch it stays in place so the
                    // loop's indices do not shift.
                    evd.Clear();
                    if (evting)
                    {
                        hasDirty = true;
                        return;
                    }
                    else
                    {
                        // Outside a dispatch the entry is removed and returned to the pool at
                        // once.
                        RemoveAt(i);
                        evd.Dispose();
                        return;
                    }
                }
            }
        }

        public void Event(object value = null)
        {
            // A listener may dispatch this event again; only the outermost call ends the
            // dispatch and removes the cleared entries.
            bool outer = !evting;
            evting = true;
            for (int i = 0; i < Count;)
            {
                EvtData evd = this[i];
                if (evd != null)
                {
                    // Read into locals first, so the call below still uses them after a once-entry
                    // has been cleared.
                    EvtCallback callback = evd.callback;
                    object attachParam = evd.attachParam;
                    if (evd.once)
                    {
                        evd.Clear();
                        hasDirty = true;
                    }
                    callback?.Invoke(value, attachParam);
                    // A listener added by the callback with a lower priority is inserted before
                    // this entry and shifts it; go on after the entry's new place.
                    if (i >= Count || this[i] != evd)
                    {
                        // Example: for [A(5), B(10)], B's callback adds C(0), giving [C, A, B]; i
                        // was 1, IndexOf gives 2, and the loop moves on to 3 and ends.
                        i = IndexOf(evd);
                    }
                }
                ++i;
            }
            if (outer)
            {
                evting = false;
                CheckDirty();
            }
        }

        public void CheckDirty()
        {
            // With no flag set, the scan is skipped, because removals outside a dispatch already
            // happened directly.
            if (!hasDirty)
            {
                return;
            }
            // Walks backward, so RemoveAt does not skip the entry that follows a removed one.
            for (int i = Count - 1; i >= 0; --i)
            {
                EvtData evd = this[i];
                if (evd == null || evd.isClear)
                {
                    this.RemoveAt(i);
                    evd?.Dispose();
                }
            }
            hasDirty = false;
        }

        public void ClearEDs()
        {
            // Returns every entry to the pool and then empties the list; the list object itself
            // stays usable.
            for (int i = Count - 1; i >= 0; --i)
            {
                EvtData evd = this[i];
                evd?.Dispose();
            }
            this.Clear();
        }

        public void ResetData()
        {
            // On pool reset, all entries are dropped and both flags are cleared, so a reused list
            // starts idle.
            ClearEDs();
            evting = false;
            hasDirty = false;
        }

        public void GiveUp()
        {
            ClearEDs();
        }

        public void Dispose()
        {
            // Dispose recycles the list through the event manager instead of tearing it down;
            // EvtCtrl calls it for every list it clears.
            RecycleSelf();
        }

        public void RecycleSelf()
        {
            UB.evtMgr.RecycleEvtDataList(this);
        }
    }
}
