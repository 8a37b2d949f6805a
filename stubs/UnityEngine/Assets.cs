// Part of the Unity engine stand-in: textures, materials, shaders, fonts and meshes. Nothing is drawn: they
// keep the sizes and settings the code reads; Texture2D.LoadImage reads a PNG or JPEG's size from its header.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum FilterMode
    {
        Point,
        Bilinear,
        Trilinear
    }

    public enum TextureWrapMode
    {
        Repeat,
        Clamp
    }

    public enum TextureFormat
    {
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5
    }

    public enum FontStyle
    {
        Normal,
        Bold,
        Italic,
        BoldAndItalic
    }

    public enum TextAnchor
    {
        UpperLeft,
        UpperCenter,
        UpperRight,
        MiddleLeft,
        MiddleCenter,
        MiddleRight,
        LowerLeft,
        LowerCenter,
        LowerRight
    }

    public enum HorizontalWrapMode
    {
        Wrap,
        Overflow
    }

    public enum VerticalWrapMode
    {
        Truncate,
        Overflow
    }

    public class Texture : Object
    {
        protected int _width;
        protected int _height;

        public virtual int width
        {
            get { return _width; }
        }

        public virtual int height
        {
            get { return _height; }
        }

        public FilterMode filterMode { get; set; }

        public TextureWrapMode wrapMode { get; set; }

        public int anisoLevel { get; set; }

        /// <summary>
        /// Always gives IntPtr.Zero in this stub; Unity returns the graphics API's handle for the
        /// texture.
        /// </summary>
        public IntPtr GetNativeTexturePtr()
        {
            return IntPtr.Zero;
        }
    }

    public class Texture2D : Texture
    {
        private static Texture2D _white;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            _width = width;
            _height = height;
            this.format = format;
            filterMode = FilterMode.Bilinear;
        }

        public TextureFormat format { get; private set; }

        public static Texture2D whiteTexture
        {
            get
            {
                if (_white == null)
                {
                    _white = new Texture2D(4, 4);
                }
                return _white;
            }
        }

        /// <summary>
        /// The nativeTex argument is ignored, so this stub gives a plain new texture; Unity wraps
        /// the given native texture.
        /// </summary>
        public static Texture2D CreateExternalTexture(int width, int height, TextureFormat format, bool mipmap, bool linear, IntPtr nativeTex)
        {
            return new Texture2D(width, height, format, mipmap);
        }

        /// <summary>
        /// SetPixel and Apply do nothing in this stub, so no pixel data is kept; in Unity, SetPixel
        /// stores the color and Apply uploads it to the GPU.
        /// </summary>
        public void SetPixel(int x, int y, Color color)
        {
        }

        public void Apply()
        {
        }

        // Takes the image's size from a PNG or JPEG header; other data leaves the texture as it was.
        public bool LoadImage(byte[] data)
        {
            int w, h;
            if (!ImageHeader.TryReadSize(data, out w, out h))
            {
                return false;
            }
            _width = w;
            _height = h;
            return true;
        }
    }

    internal static class ImageHeader
    {
        internal static bool TryReadSize(byte[] data, out int width, out int height)
        {
            width = height = 0;
            if (data == null || data.Length < 24)
            {
                return false;
            }
            if (data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                width = BigEndian(data, 16, 4);
                height = BigEndian(data, 20, 4);
                return true;
            }
            if (data[0] != 0xFF || data[1] != 0xD8)
            {
                return false;
            }
            int i = 2;
            while (i + 9 < data.Length && data[i] == 0xFF)
            {
                byte marker = data[i + 1];
                int length = BigEndian(data, i + 2, 2);
                if (marker >= 0xC0 && marker <= 0xC3)
                {
                    height = BigEndian(data, i + 5, 2);
                    width = BigEndian(data, i + 7, 2);
                    return true;
                }
                i += 2 + length;
            }
            return false;
        }

        private static int BigEndian(byte[] data, int offset, int count)
        {
            int value = 0;
            for (int i = 0; i < count; i++)
            {
                value = (value << 8) | data[offset + i];
            }
            return value;
        }
    }

    public class RenderTexture : Texture
    {
        private RenderTexture(int width, int height)
        {
            _width = width;
            _height = height;
        }

        public RenderTexture(int width, int height, int depth) : this(width, height)
        {
        }

        /// <summary>
        /// Each call makes a new texture and ReleaseTemporary does nothing; Unity reuses released
        /// temporaries from a pool.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height)
        {
            return new RenderTexture(width, height);
        }

        public static void ReleaseTemporary(RenderTexture temp)
        {
        }

        public void DiscardContents()
        {
        }
    }

    public class Cubemap : Texture
    {
    }

    public class Shader : Object
    {
        /// <summary>
        /// Any name gives a new shader in this stub; Unity returns null for a shader it cannot
        /// find.
        /// </summary>
        public static Shader Find(string name)
        {
            Shader shader = new Shader();
            shader.name = name;
            return shader;
        }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, object> _properties = new Dictionary<string, object>();

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            shader = source.shader;
            mainTexture = source.mainTexture;
            _properties = new Dictionary<string, object>(source._properties);
        }

        public Shader shader { get; private set; }

        public Texture mainTexture { get; set; }

        public void SetFloat(string name, float value)
        {
            _properties[name] = value;
        }

        public void SetInt(string name, int value)
        {
            _properties[name] = value;
        }

        public void SetVector(string name, Vector4 value)
        {
            _properties[name] = value;
        }

        public void SetTexture(string name, Texture value)
        {
            _properties[name] = value;
        }

        public void SetTextureOffset(string name, Vector2 value)
        {
            _properties[name + "_ST_offset"] = value;
        }

        public void SetTextureScale(string name, Vector2 value)
        {
            _properties[name + "_ST_scale"] = value;
        }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        public Rect textureRect { get; private set; }

        /// <summary>
        /// The pivot is ignored in this stub; Unity keeps it on the sprite.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            Sprite sprite = new Sprite();
            sprite.texture = texture;
            sprite.textureRect = rect;
            return sprite;
        }
    }

    // The glyph's box around the pen position on the baseline, and where its corners sit in the font's texture.
    public struct CharacterInfo
    {
        public int advance;
        public int glyphHeight;
        public int minX;
        public int maxX;
        public int minY;
        public int maxY;
        public Vector2 uvBottomLeft;
        public Vector2 uvBottomRight;
        public Vector2 uvTopRight;
        public Vector2 uvTopLeft;
    }

    // A font of plain metrics: half the size for a narrow character, the full size for a wide one.
    public sealed class Font : Object
    {
        private Material _material;

        // The material that holds the font's texture; a font always has one.
        public Material material
        {
            get
            {
                if (_material == null)
                {
                    _material = new Material(Shader.Find("UI/Default Font"));
                }
                return _material;
            }
        }

        public void RequestCharactersInTexture(string characters, int size)
        {
        }

        public void RequestCharactersInTexture(string characters, int size, FontStyle style)
        {
        }

        public bool GetCharacterInfo(char ch, out CharacterInfo info, int size)
        {
            return GetCharacterInfo(ch, out info, size, FontStyle.Normal);
        }

        // The glyph's box fills its advance and the size; the font's texture holds no glyphs here.
        public bool GetCharacterInfo(char ch, out CharacterInfo info, int size, FontStyle style)
        {
            info = new CharacterInfo();
            // The call always succeeds in this stub and the style is ignored; Unity returns false
            // for a character not yet requested into the texture. The UVs stay zero. For size 15,
            // 'A' advances 8 and a character from 0x2E80 up advances 15.
            info.advance = ch < 0x2E80 ? (size + 1) / 2 : size;
            info.glyphHeight = size;
            info.maxX = info.advance;
            info.maxY = size;
            return true;
        }
    }

    public sealed class Mesh : Object
    {
        public Vector3[] vertices { get; set; }

        public Vector2[] uv { get; set; }

        public int[] triangles { get; set; }
    }

    public sealed class MeshFilter : Component
    {
        private Mesh _mesh;

        public Mesh mesh
        {
            get
            {
                if (_mesh == null)
                {
                    _mesh = new Mesh();
                }
                return _mesh;
            }
        }
    }

    public class Renderer : Component
    {
        public Material sharedMaterial { get; set; }

        /// <summary>
        /// The getter returns the shared material itself in this stub; Unity's getter copies it to
        /// a material owned by this renderer.
        /// </summary>
        public Material material
        {
            get { return sharedMaterial; }
            set { sharedMaterial = value; }
        }
    }

    public class MeshRenderer : Renderer
    {
    }
}
