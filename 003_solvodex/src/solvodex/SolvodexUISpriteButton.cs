/*
 * Makes a slate into a button that draws a sprite background with a text label over it. Start adds
 * the two layers in that order, so the label is drawn after the background. Setting the sprite or
 * the label text marks content dirty so the next LateUpdate redraws. Pointer click, enter and exit
 * events are forwarded to C# events that take no arguments.
 */
using UnityEngine;
using UnityEngine.EventSystems;

using UnityEngine.UI;

namespace solvodex
{
    [RequireComponent(typeof(CanvasRenderer)), DisallowMultipleComponent()]
    public class SolvodexUISpriteButton : SolvodexUISlate,
        IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
    {
        public delegate void OnClickDelegate();
        public delegate void OnEnterDelegate();
        public delegate void OnExitDelegate();

        [SerializeField]
        private SpriteLayer _buttonBg = new SpriteLayer(null, new Rect(0, 0, 1, 1), Color.white);
        [SerializeField]
        private TextLayer _Label = new TextLayer();

        public Sprite buttonBg
        {
            get { return _buttonBg.image; }
            set { _buttonBg.image = value; MarkContentDirty(); }
        }

        public string LabelText
        {
            get { return _Label.Text; }
            set
            {
                _Label.Text = value;
                MarkContentDirty();
            }
        }

        /// <summary>
        /// Returns the layer itself; editing its fields does not mark content dirty, so follow
        /// edits with MarkContentDirty.
        /// </summary>
        public TextLayer Label
        {
            get { return _Label; }
        }

        #region Event Handling

        public event OnClickDelegate OnClick;
        public event OnEnterDelegate OnEnter;
        public event OnExitDelegate OnExit;

        /// <summary>
        /// Does nothing when no handler is subscribed.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            if (OnClick != null)
            {
                OnClick();
            }
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            if (OnEnter != null)
            {
                OnEnter();
            }
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            if (OnExit != null)
            {
                OnExit();
            }
        }

        #endregion

        protected override void Start()
        {
            base.Start();

            // The base Start has already marked the slate dirty; the layers are appended to
            // whatever the list already holds.
            AddLayer(_buttonBg);
            AddLayer(_Label);

            MarkContentDirty();
        }
    }
}
