/*
 * Renders a stack of layers into an offscreen render texture and shows that texture on the canvas
 * as one textured quad. Each layer draws itself into the target through its Draw method, and its
 * UVRect is given in fractions of the target's size. Layer edits, Start and rect size changes only
 * set a dirty flag. LateUpdate then calls UpdateContent, which resizes or reallocates the texture,
 * clears it to BackgroundColor and draws the enabled layers in list order between Begin and End.
 * When a SolvodexUISlateBatch is found in a parent, textures come from its shared atlas.
 * OnPopulateMesh then maps the quad to the texture's UVRect, so it samples only this slate's
 * region.
 */
using UnityEngine;
using System.Collections.Generic;

namespace solvodex
{
    [RequireComponent(typeof(CanvasRenderer)), ExecuteInEditMode(), AddComponentMenu("SolvodexUI/Slate"), DisallowMultipleComponent()]
    public class SolvodexUISlate : UnityEngine.UI.MaskableGraphic
    {
        // :::define layer::: //

        [System.Serializable]
        public class Layer
        {
            /// <summary>
            /// DrawContent overwrites this with the slate's PixelsPerUnit before every Draw, so a
            /// value set here does not last; TextLayer passes it on to DrawText.
            /// </summary>
            public float PixelsPerUnit = 1;
            public bool Enabled = true;
            /// <summary>
            /// Fractions of the target's size, not pixels: layers divide pixel amounts by
            /// target.width or target.height to convert them into this space.
            /// </summary>
            public Rect UVRect = new Rect(0, 0, 1, 1);
            public static Rect FullUVRect = new Rect(0, 0, 1, 1);

            public Layer()
            {

            }

            /// <summary>
            /// Draws nothing; subclasses call it first and then issue their own draw calls.
            /// </summary>
            public virtual void Draw(SolvodexUIRenderTexture target)
            {

            }
        }

        [System.Serializable]
        public class OutlineLayer : Layer
        {
            public Color color = Color.green;
            public int size = 2;

            public OutlineLayer()
                : base()
            {

            }

            /// <summary>
            /// Draws four strips of the white texture, alpha-blended and tinted by color, along the
            /// edges of UVRect, each size pixels thick. Example: size 2 on a 200x100 target gives
            /// 0.01 for the left and right strips and 0.02 for the bottom and top strips.
            /// </summary>
            public override void Draw(SolvodexUIRenderTexture target)
            {
                Rect rect = UVRect;
                float thickness = (float)size / target.width;
                rect.width = thickness;
                // The clamp bounds the strip width by 0 and UVRect.width, so the strip keeps its
                // computed thickness up to the full width.
                rect.width = Mathf.Clamp(rect.width, 0, UVRect.width);
                rect.height = UVRect.height;
                target.DrawTexture(UnityEngine.UI.Graphic.s_WhiteTexture, rect, color, UnityEngine.Rendering.BlendMode.SrcAlpha, UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha, 0);
                // The right strip starts at the right edge of UVRect minus thickness, so it lands
                // on the right edge for any UVRect.x.
                rect.x = UVRect.xMax - thickness;
                // Keeps the right strip inside UVRect when the thickness is wider than the rect:
                // with x 0.5, width 0.2 and thickness 0.3, 0.7-0.3=0.4 is raised to 0.5, and the
                // clamped width of 0.2 fills the rect.
                rect.x = Mathf.Clamp(rect.x, UVRect.x, UVRect.xMax);
                target.DrawTexture(UnityEngine.UI.Graphic.s_WhiteTexture, rect, color, UnityEngine.Rendering.BlendMode.SrcAlpha, UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha, 0);

                // The horizontal strips need their thickness measured against the target height,
                // and the rect is reset to the full width of UVRect.
                thickness = (float)size / target.height;
                rect.x = UVRect.x;
                rect.y = UVRect.y;
                rect.width = UVRect.width;
                rect.height = thickness;
                rect.height = Mathf.Clamp(rect.height, 0, UVRect.height);
                target.DrawTexture(UnityEngine.UI.Graphic.s_WhiteTexture, rect, color, UnityEngine.Rendering.BlendMode.SrcAlpha, UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha, 0);
                // Like the right strip, this is placed from the top edge of UVRect and lines up
                // with it for any UVRect.y.
                rect.y = UVRect.yMax - thickness;
                rect.y = Mathf.Clamp(rect.y, UVRect.y, UVRect.yMax);
                target.DrawTexture(UnityEngine.UI.Graphic.s_WhiteTexture, rect, color, UnityEngine.Rendering.BlendMode.SrcAlpha, UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha, 0);
            }
        }

        [System.Serializable]
        public class MultiplyTextureLayer : Layer
        {
            /// <summary>
            /// These are passed to the target as the source and destination blend factors; the
            /// defaults give ordinary alpha blending.
            /// </summary>
            public UnityEngine.Rendering.BlendMode SrcColorBlend = UnityEngine.Rendering.BlendMode.SrcAlpha;
            public UnityEngine.Rendering.BlendMode DstColorBlend = UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha;
            /// <summary>
            /// Both textures default to the white texture, and Draw swaps in white again for either
            /// one that is null.
            /// </summary>
            public Texture matexture = UnityEngine.UI.Graphic.s_WhiteTexture;
            public Texture mitexture = UnityEngine.UI.Graphic.s_WhiteTexture;
            public Color color = Color.white;
            /// <summary>
            /// Region of the source textures that is sampled; the default takes the whole texture.
            /// </summary>
            public Rect SrcUVRect = new Rect(0, 0, 1, 1);

            public MultiplyTextureLayer(Texture matex, Texture mitex, Rect rect, Color clr)
                : base()
            {
                matexture = matex;
                mitexture = mitex;
                UVRect = rect;
                color = clr;
            }
            public override void Draw(SolvodexUIRenderTexture target)
            {
                base.Draw(target);
                target.DrawTexture(
                    matexture == null ? UnityEngine.UI.Graphic.s_WhiteTexture : matexture,
                    mitexture == null ? UnityEngine.UI.Graphic.s_WhiteTexture : mitexture,
                    UVRect,
                    SrcUVRect,
                    color,
                    SrcColorBlend, DstColorBlend);
            }
        }

        [System.Serializable]
        public class TextureLayer : Layer
        {
            public UnityEngine.Rendering.BlendMode SrcColorBlend = UnityEngine.Rendering.BlendMode.SrcAlpha;
            public UnityEngine.Rendering.BlendMode DstColorBlend = UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha;
            public Texture texture = UnityEngine.UI.Graphic.s_WhiteTexture;
            public Color color = Color.white;
            public Rect SrcUVRect = new Rect(0, 0, 1, 1);
            /// <summary>
            /// Passed unchanged as the last argument of DrawTexture.
            /// </summary>
            public float CutRadius = 0.02f;

            public TextureLayer(Texture tex, Rect rect, Color clr)
                : base()
            {
                texture = tex;
                UVRect = rect;
                color = clr;
            }

            public override void Draw(SolvodexUIRenderTexture target)
            {
                base.Draw(target);
                // A null texture is replaced with white, so the layer still fills UVRect with
                // color instead of being skipped.
                target.DrawTexture(texture == null ? UnityEngine.UI.Graphic.s_WhiteTexture : texture, UVRect, SrcUVRect, color, SrcColorBlend, DstColorBlend, CutRadius);
            }
        }

        [System.Serializable]
        public class SpriteLayer : Layer
        {
            public Sprite image;
            public UnityEngine.Rendering.BlendMode SrcColorBlend = UnityEngine.Rendering.BlendMode.SrcAlpha;
            public UnityEngine.Rendering.BlendMode DstColorBlend = UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha;
            public Color color = Color.white;

            public SpriteLayer(Sprite sprite, Rect rect, Color clr)
                : base()
            {
                image = sprite;
                UVRect = rect;
                color = clr;
            }

            public override void Draw(SolvodexUIRenderTexture target)
            {
                base.Draw(target);
                // If the sprite or its texture is missing, the layer fills UVRect with a plain
                // tinted quad using the same blend factors.
                if (image == null || image.texture == null)
                {
                    target.DrawTexture(UnityEngine.UI.Graphic.s_WhiteTexture, UVRect, color, SrcColorBlend, DstColorBlend, 0);
                    return;
                }
                target.DrawSprite(image, UVRect, color, SrcColorBlend, DstColorBlend);

            }
        }

        [System.Serializable]
        public class TextLayer : Layer
        {
            [Multiline]
            public string Text = "label";
            public Color FontColor = Color.black;
            public float LineSpacing = 1;
            public TextAnchor FontAlignment = TextAnchor.MiddleCenter;
            public bool Shadow = true;
            /// <summary>
            /// ShaodowOffset is in pixels; Draw converts it to UV units against the target size.
            /// </summary>
            public Color ShaodowColor = Color.grey;
            public Vector2 ShaodowOffset = new Vector2(1, 1);

            public Font Font;
            public FontStyle FontStyle;
            public int FontSize;
            public int CharacterSpacing;
            public bool RichText;
            public UnityEngine.HorizontalWrapMode FontHorizontalOverflow;
            public UnityEngine.VerticalWrapMode FontVerticalOverflow;

            /// <summary>
            /// Every font field below is copied into this object from the public fields on each
            /// Draw, so inspector edits take effect on the next redraw.
            /// </summary>
            protected UnityEngine.UI.FontData _fontData = UnityEngine.UI.FontData.defaultFontData;

            public TextLayer()
                : base()
            {
            }

            override public void Draw(SolvodexUIRenderTexture target)
            {
                // An empty or null text returns before any draw call, so neither the shadow nor
                // the text is drawn.
                if (Text == null || Text == string.Empty)
                {
                    return;
                }

                base.Draw(target);
                _fontData.lineSpacing = LineSpacing;
                _fontData.font = Font;
                _fontData.fontStyle = FontStyle;
                _fontData.fontSize = FontSize;
                _fontData.richText = RichText;
                _fontData.verticalOverflow = FontVerticalOverflow;
                _fontData.horizontalOverflow = FontHorizontalOverflow;
                _fontData.alignment = FontAlignment;

                if (Shadow)
                {
                    Rect shaodowrect = UVRect;
                    // Pixel offset to UV: x is added and y is subtracted. Example: an offset of
                    // (1,1) on a 200x100 target moves the shadow by +0.005 in x and -0.01 in y.
                    shaodowrect.x += ShaodowOffset.x / target.width;
                    shaodowrect.y -= ShaodowOffset.y / target.height;
                    // The shadow is drawn before the main text so the text paints over it.
                    target.DrawText(_fontData, Text, ShaodowColor, shaodowrect, PixelsPerUnit, CharacterSpacing, null);
                }

                target.DrawText(_fontData, Text, FontColor, UVRect, PixelsPerUnit, CharacterSpacing, null);
            }
        }

        // :::define end layer::: //

        protected SolvodexUIRenderTexture _RenderTexture;
        /// <summary>
        /// Created on first use of SlateBatcher, with a lambda that looks up SolvodexUISlateBatch
        /// among the parents.
        /// </summary>
        protected ComRef<SolvodexUISlateBatch> _slateBatch;
        /// <summary>
        /// When false, SlateBatcher returns null, so textures are allocated standalone and freed
        /// with Release.
        /// </summary>
        public bool BatchStatic = true;

        /// <summary>
        /// Drawn in index order, so later layers cover earlier ones. The field is private and not
        /// serialized, so subclasses add their layers in Start.
        /// </summary>
        private List<Layer> _layers = new List<Layer>();
        /// <summary>
        /// Starts true so the first LateUpdate draws. It is cleared only after a redraw.
        /// </summary>
        private bool _contentDirty = true;

        [SerializeField]
        private float _pixelsPerUnit = 100.0f;
        [SerializeField]
        private Color BackgroundColor = new Color(0, 0, 0, 0);

        protected SolvodexUISlate()
        {
            // LateUpdate redraws only while this is true; with it off, callers must call
            // UpdateContent themselves.
            AutoUpdateWhenDirty = true;
        }

        /// <summary>
        /// Callers check the result for null, which they get when BatchStatic is off or the lookup
        /// finds no batch.
        /// </summary>
        protected SolvodexUISlateBatch SlateBatcher
        {
            get
            {
                if (!BatchStatic)
                {
                    return null;
                }
                if (_slateBatch == null)
                {
                    _slateBatch = new ComRef<SolvodexUISlateBatch>(() =>
                    {
                        return GetComponentInParent<SolvodexUISlateBatch>();
                    });
                }
                return _slateBatch.Ref;
            }
        }
        /// <summary>
        /// Scale from rect units to texture pixels. Example: _pixelsPerUnit 200 on a canvas with
        /// referencePixelsPerUnit 100 gives 2, so the texture is twice the rect size. It needs
        /// canvas to be set.
        /// </summary>
        public float PixelsPerUnit
        {
            get
            {
                return (_pixelsPerUnit / canvas.referencePixelsPerUnit);
            }
        }
        public bool AutoUpdateWhenDirty
        {
            get; set;
        }

        /// <summary>
        /// Marks the slate dirty so the first LateUpdate draws its content.
        /// </summary>
        protected override void Start()
        {
            base.Start();
            MarkContentDirty();
        }


        protected override void OnEnable()
        {
            base.OnEnable();
        }

        /// <summary>
        /// While a render texture exists, this is the texture that render texture exposes, which is
        /// what the quad samples; otherwise it is the white texture.
        /// </summary>
        public override Texture mainTexture
        {
            get
            {
                if (_RenderTexture != null)
                {
                    return _RenderTexture.texture;
                }
                return s_WhiteTexture;
            }
        }

        /// <summary>
        /// Allocates the texture on demand, passing true so that ResizeRenderTexture does not call
        /// SetAllDirty during a rebuild. It then builds one quad from the pixel-adjusted rect,
        /// tinted by the Graphic color, with corners mapped to the texture's UVRect as triangles
        /// 0-1-2 and 2-3-0.
        /// </summary>
        protected override void OnPopulateMesh(UnityEngine.UI.VertexHelper vh)
        {
            if (_RenderTexture == null)
            {
                ResizeRenderTexture(true);
            }

            var texture = mainTexture;
            if (texture != null && _RenderTexture != null)
            {
                var r = GetPixelAdjustedRect();
                var v = new Vector4(r.x, r.y, r.x + r.width, r.y + r.height);

                var vColor = color;

                Rect rectUV = _RenderTexture == null ? new Rect(0, 0, 1, 1) : _RenderTexture.UVRect;

                vh.Clear();
                vh.AddVert(new Vector3(v.x, v.y), vColor, new Vector2(rectUV.xMin, rectUV.yMin));
                vh.AddVert(new Vector3(v.x, v.w), vColor, new Vector2(rectUV.xMin, rectUV.yMax));
                vh.AddVert(new Vector3(v.z, v.w), vColor, new Vector2(rectUV.xMax, rectUV.yMax));
                vh.AddVert(new Vector3(v.z, v.y), vColor, new Vector2(rectUV.xMax, rectUV.yMin));

                vh.AddTriangle(0, 1, 2);
                vh.AddTriangle(2, 3, 0);
            }
        }

        /// <summary>
        /// Setting anchorMax equal to anchorMin first makes sizeDelta equal the final size, so the
        /// rect ends up as wide and tall as mainTexture in pixels.
        /// </summary>
        public override void SetNativeSize()
        {
            var tex = mainTexture;
            if (tex != null)
            {
                int w = Mathf.RoundToInt(tex.width);
                int h = Mathf.RoundToInt(tex.height);
                rectTransform.anchorMax = rectTransform.anchorMin;
                rectTransform.sizeDelta = new Vector2(w, h);
            }
        }

        /// <summary>
        /// Size is the truncated rect size times PixelsPerUnit, truncated again, with at least 1.
        /// Example: 150.7x40.2 at 2 gives 300x80, and an active batch with MaxAtlasWidth 512 would
        /// clamp 600 to 512. The texture is reallocated only when the size changes, and the old one
        /// is freed first so its atlas space can be reused.
        /// </summary>
        private void ResizeRenderTexture(bool insideRebuild = false)
        {
            var width = (int)rectTransform.rect.width;
            var height = (int)rectTransform.rect.height;

            var realSizeScale = PixelsPerUnit;

            width = (int)(width * realSizeScale);
            height = (int)(height * realSizeScale);
            width = width <= 0 ? 1 : width;
            height = height <= 0 ? 1 : height;

            if (SlateBatcher != null && SlateBatcher.Active)
            {
                SlateBatcher.ModifySize(ref width, ref height);
            }

            if (_RenderTexture == null
                || _RenderTexture.width != width
                || _RenderTexture.height != height)
            {
                if (_RenderTexture != null)
                {
                    FreeRenderTexture(_RenderTexture);
                    _RenderTexture = null;
                }
                _RenderTexture = AllocRenderTexture(width, height);
                if (!insideRebuild)
                {
                    SetAllDirty();
                }
            }
        }

        /// <summary>
        /// Null input is ignored. With a batcher, the texture goes to the batch's Free; otherwise
        /// it is released directly.
        /// </summary>
        private void FreeRenderTexture(SolvodexUIRenderTexture tex)
        {
            if (tex == null)
            {
                return;
            }
            if (SlateBatcher != null)
            {
                SlateBatcher.Free(tex);
                return;
            }
            tex.Release();
        }

        /// <summary>
        /// Virtual so subclasses can supply their own target. The batcher may return an atlas proxy
        /// or a plain texture.
        /// </summary>
        protected virtual SolvodexUIRenderTexture AllocRenderTexture(int w, int h)
        {
            if (SlateBatcher != null)
            {
                return SlateBatcher.Alloc(w, h);
            }

            return new SolvodexUIRenderTexture(w, h, 0);
        }

        /// <summary>
        /// ResizeRenderTexture runs first because it may replace _RenderTexture. Begin and End must
        /// bracket every draw, since an atlas proxy's End copies the drawing into the atlas and
        /// releases the temporary target that Begin created.
        /// </summary>
        public void UpdateContent()
        {
            ResizeRenderTexture(false);

            _RenderTexture.ClearColor = BackgroundColor;
            _RenderTexture.Begin();
            _RenderTexture.Clear();

            DrawContent(_RenderTexture);

            _RenderTexture.End();
        }

        /// <summary>
        /// Frees the texture, which hands an atlas tile back to its batch.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            FreeRenderTexture(_RenderTexture);
            _RenderTexture = null;
        }

        /// <summary>
        /// Runs after every Update, so changes made during Update are drawn in the same frame. The
        /// flag is cleared only after a successful redraw.
        /// </summary>
        private void LateUpdate()
        {
            if (_contentDirty && AutoUpdateWhenDirty)
            {
                UpdateContent();
                MarkContentDirty(false);
            }
        }

        public void MarkContentDirty(bool dirty = true)
        {
            _contentDirty = dirty;
        }

        /// <summary>
        /// Skips disabled layers and pushes the current PixelsPerUnit into each layer before it
        /// draws.
        /// </summary>
        protected virtual void DrawContent(SolvodexUIRenderTexture target)
        {
            for (var i = 0; i < _layers.Count; ++i)
            {
                if (!_layers[i].Enabled)
                {
                    continue;
                }
                _layers[i].PixelsPerUnit = PixelsPerUnit;
                _layers[i].Draw(target);
            }
        }

        /// <summary>
        /// None of the layer-list methods mark content dirty, so callers follow them with
        /// MarkContentDirty. Adding the same layer twice draws it twice.
        /// </summary>
        public void AddLayer(Layer layer)
        {
            _layers.Add(layer);
        }

        /// <summary>
        /// Follows List rules: an index out of range throws ArgumentOutOfRangeException.
        /// </summary>
        public void InsertLayer(int index, Layer layer)
        {
            _layers.Insert(index, layer);
        }

        public void RemoveLayer(int index)
        {
            _layers.RemoveAt(index);
        }

        public void RemoveLayer(Layer layer)
        {
            // Removes only the first occurrence, and does nothing if the layer is absent.
            _layers.Remove(layer);
        }

        public void RemoveAllLayers()
        {
            _layers.Clear();
        }

        public int LayerCount
        {
            get
            {
                return _layers.Count;
            }
        }

        public Layer GetLayer(int index)
        {
            return _layers[index];
        }

        #region Event Handling
        /// <summary>
        /// The redraw in LateUpdate goes through ResizeRenderTexture, which reallocates at the new
        /// size.
        /// </summary>
        protected override void OnRectTransformDimensionsChange()
        {
            base.OnRectTransformDimensionsChange();
            MarkContentDirty(true);
        }
        #endregion
    }
}
