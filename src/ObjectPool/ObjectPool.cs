using System.Collections.Generic;

namespace ObjectPool
{
    /// <summary>
    /// Fixed set of reusable items: Get hands out a free one (null when none is free), Set takes it back.
    /// </summary>
    public class ObjectPool<T> where T : class
    {
        private List<T> m_FreeItems = new List<T>();

        public void Create(T item)
        {
            m_FreeItems.Add(item);
        }

        public T Get()
        {
            if (m_FreeItems.Count == 0)
            {
                return null;
            }
            T item = m_FreeItems[m_FreeItems.Count - 1];
            m_FreeItems.RemoveAt(m_FreeItems.Count - 1);
            return item;
        }

        public void Set(T item)
        {
            m_FreeItems.Add(item);
        }
    }
}
