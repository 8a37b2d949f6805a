/*
 * Lends slates regions of a shared atlas instead of separate render textures. Awake builds one
 * SolvodexUITextureBatch from the serialized atlas size, padding levels, filter mode and
 * anisotropic level. Alloc clamps the requested size, takes a tile and wraps it in a TextureProxy,
 * falling back to a standalone SolvodexUIRenderTexture when the batch is inactive or has no room.
 * A proxy draws into a temporary RenderTexture between Begin and End; End then copies the result
 * into the tile's area of the atlas, building mip levels under trilinear filtering and filling
 * padding from the edge texels. Free hands tiles back, and the counters track outstanding tiles.
 */
namespace solvodex
{
    using UnityEngine;

    [ExecuteInEditMode(), AddComponentMenu("SolvodexUI/SlateBatch"), DisallowMultipleComponent()]
    public class SolvodexUISlateBatch : MonoBehaviourSingleton<SolvodexUISlateBatch>
    {
        /// <summary>
        /// Atlas settings are read only when Awake builds the batch, so later changes do not affect
        /// an existing batch.
        /// </summary>
        [SerializeField]
        private int TextureWidth = 4096;
        [SerializeField]
        private int TextureHeight = 4096;
        [SerializeField]
        private FilterMode FilterMode = FilterMode.Bilinear;
        [SerializeField]
        private int MaxPaddingLevels = 4;
        [SerializeField, Range(0, 8)]
        private int AnisotropicLevel = 0;

        /// <summary>
        /// Upper bound per slate texture, applied by ModifySize both from the slate and inside
        /// Alloc.
        /// </summary>
        public int MaxAtlasWidth = 512;
        public int MaxAtlasHeight = 512;
        /// <summary>
        /// When false, Alloc hands out standalone textures and slates skip the size clamp.
        /// </summary>
        public bool Active = true;

        private SolvodexUITextureBatch _batch;

        /// <summary>
        /// Counts cover atlas tiles only, and CurrentAlloc is their difference. Example: 5 allocs
        /// and 2 frees leave 3 tiles in use.
        /// </summary>
        private int _allocCount = 0;
        private int _freeCount = 0;

        public SolvodexUITextureBatch batch { get { return _batch; } }
        public int AllocCount { get { return _allocCount; } }
        public int FreeCount { get { return _freeCount; } }
        public int CurrentAlloc { get { return _allocCount - _freeCount; } }

        public class TextureProxy : SolvodexUIRenderTexture
        {
            /// <summary>
            /// Created once and shared by every proxy; Shader.Find needs the "SolvodexUI/DrawMipmap"
            /// shader present in the build.
            /// </summary>
            private static Material _drawMipmapMaterial;
            protected static Material DrawMipmapMaterial
            {
                get
                {
                    if (_drawMipmapMaterial != null)
                    {
                        return _drawMipmapMaterial;
                    }
                    _drawMipmapMaterial = new Material(Shader.Find("SolvodexUI/DrawMipmap"));
                    return _drawMipmapMaterial;
                }
            }

            private SolvodexUITextureBatch.Tile _tile = null;
            /// <summary>
            /// Recorded once in the constructor to draw DrawTextureMesh with the mipmap material;
            /// the material's vectors and mainTexture are set just before each execution.
            /// </summary>
            private UnityEngine.Rendering.CommandBuffer _drawMipmapCmdbuf = null;

            public TextureProxy(SolvodexUITextureBatch.Tile tile)
            {
                _tile = tile;
                _drawMipmapCmdbuf = new UnityEngine.Rendering.CommandBuffer();
                _drawMipmapCmdbuf.DrawMesh(DrawTextureMesh, Matrix4x4.identity, DrawMipmapMaterial);
            }

            public SolvodexUITextureBatch.Tile TextureTile
            {
                get { return _tile; }
            }

            /// <summary>
            /// UVRect, width and height all come from the tile, so the slate's quad samples only
            /// the tile and layers convert pixel sizes against the tile's size.
            /// </summary>
            override public Rect UVRect
            {
                get
                {
                    return _tile.UVRect;
                }
            }

            public IRect rect
            {
                get
                {
                    return _tile.rect;
                }
            }

            public override Texture texture
            {
                get
                {
                    return _tile.texture;
                }
            }

            public override int width
            {
                get
                {
                    return rect.width;
                }
            }

            public override int height
            {
                get
                {
                    return rect.height;
                }
            }

            override public TextureWrapMode wrapMode
            {
                get
                {
                    return texture.wrapMode;
                }
            }

            /// <summary>
            /// After base.End, the temporary target is copied into the atlas: every mip level when
            /// the atlas filter is Trilinear, otherwise level 0 only. It is then released.
            /// </summary>
            public override void End()
            {
                base.End();
                if (_tile.texture.filterMode == FilterMode.Trilinear)
                {
                    CopyTextureWithMipGen(_rtt, texture);
                }
                else
                {
                    CopyTextureLvl(_rtt, texture, 0);
                }

                RenderTexture.ReleaseTemporary(_rtt);
                _rtt = null;
            }

            public override void Begin()
            {
                Begin(rect.width, rect.height);
            }

            /// <summary>
            /// Draws go to a temporary RenderTexture of the tile size with a pixel matrix covering
            /// 0..w and 0..h. Its old contents are discarded because the caller clears it.
            /// </summary>
            public override void Begin(int w, int h)
            {
                _rtt = RenderTexture.GetTemporary(w, h);
                _rtt.DiscardContents();
                Graphics.SetRenderTarget(_rtt);
                GL.PushMatrix();
                GL.LoadPixelMatrix(0, w, 0, h);
            }

            /// <summary>
            /// Level count is floor(log2(min(width, height))). Example: a 256x64 tile gives 6
            /// temporaries, 128x32 down to 4x1, each drawn from the previous level with bilinear
            /// filtering, and levels 0..6 are then copied. The atlas needs at least that many mip
            /// levels.
            /// </summary>
            private void CopyTextureWithMipGen(RenderTexture srcTexture, Texture targetTexture)
            {
                RenderTexture dstTexture = null;
                srcTexture.filterMode = FilterMode.Bilinear;
                int mipmaps = (int)(Mathf.Log(Mathf.Min(rect.width, rect.height), 2));

                RenderTexture[] rttlist = null;
                rttlist = new RenderTexture[mipmaps];

                // create temporary rtt at every lods for mipmapping.
                for (int i = 0; i < mipmaps; ++i)
                {
                    float scale = Mathf.Pow(2, i + 1);
                    rttlist[i] = RenderTexture.GetTemporary((int)(rect.width / scale), (int)(rect.height / scale));
                    rttlist[i].filterMode = FilterMode.Bilinear;
                }

                // do mipmapping.
                for (int i = 0; i < rttlist.Length; ++i)
                {
                    dstTexture = rttlist[i];
                    RenderTexture prevTexture = (i == 0) ? srcTexture : rttlist[i - 1];

                    int _width = rttlist[i].width;
                    int _height = rttlist[i].height;
                    dstTexture.DiscardContents();
                    Graphics.SetRenderTarget(dstTexture);
                    Clear();
                    GL.PushMatrix();
                    GL.LoadPixelMatrix(0, _width, 0, _height);
                    // Destination covers _fullUVRect scaled to this level's size, and the source
                    // is the whole previous level.
                    Vector4 dstRect = new Vector4(_fullUVRect.x * _width, _fullUVRect.y * _height, _fullUVRect.width * _width, _fullUVRect.height * _height);
                    Vector4 srcRect = new Vector4(0, 0, prevTexture.width, prevTexture.height);
                    DrawMipmapMaterial.SetVector("_DstRect", dstRect);
                    DrawMipmapMaterial.SetVector("_SrcRect", srcRect);
                    DrawMipmapMaterial.mainTexture = prevTexture;
                    Graphics.ExecuteCommandBuffer(_drawMipmapCmdbuf);
                    GL.Flush();
                    GL.PopMatrix();
                }
                // All level draws must finish, and the render target must be reset, before the
                // copies read them.
                GL.RenderTargetBarrier();
                Graphics.SetRenderTarget(null);

                // copy every rtt and clean up
                mipmaps = mipmaps + 1;
                for (int i = 0; i < mipmaps; ++i)
                {
                    RenderTexture fromRTT = ((i == 0) ? srcTexture : rttlist[i - 1]);
                    CopyTextureLvl(fromRTT, targetTexture, i);
                }

                // release the temporary RTT
                for (int i = 0; i < rttlist.Length; ++i)
                {
                    RenderTexture tmprtt = rttlist[i];
                    RenderTexture.ReleaseTemporary(tmprtt);
                }
                rttlist = null;
            }

            /// <summary>
            /// Copies the whole source into mip level lvl of the proxy's texture at the tile origin
            /// divided by 2^lvl. Example: a tile at (512,256) lands at (128,64) on level 2.
            /// </summary>
            private void CopyTextureLvl(RenderTexture src, Texture target, int lvl)
            {
                float scale = Mathf.Pow(2, lvl);
                RenderTexture fromRTT = src;
                Graphics.CopyTexture(fromRTT, 0, 0, 0, 0, fromRTT.width, fromRTT.height, texture, 0, lvl, (int)(rect.xMin / scale), (int)(rect.yMin / scale));

                int dstX = (int)(rect.xMin / scale);
                int dstY = (int)(rect.yMin / scale);
                FillPadding(fromRTT, texture, lvl, dstX, dstY);
            }

            /// <summary>
            /// Padding shrinks with the level in integer steps: a padding of 4 gives 4, 2 and 1 at
            /// levels 0 to 2 and nothing from level 3. The first and last rows are copied below and
            /// above the tile, and the first and last columns to its left and right, so edge
            /// sampling reads copies of edge texels. The corner squares are not written.
            /// </summary>
            private void FillPadding(Texture src, Texture target, int miplvl, int dstX, int dstY)
            {
                int padding = _tile.Padding / (int)Mathf.Pow(2, miplvl);
                if (padding <= 0)
                {
                    return;
                }

                for (int i = 0; i < padding; ++i)
                {
                    int _dstX = dstX;
                    int _dstY = dstY - i - 1;
                    Graphics.CopyTexture(src, 0, 0, 0, 0, src.width, 1, target, 0, miplvl, _dstX, _dstY);
                }

                for (int i = 0; i < padding; ++i)
                {
                    int _dstX = dstX;
                    int _dstY = dstY + i + src.height;
                    Graphics.CopyTexture(src, 0, 0, 0, src.height - 1, src.width, 1, target, 0, miplvl, _dstX, _dstY);
                }

                for (int i = 0; i < padding; ++i)
                {
                    int _dstX = dstX - i - 1;
                    int _dstY = dstY;
                    Graphics.CopyTexture(src, 0, 0, 0, 0, 1, src.height, target, 0, miplvl, _dstX, _dstY);
                }

                for (int i = 0; i < padding; ++i)
                {
                    int _dstX = dstX + i + src.width;
                    int _dstY = dstY;
                    Graphics.CopyTexture(src, 0, 0, src.width - 1, 0, 1, src.height, target, 0, miplvl, _dstX, _dstY);
                }
            }
        }

        /// <summary>
        /// The batch is created once here, from the serialized settings.
        /// </summary>
        void Awake()
        {
            InitTextureBatch();
        }

        private void InitTextureBatch()
        {
            _batch = new SolvodexUITextureBatch(new Size(TextureWidth, TextureHeight), MaxPaddingLevels, FilterMode, AnisotropicLevel + 1);
        }

        void OnEnable()
        {
        }

        void Start()
        {
            // Logs the platform's copy-texture and compute-shader support.
            Debug.Log("Copy Texture: " + SystemInfo.copyTextureSupport);
            Debug.Log("Compute Shader: " + SystemInfo.supportsComputeShaders);
        }

        void Update()
        {

        }

        /// <summary>
        /// Clamps both sides into 1..max. Example: 600x0 with the default 512 limits becomes 512x1.
        /// </summary>
        public void ModifySize(ref int w, ref int h)
        {
            w = Mathf.Clamp(w, 1, MaxAtlasWidth);
            h = Mathf.Clamp(h, 1, MaxAtlasHeight);
        }

        /// <summary>
        /// Only tiles taken from the atlas increment _allocCount; an inactive batch or a full atlas
        /// yields a standalone texture.
        /// </summary>
        public SolvodexUIRenderTexture Alloc(int w, int h)
        {

            if (!Active)
            {
                return new SolvodexUIRenderTexture(w, h, 0);
            }

            ModifySize(ref w, ref h);

            SolvodexUITextureBatch.Tile tile = _batch.Alloc(w, h);
            if (tile == null)
            {
                Debug.Log("SolvodexUISlateBatch: Alloc failed, create RenderTexture instead.");
                return new SolvodexUIRenderTexture(w, h, 0);
            }
            _allocCount++;
            SolvodexUIRenderTexture proxy = new TextureProxy(tile);

            return proxy;
        }

        /// <summary>
        /// A texture that is not a proxy is released directly. A proxy's tile goes back to the
        /// batch and is counted as freed.
        /// </summary>
        public void Free(SolvodexUIRenderTexture r)
        {
            SolvodexUISlateBatch.TextureProxy tex = r as SolvodexUISlateBatch.TextureProxy;
            if (tex == null)
            {
                r.Release();
                return;
            }
            _freeCount++;
            _batch.Free(tex.TextureTile);
        }
    }
}
