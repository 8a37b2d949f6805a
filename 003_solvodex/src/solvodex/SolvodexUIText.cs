/*
 * Turns a slate into a single text layer. Its properties set the text and color and mark content
 * dirty so the next LateUpdate redraws.
 */
using UnityEngine;

namespace solvodex
{
    [AddComponentMenu("SolvodexUI/Text")]
    public class SolvodexUIText : SolvodexUISlate
    {
        [SerializeField]
        private TextLayer _text = new TextLayer();

        /// <summary>
        /// Edits made through the returned layer do not mark content dirty.
        /// </summary>
        public SolvodexUISlate.TextLayer GetTextLayer
        {
            get { return _text; }
        }
        public string TextString
        {
            get { return _text.Text; }
            set
            {
                _text.Text = value;
                MarkContentDirty();
            }
        }

        public Color TextColor
        {
            get
            {
                return _text.FontColor;
            }
            set
            {
                _text.FontColor = value;
                MarkContentDirty();
            }
        }

        protected override void Start()
        {
            base.Start();
            // Clearing first leaves the text layer as the only one drawn.
            RemoveAllLayers();
            AddLayer(_text);
            MarkContentDirty(true);
        }
    }
}
