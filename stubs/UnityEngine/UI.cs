// Part of the Unity engine stand-in: UnityEngine.UI. Nothing is drawn: once a frame, after LateUpdate, each dirty
// graphic rebuilds its mesh through its own OnPopulateMesh and its mesh effects' ModifyMesh, and keeps the result.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public struct UIVertex
    {
        public Vector3 position;
        public Vector3 normal;
        public Vector4 tangent;
        public Color32 color;
        public Vector2 uv0;
        public Vector2 uv1;

        public static UIVertex simpleVert
        {
            get
            {
                UIVertex vertex = new UIVertex();
                vertex.normal = new Vector3(0f, 0f, -1f);
                vertex.tangent = new Vector4(1f, 0f, 0f, -1f);
                vertex.color = new Color32(255, 255, 255, 255);
                return vertex;
            }
        }
    }

    public class VertexHelper : IDisposable
    {
        private readonly List<UIVertex> _vertices = new List<UIVertex>();
        private readonly List<int> _indices = new List<int>();

        public int currentVertCount
        {
            get { return _vertices.Count; }
        }

        public int currentIndexCount
        {
            get { return _indices.Count; }
        }

        public void Clear()
        {
            _vertices.Clear();
            _indices.Clear();
        }

        public void AddVert(Vector3 position, Color32 color, Vector2 uv0)
        {
            UIVertex vertex = UIVertex.simpleVert;
            vertex.position = position;
            vertex.color = color;
            vertex.uv0 = uv0;
            _vertices.Add(vertex);
        }

        public void AddVert(UIVertex v)
        {
            _vertices.Add(v);
        }

        public void AddTriangle(int idx0, int idx1, int idx2)
        {
            _indices.Add(idx0);
            _indices.Add(idx1);
            _indices.Add(idx2);
        }

        public void PopulateUIVertex(ref UIVertex vertex, int i)
        {
            vertex = _vertices[i];
        }

        public void SetUIVertex(UIVertex vertex, int i)
        {
            _vertices[i] = vertex;
        }

        // The vertices of each triangle in turn, three to a triangle.
        public void GetUIVertexStream(List<UIVertex> stream)
        {
            stream.Clear();
            foreach (int index in _indices)
            {
                stream.Add(_vertices[index]);
            }
        }

        public void Dispose()
        {
            Clear();
        }
    }

    public interface IMeshModifier
    {
        void ModifyMesh(VertexHelper verts);
    }

    [RequireComponent(typeof(RectTransform)), RequireComponent(typeof(CanvasRenderer))]
    public abstract class Graphic : UIBehaviour
    {
        private static readonly List<Graphic> _dirty = new List<Graphic>();
        protected static Material s_DefaultUI;
        protected static Texture2D s_WhiteTexture = Texture2D.whiteTexture;

        private Color _color = Color.white;
        private Material _material;
        [NonSerialized] private Canvas _canvas;
        [NonSerialized] private bool _vertsDirty;
        [NonSerialized] private bool _materialDirty;

        [NonSerialized] internal readonly List<UIVertex> _mesh = new List<UIVertex>();

        public bool raycastTarget = true;

        public virtual Color color
        {
            get { return _color; }
            set
            {
                _color = value;
                SetVerticesDirty();
            }
        }

        public RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }

        public CanvasRenderer canvasRenderer
        {
            get { return GetComponent<CanvasRenderer>(); }
        }

        public Canvas canvas
        {
            get
            {
                if (_canvas == null)
                {
                    _canvas = GetComponentInParent<Canvas>();
                }
                return _canvas;
            }
        }

        // The material shared by the graphics that were given none.
        private static readonly Material _defaultMaterial = new Material(Shader.Find("UI/Default"));

        public virtual Material material
        {
            get { return _material ?? _defaultMaterial; }
            set
            {
                _material = value;
                SetMaterialDirty();
            }
        }

        public virtual Material materialForRendering
        {
            get { return material; }
        }

        public virtual Texture mainTexture
        {
            get { return s_WhiteTexture; }
        }

        // The order in which the canvas draws the graphic, or -1 while it is not drawn.
        public int depth
        {
            get
            {
                if (!isActiveAndEnabled || canvas == null)
                {
                    return -1;
                }
                return GraphicRegistry.GetGraphicsForCanvas(canvas).IndexOf(this);
            }
        }

        public virtual void SetAllDirty()
        {
            SetVerticesDirty();
            SetMaterialDirty();
        }

        public virtual void SetVerticesDirty()
        {
            if (!_vertsDirty)
            {
                _vertsDirty = true;
                _dirty.Add(this);
            }
        }

        /// <summary>
        /// Only sets a flag here and does not queue a rebuild, whereas Unity registers the graphic
        /// with the canvas update registry for one.
        /// </summary>
        public virtual void SetMaterialDirty()
        {
            _materialDirty = true;
        }

        /// <summary>
        /// Empty, and not overridden by this stub's Image or RawImage, so it changes nothing for
        /// them; Unity's Image and RawImage resize the rect to their sprite or texture.
        /// </summary>
        public virtual void SetNativeSize()
        {
        }

        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            Rect r = GetPixelAdjustedRect();
            Color32 c = color;
            vh.Clear();
            vh.AddVert(new Vector3(r.x, r.y), c, new Vector2(0f, 0f));
            vh.AddVert(new Vector3(r.x, r.y + r.height), c, new Vector2(0f, 1f));
            vh.AddVert(new Vector3(r.x + r.width, r.y + r.height), c, new Vector2(1f, 1f));
            vh.AddVert(new Vector3(r.x + r.width, r.y), c, new Vector2(1f, 0f));
            vh.AddTriangle(0, 1, 2);
            vh.AddTriangle(2, 3, 0);
        }

        /// <summary>
        /// Always the plain rect in this stub; Unity snaps it to pixels on a pixel-perfect canvas
        /// that is not in world space.
        /// </summary>
        protected Rect GetPixelAdjustedRect()
        {
            return rectTransform.rect;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            _canvas = null;
            GraphicRegistry.Register(this);
            SetAllDirty();
        }

        protected override void OnDisable()
        {
            GraphicRegistry.Unregister(this);
            base.OnDisable();
        }

        protected override void OnDestroy()
        {
            GraphicRegistry.Unregister(this);
            base.OnDestroy();
        }

        protected override void OnRectTransformDimensionsChange()
        {
            SetVerticesDirty();
        }

        protected override void OnTransformParentChanged()
        {
            GraphicRegistry.Unregister(this);
            _canvas = null;
            if (isActiveAndEnabled)
            {
                GraphicRegistry.Register(this);
            }
            SetAllDirty();
        }

        private void Rebuild()
        {
            _vertsDirty = false;
            _materialDirty = false;
            if (!isActiveAndEnabled)
            {
                return;
            }
            using (VertexHelper vh = new VertexHelper())
            {
                OnPopulateMesh(vh);
                foreach (Component c in GetComponents<Component>())
                {
                    IMeshModifier modifier = c as IMeshModifier;
                    if (modifier != null && ((Behaviour)c).isActiveAndEnabled)
                    {
                        modifier.ModifyMesh(vh);
                    }
                }
                vh.GetUIVertexStream(_mesh);
            }
        }

        // Called by the player loop once a frame, after LateUpdate.
        internal static void RebuildDirty()
        {
            Graphic[] dirty = _dirty.ToArray();
            _dirty.Clear();
            foreach (Graphic g in dirty)
            {
                if (g)
                {
                    try
                    {
                        g.Rebuild();
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
            }
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public abstract class BaseMeshEffect : UIBehaviour, IMeshModifier
    {
        protected Graphic graphic
        {
            get { return GetComponent<Graphic>(); }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (graphic != null)
            {
                graphic.SetVerticesDirty();
            }
        }

        protected override void OnDisable()
        {
            if (graphic != null)
            {
                graphic.SetVerticesDirty();
            }
            base.OnDisable();
        }

        public abstract void ModifyMesh(VertexHelper vh);
    }

    // The graphics of each canvas, in the order the canvas draws them (the order of the hierarchy).
    public static class GraphicRegistry
    {
        private static readonly Dictionary<Canvas, List<Graphic>> _graphics = new Dictionary<Canvas, List<Graphic>>();

        internal static void Register(Graphic graphic)
        {
            Canvas canvas = graphic.canvas;
            if (canvas == null)
            {
                return;
            }
            List<Graphic> list;
            if (!_graphics.TryGetValue(canvas, out list))
            {
                list = new List<Graphic>();
                _graphics[canvas] = list;
            }
            if (!list.Contains(graphic))
            {
                list.Add(graphic);
                List<Graphic> ordered = new List<Graphic>(canvas.GetComponentsInChildren<Graphic>());
                list.Sort((a, b) => ordered.IndexOf(a).CompareTo(ordered.IndexOf(b)));
            }
        }

        internal static void Unregister(Graphic graphic)
        {
            foreach (List<Graphic> list in _graphics.Values)
            {
                list.Remove(graphic);
            }
        }

        public static IList<Graphic> GetGraphicsForCanvas(Canvas canvas)
        {
            List<Graphic> list;
            return _graphics.TryGetValue(canvas, out list) ? list : new List<Graphic>();
        }
    }

    public class GraphicRaycaster : BaseRaycaster
    {
        public enum BlockingObjects
        {
            None,
            TwoD,
            ThreeD,
            All
        }

        public BlockingObjects blockingObjects = BlockingObjects.None;

        [SerializeField]
        protected LayerMask m_BlockingMask = -1;

        public override Camera eventCamera
        {
            get
            {
                Canvas canvas = GetComponent<Canvas>();
                // Unity returns null for a Screen Space - Overlay canvas; this stub gives the
                // canvas's world camera or else Camera.main for every canvas.
                return canvas != null && canvas.worldCamera != null ? canvas.worldCamera : Camera.main;
            }
        }

        // There is no screen pointer here; the project's raycasters cast their own rays.
        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
        }
    }

    public class FontData
    {
        public static FontData defaultFontData
        {
            get
            {
                FontData data = new FontData();
                data.fontSize = 14;
                data.lineSpacing = 1f;
                data.alignment = TextAnchor.UpperLeft;
                data.richText = true;
                return data;
            }
        }

        public Font font { get; set; }

        public int fontSize { get; set; }

        public FontStyle fontStyle { get; set; }

        public float lineSpacing { get; set; }

        public bool richText { get; set; }

        public TextAnchor alignment { get; set; }

        public HorizontalWrapMode horizontalOverflow { get; set; }

        public VerticalWrapMode verticalOverflow { get; set; }
    }

    /// <summary>
    /// Builds no glyphs here: it keeps the single quad of Graphic, while Unity's Text builds a quad
    /// for each visible character.
    /// </summary>
    public class Text : MaskableGraphic
    {
        private string _text = "";

        public virtual string text
        {
            get { return _text; }
            set
            {
                _text = value ?? "";
                SetVerticesDirty();
            }
        }
    }

    public class RawImage : MaskableGraphic
    {
        private Texture _texture;
        private Rect _uvRect = new Rect(0f, 0f, 1f, 1f);

        public override Texture mainTexture
        {
            get { return _texture == null ? s_WhiteTexture : _texture; }
        }

        public Texture texture
        {
            get { return _texture; }
            set
            {
                _texture = value;
                SetMaterialDirty();
            }
        }

        /// <summary>
        /// The base mesh in this stub ignores uvRect and always maps UVs from 0 to 1, while Unity's
        /// RawImage takes the quad's UVs from uvRect.
        /// </summary>
        public Rect uvRect
        {
            get { return _uvRect; }
            set
            {
                _uvRect = value;
                SetVerticesDirty();
            }
        }
    }

    /// <summary>
    /// With no mainTexture or mesh of its own, this stub's Image gives the white texture and a
    /// plain quad whatever the sprite, while Unity's uses the sprite's texture and shape.
    /// </summary>
    public class Image : MaskableGraphic
    {
        private Sprite _sprite;

        public Sprite sprite
        {
            get { return _sprite; }
            set
            {
                _sprite = value;
                SetAllDirty();
            }
        }
    }

    /// <summary>
    /// Empty here, while Unity's LayoutElement carries the minimum, preferred and flexible sizes
    /// that layout groups read.
    /// </summary>
    public class LayoutElement : UIBehaviour
    {
    }
}
