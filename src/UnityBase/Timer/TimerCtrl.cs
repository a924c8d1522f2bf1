/*
 * Runs timers from a frame loop. Create stores a pooled handler under a key and inserts that key
 * into a list ordered by priority. DoUpdate walks the list on each call and fires handlers whose
 * due time has been reached, measured in seconds or in counted DoUpdate calls. ClearTimer only
 * marks a handler and queues its key; DoClearHandler removes queued handlers at the start and end
 * of DoUpdate, so clearing never shortens the list during the walk. ParseTimer pauses a handler by
 * recording when it stopped and shifts its due time on resume.
 */
using System.Collections.Generic;
using UnityBase.ObjPool;

namespace UnityBase.Timer
{
    public class TimerCtrl
    {
        /// <summary>
        /// Time.time as read by the last DoUpdate. Every due-time check and pause shift uses this
        /// snapshot, not a live clock.
        /// </summary>
        private float _currTime;
        /// <summary>间隔时间(单位秒)。</summary>
        private float _delta;
        /// <summary>
        /// Counts DoUpdate calls not skipped by pause. Frame timers compare against this, not
        /// against Unity's frame count.
        /// </summary>
        private int _currFrame;
        private int _count;//定时器数量
        /// <summary>
        /// Source of keys for timers created with cover false; it starts at 0 in each controller.
        /// </summary>
        private uint _index;//定时器索引

        private Dictionary<object, TimerHandler> _handlerDic = new Dictionary<object, TimerHandler>();
        /// <summary>
        /// Keys in ascending priority order, with equal priorities in insertion order. DoUpdate
        /// walks it from the front.
        /// </summary>
        private List<object> _hanlerList = new List<object>();

        /// <summary>
        /// Keys cleared since the last DoClearHandler.
        /// </summary>
        private List<object> _clearedKeys = new List<object>();

        /// <summary>
        /// False by default, so until StartUpdate only forceRun timers fire.
        /// </summary>
        private bool _isRun = false;//是否运行定时器
        public bool pause { get; set; }
        public void StartUpdate()
        {
            _isRun = true;
        }
        public void StopUpdate()
        {
            _isRun = false;
        }
        /// <summary>定时器数量</summary>
        public int count
        {
            get { return _count; }
        }



        /// <summary>
        /// 执行定时器(帧循环)，由上层逻辑驱动
        /// </summary>
        public void DoUpdate()
        {
            // pause skips the whole pass: frames are not counted and queued clears wait.
            if (pause)
            {
                return;
            }
            //先清理定时器
            DoClearHandler();

            _currFrame++;
            _currTime = UnityEngine.Time.time;
            _delta = UnityEngine.Time.deltaTime;
            TimerHandler handler;
            object key;


            for (int i = 0; i < _hanlerList.Count; i++)
            {
                key = _hanlerList[i];
                handler = _handlerDic[key];
                // Cached so DoClearHandler can find the key without a search.
                handler.listIndex = i;

                //判断是否暂停
                if (!_isRun && !handler.forceRun)
                    continue;


                if (handler.isDisposed || handler.isPaused)
                {
                    continue;
                }

                // Due times are not moved while the controller is stopped, so after StartUpdate a
                // repeating timer fires once for each period it missed.
                float efT = GetCurTime(handler.userFrame);
                //执行
                if (efT >= handler.exeTime)
                {
                    OnTimerEvent method = handler.method;
                    object args = handler.args;
                    if (handler.repeat)//执行
                    {
                        // A repeating timer catches up: if several periods passed since the last
                        // pass, it fires once per missed period in this pass. The loop stops if
                        // the callback clears, pauses, or stops repeating the timer. With a delay
                        // of 0 it fires once per pass.
                        while (efT >= handler.exeTime && _handlerDic.ContainsKey(key) && handler.repeat && !handler.isDisposed && !handler.isPaused)
                        {
                            // For example, with exeTime 1.0, delay 0.25 and current time 1.6, it
                            // fires three times (due at 1.0, 1.25 and 1.5), each call gets the
                            // same _delta, and exeTime ends at 1.75.
                            handler.exeTime += handler.delay;//先更新时间,再执行
                            method(args, _delta);
                            if (handler.delay <= 0)
                                break;
                        }
                    }
                    else
                    {
                        // Cleared before the call so the callback can create a timer under the
                        // same key. Create then revives the disposed handler, and DoClearHandler
                        // skips it because it is no longer disposed.
                        ClearTimer(key);
                        method(args, _delta);
                    }
                }
            }
            // Removes timers that callbacks cleared during this pass.
            DoClearHandler();
        }

        /// <summary>
        /// 获得当前计时时间
        /// </summary>
        public float GetCurTime(bool useFrame)
        {
            if (!useFrame)
            {
                return _currTime;
            }
            else
            {
                return _currFrame;
            }
        }


        /// <summary>
        /// 根据时间或帧数创建定时器(时间单位 秒)
        /// </summary>
        public object Create(bool useFrame, bool repeat, float frequence, OnTimerEvent method, object args = null, float delay = 0f, bool cover = true, bool forceRun = false, int priority = 0)
        {
            TimerHandler handler = null;
            object key;
            if (cover)//覆盖定时器
            {
                // With cover, the delegate itself is the key. Delegates to the same method and
                // target compare equal, so creating again replaces the existing timer.
                key = method;
                _handlerDic.TryGetValue(key, out handler);
            }
            else
            {
                // Each new key is a boxed uint; keys match by their value.
                key = _index++;
            }

            // Before the first DoUpdate _currTime is 0, so a time timer created then starts from
            // Time.time.
            if (_currTime <= 0)
            {
                _currTime = UnityEngine.Time.time;
            }

            // A handler that was cleared but not yet removed is reused and counted again, since
            // ClearTimer already lowered the count.
            if (handler != null && handler.isDisposed)
                _count++;
            if (handler == null)
            {
                handler = UB.objPool.GetObj<TimerHandler>();
                _handlerDic[key] = handler;
                handler.listIndex = -1;
                AddHandleToList(key, priority, true);
                _count++;
            }
            else if (handler.priority != priority)
            {
                // An existing handler with a new priority is moved. AddHandleToList still sees the
                // old priority field, but it skips the handler's own key.
                AddHandleToList(key, priority, false);
            }

            handler.userFrame = useFrame;
            handler.repeat = repeat;
            handler.delay = frequence;
            handler.method = method;
            handler.args = args;
            // For example, at time 10 with frequence 2 and delay 0.5, the first fire is at 12.5,
            // and a repeating timer then fires every 2 seconds. For frame timers the units are
            // DoUpdate counts.
            handler.exeTime = frequence + GetCurTime(useFrame) + delay;
            handler.forceRun = forceRun;
            handler.priority = priority;
            // Clears the disposed and paused state, so creating a paused timer again unpauses it.
            handler.Reset();
            return key;
        }

        /// <summary>
        /// 把定时器句柄加入列表中，按优先级排序
        /// </summary>
        private void AddHandleToList(object key, int priority, bool isNew)
        {
            int oldIndex = -1;//如果是刷新，则记录原来的索引
            int newIndex = -1;//寻找插入的位置
            object curKey;
            TimerHandler curHandler;
            // Scans from the end for the last key whose priority is <= the new one and inserts
            // after it. Priorities [0, 0, 5] with a new 3 give index 2, which yields [0, 0, 3, 5].
            for (int i = _hanlerList.Count - 1; i >= 0; i--)
            {
                curKey = _hanlerList[i];
                if (curKey.Equals(key))
                {
                    oldIndex = i;
                }
                else if (newIndex < 0)
                {
                    curHandler = _handlerDic[curKey];
                    if (priority >= curHandler.priority)//插到相同优先级后面
                    {
                        newIndex = i + 1;
                    }
                }

                if (newIndex >= 0)
                {
                    if (isNew || oldIndex >= 0)//新定时器跳出循环，老定时器要找到原来的位置后才能跳出循环
                        break;
                }
            }

            // If no such key exists, because every priority is higher or the list is empty, the
            // key goes to the front.
            if (newIndex < 0)
            {
                newIndex = 0;
            }
            if (newIndex == oldIndex)//位置没变
                return;

            // Insert-then-remove here and remove-then-insert below keep both indices valid, since
            // each change happens beyond the other index.
            if (newIndex > oldIndex)//插入新位置在原位置之后
            {
                _hanlerList.Insert(newIndex, key);
                if (!isNew && oldIndex >= 0)//刷新定时器
                {
                    _hanlerList.RemoveAt(oldIndex);
                }
            }
            else//插入新位置在原位置之前
            {
                if (!isNew && oldIndex >= 0)//刷新定时器
                {
                    _hanlerList.RemoveAt(oldIndex);
                }
                _hanlerList.Insert(newIndex, key);
            }
        }


        /// <summary>
        /// 清理定时器
        /// </summary>
        public void ClearTimer(object key)
        {
            TimerHandler handler = null;
            _handlerDic.TryGetValue(key, out handler);
            // Unknown or already cleared keys are ignored, so clearing twice lowers count only
            // once.
            if (handler == null || handler.isDisposed)
                return;

            handler.Clear();
            _clearedKeys.Add(key);
            _count--;
        }

        /// <summary>
        /// 清理定时器
        /// </summary>
        public void ClearTimerFunc(OnTimerEvent method)
        {
            ClearTimer(method);
        }

        private void DoClearHandler()
        {
            object key;
            TimerHandler handler = null;
            for (int i = 0, len = _clearedKeys.Count; i < len; i++)
            {
                key = _clearedKeys[i];
                if (key != null)
                {
                    handler = null;
                    _handlerDic.TryGetValue(key, out handler);
                    if (handler != null && handler.isDisposed)
                    {
                        _handlerDic.Remove(key);
                        // Falls back to a search when the cached index no longer points at the
                        // key; handler.Clear in ClearTimer sets it to -1.
                        if (handler.listIndex < 0 || handler.listIndex >= _hanlerList.Count
                            || _hanlerList[handler.listIndex] != key)
                        {
                            handler.listIndex = _hanlerList.IndexOf(key);
                        }
                        _hanlerList.RemoveAt(handler.listIndex);
                        handler.Dispose();
                    }
                }
            }
            _clearedKeys.Clear();
        }

        /// <summary>
        /// 暂停定时器
        /// </summary>
        public void ParseTimer(object key, bool parse)
        {
            TimerHandler handler = null;
            _handlerDic.TryGetValue(key, out handler);
            // Pausing a paused timer, or resuming a running one, does nothing.
            if (handler == null || handler.isDisposed || parse == handler.isPaused)
                return;

            if (parse)//暂停
            {
                handler.pauseStartTime = GetCurTime(handler.userFrame);
            }
            else//启动
            {
                // For example, with exeTime 12, paused at 10 and resumed at 13, exeTime becomes
                // 15, keeping the 2 seconds that were left.
                handler.exeTime += GetCurTime(handler.userFrame) - handler.pauseStartTime;
                handler.pauseStartTime = -1f;
            }
        }


        /// <summary>
        /// 暂停定时器
        /// </summary>
        public void ParseTimerFunc(OnTimerEvent method, bool parse)
        {
            ParseTimer(method, parse);
        }
    }
}
