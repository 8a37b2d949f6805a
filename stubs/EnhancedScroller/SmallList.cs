// Stand-in for the EnhancedScroller plug-in fork: a small replacement written from its callers in the launcher, not
// the real library. SmallList is the list the cells' data rows are handed over in. It sits in EnhancedUI.EnhancedScroller
// because some callers (AppScrollWindow, DownloadScrollControl, SearchManager) import only that namespace.
using System.Collections.Generic;

namespace EnhancedUI.EnhancedScroller
{
    public class SmallList<T>
    {
        private readonly List<T> _items = new List<T>();

        public int Count
        {
            get { return _items.Count; }
        }

        public T this[int index]
        {
            get { return _items[index]; }
        }

        public void Add(T item)
        {
            _items.Add(item);
        }
    }
}
