using UnityEngine;
using UnityEngine.EventSystems;

namespace solvodex
{
    /// <summary>
    /// A slate button: a background image under a label. It shows NormalImage and the origin text color, and while
    /// the pointer is over it HighlightImage and the dest text color. A locked button keeps PressedImage and the
    /// dest text color until unlocked; it and a button that is not interactible do not call OnClick. A button that
    /// is not interactible does not react to the pointer at all.
    /// </summary>
    [RequireComponent(typeof(CanvasRenderer)), DisallowMultipleComponent()]
    public class SolvodexUISimpleButton : SolvodexUISlate,
        IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
    {
        public delegate void OnClickDelegate();

        /// <summary>
        /// Background is added before the label, so the text always draws over the image.
        /// </summary>
        [SerializeField]
        private TextureLayer _background = new TextureLayer(null, new Rect(0, 0, 1, 1), Color.white);
        [SerializeField]
        private TextLayer _label = new TextLayer();
        [SerializeField]
        private Texture _normalImage;
        [SerializeField]
        private Texture _pressedImage;
        [SerializeField]
        private Texture _highlightImage;
        [SerializeField]
        private Color _originTextColor = Color.black;
        [SerializeField]
        private Color _destTextColor = Color.black;

        private bool _locked;
        private bool _interactible = true;
        private bool _hovering;

        public OnClickDelegate OnClick;
        public OnClickDelegate OnEnter;
        public OnClickDelegate OnExit;

        public string LabelText
        {
            get { return _label.Text; }
            set
            {
                _label.Text = value;
                MarkContentDirty();
            }
        }

        public TextLayer label
        {
            get { return _label; }
        }

        /// <summary>
        /// Shown at once when the button is neither locked nor under the pointer.
        /// </summary>
        public Texture NormalImage
        {
            get { return _normalImage; }
            set
            {
                _normalImage = value;
                UpdateImage();
            }
        }

        public Texture PressedImage
        {
            get { return _pressedImage; }
        }

        public Texture HighlightImage
        {
            get { return _highlightImage; }
        }

        /// <summary>
        /// The label's current color. The origin and dest colors are applied only on pointer enter and exit and on
        /// lock changes, so callers set this too when they want a color to show at once.
        /// </summary>
        public Color LabelFontColor
        {
            get { return _label.FontColor; }
            set
            {
                _label.FontColor = value;
                MarkContentDirty();
            }
        }

        public Color OriginTextColor
        {
            get { return _originTextColor; }
            set { _originTextColor = value; }
        }

        public Color DestTextColor
        {
            get { return _destTextColor; }
            set { _destTextColor = value; }
        }

        public bool locked
        {
            get { return _locked; }
        }

        public void SetLock(bool lockIt)
        {
            _locked = lockIt;
            LabelFontColor = (_locked || _hovering) ? _destTextColor : _originTextColor;
            UpdateImage();
        }

        /// <summary>
        /// Turning it off also drops the hover look.
        /// </summary>
        public void SetInteractible(bool interactible)
        {
            _interactible = interactible;
            if (!_interactible && _hovering)
            {
                _hovering = false;
                LabelFontColor = _locked ? _destTextColor : _originTextColor;
                UpdateImage();
            }
        }

        private void UpdateImage()
        {
            _background.texture = _locked ? _pressedImage : (_hovering ? _highlightImage : _normalImage);
            MarkContentDirty();
        }

        #region Event Handling

        public void OnPointerClick(PointerEventData eventData)
        {
            if (!_interactible || _locked)
            {
                return;
            }
            if (OnClick != null)
            {
                OnClick();
            }
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            if (!_interactible)
            {
                return;
            }
            _hovering = true;
            LabelFontColor = _destTextColor;
            UpdateImage();
            if (OnEnter != null)
            {
                OnEnter();
            }
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            if (!_interactible)
            {
                return;
            }
            _hovering = false;
            LabelFontColor = _locked ? _destTextColor : _originTextColor;
            UpdateImage();
            if (OnExit != null)
            {
                OnExit();
            }
        }

        #endregion

        protected override void Start()
        {
            base.Start();

            // Layers are added in Start, so before Start the button draws only its background color.
            AddLayer(_background);
            AddLayer(_label);
            UpdateImage();
        }
    }
}
