// Stand-in for the EnhancedScroller plug-in fork: a small replacement written from its callers in the launcher, not
// the real library. The cells lie one after another along one axis from the top (or left) edge of the scroller's rect,
// which is the view. Only the cells that lie in the view at the scroll position have cell views, in a container child
// that moves with the scroll position; a view whose cell leaves the view is deactivated and kept for the next
// GetCellView of the same prefab. Only ReloadData, JumpToDataIndex and Snap move the scroll position (nothing drags
// it here), and they move it at once. There is no spacing between cells.
using System.Collections.Generic;
using UnityEngine;

namespace EnhancedUI.EnhancedScroller
{
    public delegate void CellViewSnappedDelegate(EnhancedScroller scroller, int cellIndex, int dataIndex);

    public delegate void ScrollerScrollingChangedDelegate(EnhancedScroller scroller, bool scrolling);

    public class EnhancedScroller : MonoBehaviour
    {
        public enum ScrollDirectionEnum
        {
            Vertical,
            Horizontal
        }

        public enum TweenType
        {
            immediate
        }

        // Set with the scene, as in the inspector: the tag bar scrolls sideways, the lists downwards.
        public ScrollDirectionEnum scrollDirection;

        // Snap watches the cell at this point of the view (a fraction of the view's size from its start; outside 0..1
        // it lies before or after the view) and scrolls so that this point of that cell (a fraction of the cell's size
        // from its start) comes to the start of the view.
        public float snapWatchOffset;
        public float snapCellCenterOffset;
        public bool snapUseCellSpacing;

        public CellViewSnappedDelegate scrollerSnapped;
        public ScrollerScrollingChangedDelegate scrollerScrollingChanged;

        private readonly List<float> _offsets = new List<float>();
        private readonly List<float> _sizes = new List<float>();
        private readonly SortedDictionary<int, EnhancedScrollerCellView> _active = new SortedDictionary<int, EnhancedScrollerCellView>();
        private readonly List<EnhancedScrollerCellView> _recycled = new List<EnhancedScrollerCellView>();
        private readonly Dictionary<EnhancedScrollerCellView, EnhancedScrollerCellView> _prefabs = new Dictionary<EnhancedScrollerCellView, EnhancedScrollerCellView>();
        private RectTransform _container;
        private float _contentSize;
        private float _scrollPosition;

        public IEnhancedScrollerDelegate Delegate { get; set; }

        // The callers set it while they fetch the next page, so that they ask only once.
        public bool ScrollPause { get; set; }

        private float ViewSize
        {
            get
            {
                RectTransform rt = transform as RectTransform;
                if (rt == null)
                {
                    return 0f;
                }
                return scrollDirection == ScrollDirectionEnum.Vertical ? rt.rect.height : rt.rect.width;
            }
        }

        private RectTransform Container
        {
            get
            {
                if (_container == null)
                {
                    _container = new GameObject("Container").AddComponent<RectTransform>();
                    _container.SetParent(transform, false);
                    _container.anchorMin = Vector2.zero;
                    _container.anchorMax = new Vector2(1f, 1f);
                    _container.sizeDelta = Vector2.zero;
                }
                return _container;
            }
        }

        // Asks the delegate for the cells anew and shows those in view; the scroll position becomes the given
        // fraction of the way to the end.
        public void ReloadData(float scrollPositionFactor = 0)
        {
            foreach (EnhancedScrollerCellView view in _active.Values)
            {
                Recycle(view);
            }
            _active.Clear();
            _offsets.Clear();
            _sizes.Clear();
            _contentSize = 0f;
            int count = Delegate != null ? Delegate.GetNumberOfCells(this) : 0;
            for (int i = 0; i < count; i++)
            {
                float size = Delegate.GetCellViewSize(this, i);
                _offsets.Add(_contentSize);
                _sizes.Add(size);
                _contentSize += size;
            }
            _scrollPosition = scrollPositionFactor * System.Math.Max(0f, _contentSize - ViewSize);
            ShowCellsInView();
        }

        public void RefreshActiveCellViews()
        {
            RefreshActiveCellViews(EnhancedScrollerCellView.RefreshTag.NORMAL);
        }

        public void RefreshActiveCellViews(EnhancedScrollerCellView.RefreshTag tag)
        {
            foreach (EnhancedScrollerCellView view in new List<EnhancedScrollerCellView>(_active.Values))
            {
                if (view != null)
                {
                    view.RefreshCellView(tag);
                }
            }
        }

        public void RefreshActiveCellViews(int tag)
        {
            foreach (EnhancedScrollerCellView view in new List<EnhancedScrollerCellView>(_active.Values))
            {
                if (view != null)
                {
                    view.RefreshCellView(tag);
                }
            }
        }

        // Destroys every cell view, active or kept, and forgets the cells until the next ReloadData.
        public void ClearAll()
        {
            foreach (EnhancedScrollerCellView view in _active.Values)
            {
                if (view != null)
                {
                    Destroy(view.gameObject);
                }
            }
            foreach (EnhancedScrollerCellView view in _recycled)
            {
                if (view != null)
                {
                    Destroy(view.gameObject);
                }
            }
            _active.Clear();
            _recycled.Clear();
            _prefabs.Clear();
            _offsets.Clear();
            _sizes.Clear();
            _contentSize = 0f;
            _scrollPosition = 0f;
        }

        // Called by the delegate: a kept view of this prefab, or a new copy of it, active under the container.
        public EnhancedScrollerCellView GetCellView(EnhancedScrollerCellView prefab)
        {
            _recycled.RemoveAll(v => v == null);
            for (int i = 0; i < _recycled.Count; i++)
            {
                EnhancedScrollerCellView kept = _recycled[i];
                EnhancedScrollerCellView keptPrefab;
                if (_prefabs.TryGetValue(kept, out keptPrefab) && keptPrefab == prefab)
                {
                    _recycled.RemoveAt(i);
                    kept.gameObject.SetActive(true);
                    return kept;
                }
            }
            EnhancedScrollerCellView view = Instantiate(prefab, Container, false);
            view.gameObject.SetActive(true);
            _prefabs[view] = prefab;
            return view;
        }

        // Scrolls so that this point of the cell (a fraction of its size) lies at this point of the view (a fraction
        // of its size), as far as the ends allow.
        public void JumpToDataIndex(int dataIndex, float scrollerOffset, float cellOffset, bool useSpacing, TweenType tweenType, float tweenTime)
        {
            if (_offsets.Count == 0)
            {
                return;
            }
            dataIndex = Mathf.Clamp(dataIndex, 0, _offsets.Count - 1);
            SetScrollPosition(_offsets[dataIndex] + cellOffset * _sizes[dataIndex] - scrollerOffset * ViewSize);
        }

        public void Snap()
        {
            if (_offsets.Count == 0)
            {
                return;
            }
            float watched = _scrollPosition + snapWatchOffset * ViewSize;
            int index = 0;
            while (index + 1 < _offsets.Count && _offsets[index + 1] <= watched)
            {
                index++;
            }
            JumpToDataIndex(index, 0f, snapCellCenterOffset, snapUseCellSpacing, TweenType.immediate, 0f);
            if (scrollerSnapped != null)
            {
                scrollerSnapped(this, index, index);
            }
        }

        // True when all the delegate's cells fit in the view at once.
        public bool IsSingelPage()
        {
            float size = 0f;
            int count = Delegate != null ? Delegate.GetNumberOfCells(this) : 0;
            for (int i = 0; i < count; i++)
            {
                size += Delegate.GetCellViewSize(this, i);
            }
            return size <= ViewSize;
        }

        // The active cell views keep their look through the next time they are disabled.
        public void DontClearCache()
        {
            foreach (EnhancedScrollerCellView view in _active.Values)
            {
                if (view != null)
                {
                    view.DontClearCache();
                }
            }
        }

        private void SetScrollPosition(float position)
        {
            position = Mathf.Clamp(position, 0f, System.Math.Max(0f, _contentSize - ViewSize));
            if (position == _scrollPosition)
            {
                return;
            }
            if (scrollerScrollingChanged != null)
            {
                scrollerScrollingChanged(this, true);
            }
            _scrollPosition = position;
            ShowCellsInView();
            if (scrollerScrollingChanged != null)
            {
                scrollerScrollingChanged(this, false);
            }
        }

        private void ShowCellsInView()
        {
            float start = _scrollPosition;
            float end = _scrollPosition + ViewSize;
            foreach (int index in new List<int>(_active.Keys))
            {
                if (_offsets[index] >= end || _offsets[index] + _sizes[index] <= start)
                {
                    Recycle(_active[index]);
                    _active.Remove(index);
                }
            }
            for (int i = 0; i < _offsets.Count && _offsets[i] < end; i++)
            {
                if (_offsets[i] + _sizes[i] > start && !_active.ContainsKey(i))
                {
                    EnhancedScrollerCellView view = Delegate.GetCellView(this, i, i);
                    if (view != null)
                    {
                        _active[i] = view;
                        Place(view, i);
                    }
                }
            }
            Container.anchoredPosition = scrollDirection == ScrollDirectionEnum.Vertical
                ? new Vector2(0f, _scrollPosition)
                : new Vector2(-_scrollPosition, 0f);
        }

        // Puts the view at its cell's offset from the container's top left corner, sized to the cell along the axis.
        private void Place(EnhancedScrollerCellView view, int index)
        {
            RectTransform rt = view.rectTransform;
            if (rt.parent != Container)
            {
                rt.SetParent(Container, false);
            }
            Rect r = rt.rect;
            Vector2 size = scrollDirection == ScrollDirectionEnum.Vertical
                ? new Vector2(r.width, _sizes[index])
                : new Vector2(_sizes[index], r.height);
            rt.anchorMin = new Vector2(0f, 1f);
            rt.anchorMax = new Vector2(0f, 1f);
            rt.sizeDelta = size;
            Vector2 pivot = rt.pivot;
            Vector2 corner = scrollDirection == ScrollDirectionEnum.Vertical
                ? new Vector2(0f, -_offsets[index])
                : new Vector2(_offsets[index], 0f);
            rt.anchoredPosition = new Vector2(corner.x + pivot.x * size.x, corner.y - (1f - pivot.y) * size.y);
        }

        private void Recycle(EnhancedScrollerCellView view)
        {
            if (view != null)
            {
                view.gameObject.SetActive(false);
                _recycled.Add(view);
            }
        }
    }
}
