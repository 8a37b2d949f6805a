using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;

namespace solvodex
{
    /// <summary>
    /// Offscreen target that the slates and overlays draw into. Begin binds the target with a pixel matrix of its
    /// size, the draw calls follow, and End unbinds it. Every draw call takes its target area as a 0..1 rect of the
    /// target with the origin at the bottom left, so a layer's rect does not depend on the target's size.
    /// A plain instance owns a render texture of its own; SolvodexUISlateBatch.TextureProxy overrides the target,
    /// its size and UVRect to draw into a tile of the shared atlas.
    /// </summary>
    public class SolvodexUIRenderTexture
    {
        private static Mesh _drawTextureMesh;
        private static Material _drawTextureMaterial;
        private static CommandBuffer _drawTextureCmdbuf;
        private static Material _drawTextMaterial;

        /// <summary>
        /// The render texture drawn into between Begin and End. A proxy sets it in its own Begin.
        /// </summary>
        protected RenderTexture _rtt;
        /// <summary>
        /// The whole target in 0..1 coordinates.
        /// </summary>
        protected Rect _fullUVRect = new Rect(0, 0, 1, 1);

        private Color _clearColor = new Color(0, 0, 0, 0);

        /// <summary>
        /// A unit quad, (0,0) to (1,1), with the same uv. The draw shaders place it at _DstRect in pixels and sample
        /// _SrcRect of the texture.
        /// </summary>
        protected static Mesh DrawTextureMesh
        {
            get
            {
                if (_drawTextureMesh != null)
                {
                    return _drawTextureMesh;
                }
                _drawTextureMesh = new Mesh();
                _drawTextureMesh.vertices = new Vector3[] { new Vector3(0, 0, 0), new Vector3(0, 1, 0), new Vector3(1, 1, 0), new Vector3(1, 0, 0) };
                _drawTextureMesh.uv = new Vector2[] { new Vector2(0, 0), new Vector2(0, 1), new Vector2(1, 1), new Vector2(1, 0) };
                _drawTextureMesh.triangles = new int[] { 0, 1, 2, 2, 3, 0 };
                return _drawTextureMesh;
            }
        }

        /// <summary>
        /// Shared by every target; each draw sets its parameters and runs the recorded command buffer again.
        /// </summary>
        private static Material DrawTextureMaterial
        {
            get
            {
                if (_drawTextureMaterial == null)
                {
                    _drawTextureMaterial = new Material(Shader.Find("SolvodexUI/DrawTexture"));
                }
                return _drawTextureMaterial;
            }
        }

        private static CommandBuffer DrawTextureCmdbuf
        {
            get
            {
                if (_drawTextureCmdbuf == null)
                {
                    _drawTextureCmdbuf = new CommandBuffer();
                    _drawTextureCmdbuf.DrawMesh(DrawTextureMesh, Matrix4x4.identity, DrawTextureMaterial);
                }
                return _drawTextureCmdbuf;
            }
        }

        /// <summary>
        /// Used for text when the caller gives no material of its own.
        /// </summary>
        private static Material DrawTextMaterial
        {
            get
            {
                if (_drawTextMaterial == null)
                {
                    _drawTextMaterial = new Material(Shader.Find("SolvodexUI/DrawText"));
                }
                return _drawTextMaterial;
            }
        }

        /// <summary>
        /// For subclasses that bring their own target.
        /// </summary>
        protected SolvodexUIRenderTexture()
        {
        }

        public SolvodexUIRenderTexture(int w, int h)
            : this(w, h, 0)
        {
        }

        /// <summary>
        /// depth is the depth buffer's bit count; the slates draw flat layers and pass 0.
        /// </summary>
        public SolvodexUIRenderTexture(int w, int h, int depth)
        {
            _rtt = new RenderTexture(w, h, depth);
            // Clamped, so the quad that shows the texture does not sample the opposite edge.
            _rtt.wrapMode = TextureWrapMode.Clamp;
        }

        public virtual Rect UVRect
        {
            get { return _fullUVRect; }
        }

        public virtual Texture texture
        {
            get { return _rtt; }
        }

        public virtual int width
        {
            get { return _rtt.width; }
        }

        public virtual int height
        {
            get { return _rtt.height; }
        }

        public virtual TextureWrapMode wrapMode
        {
            get { return _rtt.wrapMode; }
        }

        /// <summary>
        /// The color that Clear fills the target with; transparent black until set.
        /// </summary>
        public Color ClearColor
        {
            get { return _clearColor; }
            set { _clearColor = value; }
        }

        public virtual void Begin()
        {
            Begin(width, height);
        }

        public virtual void Begin(int w, int h)
        {
            Graphics.SetRenderTarget(_rtt);
            GL.PushMatrix();
            GL.LoadPixelMatrix(0, w, 0, h);
        }

        public virtual void End()
        {
            GL.PopMatrix();
            Graphics.SetRenderTarget(null);
        }

        /// <summary>
        /// Fills the bound target with ClearColor.
        /// </summary>
        public void Clear()
        {
            GL.Clear(true, true, _clearColor);
        }

        /// <summary>
        /// Frees the render texture; the instance is not drawn into afterwards.
        /// </summary>
        public void Release()
        {
            if (_rtt == null)
            {
                return;
            }
            Object.Destroy(_rtt);
            _rtt = null;
        }

        /// <summary>
        /// Draws the whole texture untinted into rect.
        /// </summary>
        public void DrawTexture(Texture tex, Rect rect, BlendMode srcBlend, BlendMode dstBlend)
        {
            DrawTexture(tex, rect, _fullUVRect, Color.white, srcBlend, dstBlend, 0);
        }

        /// <summary>
        /// Draws the whole texture untinted over the whole target.
        /// </summary>
        public void DrawTexture(Texture2D tex, BlendMode srcBlend, BlendMode dstBlend, float cutRadius)
        {
            DrawTexture(tex, _fullUVRect, _fullUVRect, Color.white, srcBlend, dstBlend, cutRadius);
        }

        public void DrawTexture(Texture tex, Rect rect, Color color, BlendMode srcBlend, BlendMode dstBlend, float cutRadius)
        {
            DrawTexture(tex, rect, _fullUVRect, color, srcBlend, dstBlend, cutRadius);
        }

        /// <summary>
        /// Draws srcRect of the texture (0..1) into rect, multiplied by color and blended with the given factors.
        /// cutRadius rounds the corners of rect, in 0..1 of the rect; 0 keeps them square.
        /// </summary>
        public void DrawTexture(Texture tex, Rect rect, Rect srcRect, Color color, BlendMode srcBlend, BlendMode dstBlend, float cutRadius)
        {
            Draw(tex, Texture2D.whiteTexture, rect, srcRect, color, srcBlend, dstBlend, cutRadius);
        }

        /// <summary>
        /// Like the texture draw, with the result multiplied by mask stretched over the whole rect.
        /// </summary>
        public void DrawTexture(Texture tex, Texture mask, Rect rect, Rect srcRect, Color color, BlendMode srcBlend, BlendMode dstBlend)
        {
            Draw(tex, mask, rect, srcRect, color, srcBlend, dstBlend, 0);
        }

        /// <summary>
        /// Draws the sprite's area of its texture into rect.
        /// </summary>
        public void DrawSprite(Sprite sprite, Rect rect, Color color, BlendMode srcBlend, BlendMode dstBlend)
        {
            Texture2D tex = sprite.texture;
            Rect area = sprite.textureRect;
            Rect srcRect = new Rect(area.x / tex.width, area.y / tex.height, area.width / tex.width, area.height / tex.height);
            DrawTexture(tex, rect, srcRect, color, srcBlend, dstBlend, 0);
        }

        private void Draw(Texture tex, Texture mask, Rect rect, Rect srcRect, Color color, BlendMode srcBlend, BlendMode dstBlend, float cutRadius)
        {
            Material mat = DrawTextureMaterial;
            mat.mainTexture = tex;
            mat.SetTexture("_MaskTex", mask);
            mat.SetVector("_DstRect", new Vector4(rect.x * width, rect.y * height, rect.width * width, rect.height * height));
            mat.SetVector("_SrcRect", new Vector4(srcRect.x, srcRect.y, srcRect.width, srcRect.height));
            mat.SetVector("_Color", color);
            mat.SetInt("_SrcBlend", (int)srcBlend);
            mat.SetInt("_DstBlend", (int)dstBlend);
            mat.SetFloat("_CutRadius", cutRadius);
            Graphics.ExecuteCommandBuffer(DrawTextureCmdbuf);
        }

        /// <summary>
        /// Lays the text out in rect and draws its glyphs from the font's texture, with mat or, when mat is null, a
        /// plain text material. Sizes are in the caller's units and are scaled by pixelsPerUnit; charSpacing is
        /// added after every character. Lines break at '\n', and also at the last space (or before the character)
        /// that would cross the rect's width when the horizontal overflow is Wrap. With a Truncate vertical
        /// overflow only the lines that fit in the rect's height are drawn. The block of lines is placed in rect by
        /// the alignment. Rich text tags are drawn as they are.
        /// </summary>
        public void DrawText(FontData fontData, string text, Color color, Rect rect, float pixelsPerUnit, int charSpacing, Material mat)
        {
            Font font = fontData.font;
            if (font == null || string.IsNullOrEmpty(text))
            {
                return;
            }

            int fontSize = (int)(fontData.fontSize * pixelsPerUnit);
            float spacing = charSpacing * pixelsPerUnit;
            font.RequestCharactersInTexture(text, fontSize, fontData.fontStyle);

            float boxX = rect.x * width;
            float boxY = rect.y * height;
            float boxWidth = rect.width * width;
            float boxHeight = rect.height * height;

            // Glyph metrics of every character, and the text's extent above and below the baseline.
            CharacterInfo[] infos = new CharacterInfo[text.Length];
            int ascent = 0;
            int descent = 0;
            for (int i = 0; i < text.Length; ++i)
            {
                font.GetCharacterInfo(text[i], out infos[i], fontSize, fontData.fontStyle);
                if (infos[i].maxY > ascent)
                {
                    ascent = infos[i].maxY;
                }
                descent = Mathf.Min(descent, infos[i].minY);
            }

            // Each line as the start and the end (exclusive) of its characters in text.
            List<int> starts = new List<int>();
            List<int> ends = new List<int>();
            int lineStart = 0;
            int lastSpace = -1;
            float lineWidth = 0;
            for (int i = 0; i <= text.Length; ++i)
            {
                if (i == text.Length || text[i] == '\n')
                {
                    starts.Add(lineStart);
                    ends.Add(i);
                    lineStart = i + 1;
                    lastSpace = -1;
                    lineWidth = 0;
                    continue;
                }
                lineWidth += infos[i].advance + spacing;
                if (fontData.horizontalOverflow == HorizontalWrapMode.Wrap && lineWidth - spacing > boxWidth && i > lineStart)
                {
                    // A space that breaks the line is not drawn.
                    int breakAt = lastSpace > lineStart ? lastSpace : i;
                    starts.Add(lineStart);
                    ends.Add(breakAt);
                    lineStart = breakAt == lastSpace ? breakAt + 1 : breakAt;
                    lastSpace = -1;
                    i = lineStart - 1;
                    lineWidth = 0;
                    continue;
                }
                if (text[i] == ' ')
                {
                    lastSpace = i;
                }
            }

            float lineHeight = (ascent - descent) * fontData.lineSpacing;
            int lineCount = starts.Count;
            if (fontData.verticalOverflow == VerticalWrapMode.Truncate && lineHeight > 0)
            {
                lineCount = Mathf.Min(lineCount, (int)(boxHeight / lineHeight));
            }

            TextAnchor anchor = fontData.alignment;
            float blockHeight = lineCount * lineHeight;
            float top = boxY + boxHeight;
            if (anchor == TextAnchor.MiddleLeft || anchor == TextAnchor.MiddleCenter || anchor == TextAnchor.MiddleRight)
            {
                top = boxY + (boxHeight + blockHeight) * 0.5f;
            }
            else if (anchor == TextAnchor.LowerLeft || anchor == TextAnchor.LowerCenter || anchor == TextAnchor.LowerRight)
            {
                top = boxY + blockHeight;
            }

            List<Vector3> vertices = new List<Vector3>();
            List<Vector2> uvs = new List<Vector2>();
            List<int> triangles = new List<int>();
            for (int line = 0; line < lineCount; ++line)
            {
                float runWidth = 0;
                for (int i = starts[line]; i < ends[line]; ++i)
                {
                    runWidth += infos[i].advance + spacing;
                }
                runWidth -= ends[line] > starts[line] ? spacing : 0;

                float x = boxX;
                if (anchor == TextAnchor.UpperCenter || anchor == TextAnchor.MiddleCenter || anchor == TextAnchor.LowerCenter)
                {
                    x = boxX + (boxWidth - runWidth) * 0.5f;
                }
                else if (anchor == TextAnchor.UpperRight || anchor == TextAnchor.MiddleRight || anchor == TextAnchor.LowerRight)
                {
                    x = boxX + boxWidth - runWidth;
                }
                // The glyphs' extent is centred in the line's height.
                float baseline = top - (line + 1) * lineHeight + (lineHeight - (ascent - descent)) * 0.5f - descent;

                for (int i = starts[line]; i < ends[line]; ++i)
                {
                    CharacterInfo info = infos[i];
                    int first = vertices.Count;
                    vertices.Add(new Vector3(x + info.minX, baseline + info.minY, 0));
                    vertices.Add(new Vector3(x + info.minX, baseline + info.maxY, 0));
                    vertices.Add(new Vector3(x + info.maxX, baseline + info.maxY, 0));
                    vertices.Add(new Vector3(x + info.maxX, baseline + info.minY, 0));
                    uvs.Add(info.uvBottomLeft);
                    uvs.Add(info.uvTopLeft);
                    uvs.Add(info.uvTopRight);
                    uvs.Add(info.uvBottomRight);
                    triangles.AddRange(new int[] { first, first + 1, first + 2, first + 2, first + 3, first });
                    x += info.advance + spacing;
                }
            }
            if (vertices.Count == 0)
            {
                return;
            }

            Mesh mesh = new Mesh();
            mesh.vertices = vertices.ToArray();
            mesh.uv = uvs.ToArray();
            mesh.triangles = triangles.ToArray();

            Material textMat = mat != null ? mat : DrawTextMaterial;
            textMat.mainTexture = font.material.mainTexture;
            textMat.SetVector("_Color", color);
            textMat.SetInt("_SrcBlend", (int)BlendMode.SrcAlpha);
            textMat.SetInt("_DstBlend", (int)BlendMode.OneMinusSrcAlpha);
            CommandBuffer cmdbuf = new CommandBuffer();
            cmdbuf.DrawMesh(mesh, Matrix4x4.identity, textMat);
            Graphics.ExecuteCommandBuffer(cmdbuf);
            Object.Destroy(mesh);
        }
    }
}
