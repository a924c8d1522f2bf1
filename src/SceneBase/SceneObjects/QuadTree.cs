using System;
using System.Collections.Generic;

namespace SceneBase.SceneObjects
{
    /// <summary>
    /// A region quad tree over items' boxes. An item is kept by the deepest node whose bounds hold
    /// its whole box at insert time; items lying across a split line or outside the root stay in
    /// the node itself. The tree does not follow moving items: rebuild it (Clear, then Insert).
    /// </summary>
    public class QuadTree<T> where T : IAABB
    {
        const int MAX_ITEMS = 8;
        const int MAX_DEPTH = 8;

        private readonly AABB _bounds;
        private readonly int _depth;
        private readonly List<T> _items = new List<T>();
        private QuadTree<T>[] _children;

        public QuadTree(QuadTree<T> parent, AABB bounds)
        {
            _bounds = bounds;
            _depth = parent == null ? 0 : parent._depth + 1;
        }

        public void Insert(T item)
        {
            if (_children != null)
            {
                AABB box = item.aabb;
                for (int i = 0; i < _children.Length; i++)
                {
                    if (_children[i]._bounds.Contains(box))
                    {
                        _children[i].Insert(item);
                        return;
                    }
                }
            }
            _items.Add(item);
            // A zero-sized node (the default tree) never splits.
            if (_children == null && _items.Count > MAX_ITEMS && _depth < MAX_DEPTH
                && _bounds.xMax > _bounds.xMin && _bounds.yMax > _bounds.yMin)
            {
                Split();
            }
        }

        private void Split()
        {
            float cx = (_bounds.xMin + _bounds.xMax) * 0.5f;
            float cy = (_bounds.yMin + _bounds.yMax) * 0.5f;
            _children = new QuadTree<T>[]
            {
                new QuadTree<T>(this, new AABB(_bounds.xMin, cx, _bounds.yMin, cy)),
                new QuadTree<T>(this, new AABB(cx, _bounds.xMax, _bounds.yMin, cy)),
                new QuadTree<T>(this, new AABB(_bounds.xMin, cx, cy, _bounds.yMax)),
                new QuadTree<T>(this, new AABB(cx, _bounds.xMax, cy, _bounds.yMax)),
            };
            List<T> items = new List<T>(_items);
            _items.Clear();
            for (int i = 0; i < items.Count; i++)
            {
                Insert(items[i]);
            }
        }

        /// <summary>
        /// Finds the item by identity in every node, so it is found even after it has moved.
        /// </summary>
        public void Remove(T item)
        {
            RemoveFrom(item);
        }

        private bool RemoveFrom(T item)
        {
            if (_items.Remove(item))
            {
                return true;
            }
            if (_children != null)
            {
                for (int i = 0; i < _children.Length; i++)
                {
                    if (_children[i].RemoveFrom(item))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public void Clear()
        {
            _items.Clear();
            _children = null;
        }

        /// <summary>
        /// Adds the items whose current box meets the area and that pass the filter.
        /// </summary>
        public void Retrieve(List<T> result, AABB area, Func<T, bool> filter = null)
        {
            for (int i = 0; i < _items.Count; i++)
            {
                T item = _items[i];
                if (area.Intersects(item.aabb) && (filter == null || filter(item)))
                {
                    result.Add(item);
                }
            }
            if (_children != null)
            {
                for (int i = 0; i < _children.Length; i++)
                {
                    if (_children[i]._bounds.Intersects(area))
                    {
                        _children[i].Retrieve(result, area, filter);
                    }
                }
            }
        }
    }
}
