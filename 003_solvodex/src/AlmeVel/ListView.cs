/*
 * Lays out a vertical list by hand: each added item is wrapped in a Row under the "content" child,
 * and one scroll offset, from minus the content height up to zero, shifts all rows. Wheel and
 * left-button drag events propose a new offset that CanScroll accepts or refuses. Accepted
 * changes, added rows and resizes only set a dirty flag. The next Update then recomputes content
 * height, row positions and visibility, and lastly the scroll bar.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace AlmeVel
{
    public class ListView : UIBehaviour, IBeginDragHandler, IEndDragHandler, IScrollHandler, IInitializePotentialDragHandler, IDragHandler
    {
        public GameObject ListRow;
        /// <summary>
        /// Looked up in OnEnable by child name: "scrollBar", "scrollBar/handle" and "content".
        /// </summary>
        ComRef<RectTransform> _scrollBar;
        ComRef<RectTransform> _scrollBarHandle;
        ComRef<RectTransform> _content;

        /// <summary>
        /// Sum of each row's height plus RowPadding; _scrollOffset stays between minus this value
        /// and zero, and more negative values move the rows upward.
        /// </summary>
        float _contentHeight;
        float _scrollOffset;

        class Row
        {
            public Row(ListView parent, RectTransform content, float rowHeight, Vector2 margin)
            {
                // The row is sized before it has a parent, so the width request becomes a
                // sizeDelta of -2 * margin.x; once under content the row is two margins narrower,
                // and UpdateRows sets its left edge at margin.x. The vertical anchors coincide at
                // the top, so rowHeight can read the height straight from sizeDelta.y.
                GameObject gameObj = new GameObject();
                _row = gameObj.AddComponent<RectTransform>();
                _row.name = content.name;
                _row.anchorMin = new Vector2(0.0f, 1.0f);
                _row.anchorMax = new Vector2(1.0f, 1.0f);
                _row.pivot = new Vector2(0.0f, 1.0f);
                _row.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, rowHeight);
                _row.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, -margin.x * 2);
                content.anchorMin = new Vector2(0.0f, 0.0f);
                content.anchorMax = new Vector2(1.0f, 1.0f);
                content.sizeDelta = new Vector2(0, 0);
                content.SetParent(_row, false);
            }

            public float rowHeight
            {
                get
                {
                    return _row.sizeDelta.y;
                }
                set
                {
                    Vector2 size = _row.sizeDelta;
                    size.y = value;
                    _row.sizeDelta = size;
                }
            }

            public Vector2 Position
            {
                get
                {
                    return _row.anchoredPosition;
                }
                set
                {
                    _row.anchoredPosition = value;
                }
            }

            public bool EnableBlending
            {
                get
                {
                    return _blendEnabled;
                }
                set
                {
                    _blendEnabled = value;
                }
            }

            public bool Active
            {
                get
                {
                    return _row.gameObject.activeSelf;
                }
                set
                {
                    _row.gameObject.SetActive(value);
                }
            }

            public void SetParent(RectTransform parent)
            {
                _row.SetParent(parent, false);
            }

            public void Destroy()
            {
                Object.Destroy(_row);
                _row = null;
            }

            public void Update()
            {
            }

            private RectTransform _row;
            private bool _blendEnabled;
        }

        List<Row> _rows = new List<Row>();

        public bool ScrollbarVisible = true;
        public int RowPadding = 1;
        public int ScrollBarWidth = 10;
        public Vector2 Margin = new Vector2(10, 10);
        /// <summary>
        /// Multiplier on vertical pointer travel in OnDrag: at 1, a 40-pixel drag moves the offset
        /// by 40.
        /// </summary>
        public float _dragIntensity = 1.0f;

        Vector2 _lastCursor = new Vector2(0f, 0f);

        /// <summary>
        /// Adds 20 copies of the ListRow prefab, 30 high each; the prefab needs a child "Text" with
        /// a Text component.
        /// </summary>
        private void AddTestData()
        {
            for (int i = 0; i < 20; ++i)
            {
                GameObject item = (GameObject)Instantiate(ListRow);
                item.name = "Item " + i;
                item.transform.Find("Text").GetComponent<Text>().text = item.name;
                AddRow(item.transform as RectTransform, 30);
            }
        }

        void Start()
        {
            AddTestData();

            MarkDirty(true);
        }

        void OnEnable()
        {
            base.OnEnable();
            _scrollBar = new ComRef<RectTransform>(() => { return transform.Find("scrollBar") as RectTransform; });
            _scrollBarHandle = new ComRef<RectTransform>(() => { return transform.Find("scrollBar/handle") as RectTransform; });
            _content = new ComRef<RectTransform>(() => { return transform.Find("content") as RectTransform; });

            _scrollOffset = 0;
            
            MarkDirty(true);
        }                  

        /// <summary>
        /// Padding follows every row, the last included: 20 rows of 30 with padding 1 give 620.
        /// </summary>
        void UpdateContentHeight()
        {
            _contentHeight = 0;
            for (int i = 0; i < _rows.Count; ++i)
            {
                _contentHeight += _rows[i].rowHeight + RowPadding;
            }
        }

        bool _dirty = true;
        private void MarkDirty(bool dirty = true)
        {
            _dirty = dirty;
        }

        /// <summary>
        /// The handle is moved down by the share of rows before the first displayed one and sized
        /// by the visible share of content, both times the bar height: with 20 rows, first row 2,
        /// view 280 and content 620, it sits 10% down and covers about 45% of the bar.
        /// </summary>
        void UpdateScrollBar()
        {    
            _scrollBar.Ref.gameObject.SetActive(ScrollbarVisible);
            if (!ScrollbarVisible)
            {
                return;
            }
            
            if (DisplayCount() >= _rows.Count)
            {
                _scrollBar.Ref.gameObject.SetActive(false);
                return;
            }

            _scrollBar.Ref.gameObject.SetActive(true);
            _scrollBar.Ref.sizeDelta = new Vector2(ScrollBarWidth, 0);
            
            float locationPercent = ((float)FirstDisplayRow(_scrollOffset) / (float)_rows.Count);
            float maxOffset = _scrollBar.Ref.rect.height;
            float offset = -locationPercent * maxOffset;
            _scrollBarHandle.Ref.anchoredPosition = new Vector2(0, offset);
            
            //缩放
            float sizePercent = (ViewHeight() / _contentHeight * maxOffset);
            _scrollBarHandle.Ref.sizeDelta = new Vector2(0, sizePercent);
        }

        void ClearAll()
        {
            foreach (Row row in _rows)
            {
                row.Destroy();
            }
            _rows.Clear();

            _scrollOffset = 0;

            MarkDirty(true);
        }

        /// <summary>
        /// The list's own height minus Margin.y above and below, e.g. 300 - 20 = 280.
        /// </summary>
        float ViewHeight()
        {
            return (transform as RectTransform).rect.height - Margin.y * 2;
        }

        /// <summary>
        /// Counts from row 0, whatever the scroll, how many rows with padding fit in the view: rows
        /// of 31 in a view of 280 give nine (279), as ten would need 310.
        /// </summary>
        int DisplayCount()
        {
            int count = 0;
            float height = 0;
            for (int i = 0; i < _rows.Count; ++i)
            {
                height += (_rows[i].rowHeight + RowPadding);
                if (height > ViewHeight())
                    break;
                count++;
            }
            return count;
        }

        /// <summary>
        /// First row whose top is at or below the view's top: with rows of 31 and offset -62, rows
        /// 0 and 1 sit at -62 and -31, so 2 is returned. If none qualifies, the loop ends and 0 is
        /// returned.
        /// </summary>
        int FirstDisplayRow(float scrollOffset)
        {
            int first = 0;
            float height = 0;
            for (int i = 0; i < _rows.Count; ++i)
            {
                if (height + scrollOffset >= 0)
                {
                    first = i;
                    break;
                }
                height += (_rows[i].rowHeight + RowPadding);
            }

            return first;
        }

        /// <summary>
        /// Fixed 30 plus RowPadding per wheel step, so one step with padding 1 is 31.
        /// </summary>
        float ScrollOffset(float scrollDelta)
        {           
            return scrollDelta * (30 + RowPadding);
        }

        /// <summary>
        /// Refuses an offset when there are no rows, when the content fits, when FirstDisplayRow
        /// fell back to 0 for a negative offset, or when the rows from the first displayed one
        /// could not fill DisplayCount: with 20 rows and 9 fitting, first row 11 passes and 12
        /// fails, keeping the last page full.
        /// </summary>
        bool CanScroll(float scrollOffset)
        {
            if (_rows.Count == 0)
            {
                return false;
            }
            if (_contentHeight <= ViewHeight())
            {
                return false;
            }

            int firstRow = FirstDisplayRow(scrollOffset);
            if (firstRow < 0 || (firstRow == 0 && scrollOffset < 0))
            {
                return false;
            }
            if (firstRow + DisplayCount() > _rows.Count)
            {
                Debug.Log(firstRow + "," + DisplayCount() + "," + _rows.Count);
                return false;
            }
            return true;
        }

        /// <summary>
        /// A row is active only if it lies wholly inside the view, with its top at or below the
        /// view's top and its bottom at or above the view's bottom. With rows of 30, padding 1 and
        /// offset -62, row 1's top is at -31 so it hides, while row 2's is at 0. Margin.y is
        /// subtracted after the test, so it only shifts placement.
        /// </summary>
        void UpdateRows()
        {            
            float viewHeight = ViewHeight();
            float y = 0;
            for (int i = 0; i < _rows.Count; ++i)
            {
                Vector2 pos = _rows[i].Position;
                //这里面同时也有scrollpos
                float scrollPos = _scrollOffset;
                pos.y = -y - scrollPos;
                pos.x = Margin.x;

                float rowHeight = _rows[i].rowHeight;
                bool active = -pos.y >= 0 && -(pos.y - rowHeight) <= viewHeight;
                _rows[i].Active = active;

                pos.y -= Margin.y;
                _rows[i].Position = pos;

                y += rowHeight + RowPadding;
            }
        }

        /// <summary>
        /// UpdateScrollBar relies on the content height computed first.
        /// </summary>
        void Update()
        {
            if (_dirty)
            {
                UpdateContentHeight();
                UpdateRows();
                UpdateScrollBar();

                _dirty = false;
            }

            foreach (Row row in _rows)
            {
                row.Update();
            }
        }

        /// <summary>
        /// A positive scrollDelta.y moves toward zero, the top; the clamped offset is kept only if
        /// CanScroll accepts it.
        /// </summary>
        public void OnScroll(PointerEventData eventData)
        {            
            if (!IsActive())
            {
                return;
            }

            float offset = _scrollOffset + ScrollOffset(eventData.scrollDelta.y);
            offset = Mathf.Clamp(offset, -_contentHeight, 0);

            if (CanScroll(offset))
            {
                _scrollOffset = offset;
                MarkDirty(true);
            }
        }

        public void OnInitializePotentialDrag(PointerEventData eventData)
        {            
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left)
            {
                return;
            }

            if (!IsActive())
            {
                return;
            }

            _lastCursor = eventData.position;

            foreach (Row row in _rows)
            {
                row.EnableBlending = false;
            }
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left)
            {
                return;
            }

            //先把这个行为明确到上面一级
            foreach (Row row in _rows)
            {
                row.EnableBlending = true;
            }

            MarkDirty(true);
        }

        /// <summary>
        /// Dragging up 20 with intensity 1 takes the offset from -31 to -51, moving rows up. The
        /// cursor is stored even when CanScroll refuses, so travel during a refused move is
        /// dropped, not accumulated.
        /// </summary>
        public void OnDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left)
            {
                return;
            }

            if (!IsActive())
            {
                return;
            }

            Vector2 cursor = eventData.position;
            float offset = _scrollOffset - ((cursor - _lastCursor).y * _dragIntensity);
            offset = Mathf.Clamp(offset, -_contentHeight, 0);
            if (CanScroll(offset))
            {
                _scrollOffset = offset;
                MarkDirty(true);
            }
            _lastCursor = cursor;
        }

        /// <summary>
        /// Null items are ignored; _content must already resolve, as it does after OnEnable.
        /// </summary>
        void AddRow(RectTransform item, float rowHeight)
        {
            if (item == null)
            {
                return;
            }
            Row row = new Row(this, item, rowHeight, Margin);
            _rows.Add(row);
            row.SetParent(_content.Ref);
            MarkDirty(true);
        }

        /// <summary>
        /// A resize changes ViewHeight, so visibility, DisplayCount and the scroll bar need
        /// recomputing.
        /// </summary>
        protected override void OnRectTransformDimensionsChange()
        {
            base.OnRectTransformDimensionsChange();
            MarkDirty(true);
        }
    }
}
