/*
 * Bends a UI Graphic onto a cylinder whose radius and slice count come from the nearest
 * SolvodexUICurve among its parents. Refresh runs on Start, enable, disable and parent change. It
 * resolves the curve and graphic, picks a center anchor and installs the curve's text or image
 * material. ModifyMesh either tags vertices with radius, cut width and canvas center for hardware
 * tessellation, or bends them on the CPU: text vertices are moved one by one, and other graphics
 * are split into strips. Update forces a rebuild when the anchor's center leaves the value cached
 * at the last mesh build.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace solvodex {
	/// <summary>
	/// 在图形上添加Dpn定制的网格属性, 需要依赖其兄弟组件DpnUICurve提供圆柱曲线信息
	///
	/// 注意: 
	/// (1). Graphic不支持材质属性, 而Text和Image的材质是公开的
	///		因此, 需要先用DpnUICurve提供曲面参数,然后这里修改Text和Image材质的属性
	/// (2). 不同Graphic只能共享一个材质,共享属性的问题暂时是个麻烦...
	/// 	非要个性化特显属性的话, 只能在这里SetMaterialDirty了
	/// </summary>
	[DisallowMultipleComponent, RequireComponent (typeof (UnityEngine.UI.Graphic)), ExecuteInEditMode, AddComponentMenu("SolvodexUI/CurveTessellator")]
	public class SolvodexUICurveTessellator : BaseMeshEffect {
		//供兄弟节点使用的成员.
		public bool IsCenterAnchor = false;

		//成员变量
		ComRef<SolvodexUICurveTessellator> _centerAnchor; //记录参照原点
		ComRef<SolvodexUICurve> _curve;
		ComRef<Graphic> _graphic;
		Vector3 _cachedCenter = Vector3.zero; //相比较记录的中心

		//实例化的材质
		Material _material;
		public Material material { get { return _material; } }

		List<UIVertex> _verts;


		public bool IsValid { 
			// Every path below returns early when this is false: the curve reference must exist
			// and resolve, the curve must be enabled, and this component must be enabled.
			get { return _curve != null && _curve.IsValid() && _curve.Ref.enabled && this.enabled; }	
		}

		public bool HWTessellation {
			get {
				if (_curve.Ref == null)
					return false;
				return _curve.Ref.HWTessellation;
			}
		}

		protected override void Start() {
			base.Start(); //Disable / Enable Strange BUG...
			Refresh();
		}

		protected override void OnTransformParentChanged() {
			base.OnTransformParentChanged();
			Refresh();
		}

		void OnEnable() {
			base.OnEnable();
			Refresh();
		}

		void OnDisable() {
			base.OnDisable();
			Refresh();
		}

		public void Refresh() {
			_curve = new ComRef<SolvodexUICurve> (() => {
				return gameObject.GetComponentInParent<SolvodexUICurve>();
			});

			_graphic = new ComRef<Graphic> (() => {
				return gameObject.GetComponent<Graphic>();
			});

			//节点外观 (被渲染出来的那个节点)
			if (_graphic.Ref == null)
				return;

			// With no usable curve, the material is cleared so that the graphic falls back to its
			// default material and stops being bent.
			if (!IsValid) {
				_material = null;
				_graphic.Ref.material = null;
				_graphic.Ref.SetMaterialDirty();
				return;
			}

			//参照节点
			_centerAnchor = new ComRef<SolvodexUICurveTessellator> (() => {
				// The anchor is the nearest ancestor tessellator flagged IsCenterAnchor. If there
				// is none, it is this component itself.
				for (Transform t = transform.parent; t; t = t.parent) {
					SolvodexUICurveTessellator tt = t.GetComponent<SolvodexUICurveTessellator> ();
					if (tt && tt.IsCenterAnchor)
						return tt;
				}
				return this;
			});

			InstallMaterial();
			_graphic.Ref.SetAllDirty();
		}

		void InstallMaterial() {
			if (!IsValid)
				return;

			if (_graphic.Ref is Text) {
				_material = _curve.Ref.TextMaterial;
			} else {
				_material = _curve.Ref.ImageMaterial;
			}
			_graphic.Ref.material = _material;
			_graphic.Ref.SetMaterialDirty();
		}


		//这个判定ViewCenter是否移动, 移动了就IsDirty; 这个需谨慎....
		void Update() {
			if (!IsValid)
				return;

			// _cachedCenter is written in ModifyMesh. Marking vertices dirty leads back to
			// ModifyMesh, which stores the new center, so the rebuild happens once per move.
			if (_cachedCenter != _centerAnchor.Ref.CavansSpaceCenter()) {
				_graphic.Ref.SetVerticesDirty();					
			}
		}
    
		/// <summary>
		/// x is treated as arc length, with angle = x / r. Example: r = 100 and x = 50 give 0.5
		/// rad, so x becomes about 47.9 and z becomes cos(0.5)*100 - 100, about -12.2. A vertex at
		/// x = 0 stays at z = 0, and the surface curves away toward -z.
		/// </summary>
		private UIVertex CylinderMapVertex(UIVertex v) {
			float r = _curve.Ref.Radius;
			float angel = v.position.x / r;
			v.position.x = Mathf.Sin (angel) * r;
			v.position.z = Mathf.Cos (angel) * r;
			v.position.z -= r;
			return v;
		}

		private void Tesselate(VertexHelper vh) {
			if (_verts == null) {
				_verts = new List <UIVertex> ();
			}
			vh.GetUIVertexStream (_verts);

			//最初的四边形顶点存在于_verts,先复制一个副本出来
			//按理说, 只有6个点, 这里要走4个, 但后面那两个点是冗余的, 要恢复出一个矩阵...
			int count = _verts.Count / 6; //每个四边形6个顶点, 其中两个是重复的
			// Each quad in the stream is six vertices. Entries 0, 1, 4 and 2 of each six are kept
			// as four corners. Corner 3 minus corner 0 is taken as the quad's width, and corners 0
			// and 1 form the edge that is stepped across.
			UIVertex[] vh4 = new UIVertex[count * 4];
			int j = 0;
			for (int i = 0; i < _verts.Count; i += 6) {
				vh4[j++] = _verts [i];
				vh4[j++] = _verts [i + 1];
				vh4[j++] = _verts [i + 4];
				vh4[j++] = _verts [i + 2];
			}

			//反正要切分面片,自己生成一个新的mesh也没啥区别...
			vh.Clear();

			//先把每个UIVertex的normal/切面信息计算好
			Matrix4x4 eye_to_local = transform.worldToLocalMatrix * _curve.Ref.transform.localToWorldMatrix;
			// The rotation and translation of this matrix are packed into each vertex's tangent
			// (as quaternion xyzw) and normal. Every vertex of the graphic gets the same values.
			Matrix4x4 eye_to_canvas = LocalToCanvas * eye_to_local;
			Quaternion q = Quaternion.LookRotation(eye_to_canvas.GetColumn(2), eye_to_canvas.GetColumn(1));
			Vector3 euler = eye_to_canvas.GetColumn(3);
      
			//面片切割刀宽
			float cut = (_curve.Ref.transform as RectTransform).rect.width / _curve.Ref.Slice;

			// cut is the strip width, equal to the curve's rect width divided by Slice.
			UIVertex v = new UIVertex();

			int index = 0;
			//分割步进为Width/slice
			for (int t = 0; t < count; t++) {
				int idx = t * 4;

				float lw = vh4 [idx + 3].position.x - vh4 [idx].position.x;
				float uv0_lw = vh4[idx + 3].uv0.x - vh4[idx].uv0.x;
				// Example: a width of 300 with Slice 10 gives cut = 30. A quad 95 wide then gets
				// step = 3 strips, each about 31.67 wide, with uv0.x stepped by the same fraction.
				// A quad narrower than cut still gets one strip.
				int step = (int)(lw / cut);
				step = (step == 0) ? 1 : step;
				// This emits one vertex pair per strip boundary, shifted from corners 0 and 1.
				// Corners 2 and 3 are appended after the loop as the closing pair, giving step + 1
				// pairs in all.
				for (int i = 0; i < step; i++) {
					float pos_stp = (1.0f / step) * lw;
					float uv0_stp = (1.0f / step) * uv0_lw;

					//一个矩形对穿切两刀, -> 两个矩形, 六个顶点
					v = vh4[idx];
					v.position.x += i * pos_stp;
					v.uv0.x += i * uv0_stp;
					v.tangent = new Vector4(q.x, q.y, q.z, q.w);
					v.normal = euler; //中心偏移
					v = CylinderMapVertex (v);
					vh.AddVert (v);

					v = vh4[idx + 1];
					v.position.x += i * pos_stp;
					v.uv0.x += i * uv0_stp;
					v.tangent = new Vector4(q.x, q.y, q.z, q.w);
					v.normal = euler; //中心偏移
					v = CylinderMapVertex (v);
					vh.AddVert (v);
				}

				//补写MappingVertex
				v = vh4[idx + 2];
				v.tangent = new Vector4 (q.x, q.y, q.z, q.w);
				v.normal = euler; //中心偏移
				v = CylinderMapVertex (v);
				vh.AddVert (v);

				v = vh4[idx + 3];
				v.tangent = new Vector4 (q.x, q.y, q.z, q.w);
				v.normal = euler; //中心偏移
				v = CylinderMapVertex (v);
				vh.AddVert (v);

				//四个点写三角面索引...
				for (int i = 0; i < step; i++) {
					// Each strip joins pair i to pair i + 1 with two triangles. Example: step = 3
					// gives 8 vertices and triangles (0,1,2), (1,3,2), (2,3,4) and so on. index
					// then skips past all (step + 1) * 2 vertices of this quad.
					int n = i * 2 + index;
					vh.AddTriangle (n + 0, n + 1, n + 2);
					vh.AddTriangle (n + 1, n + 3, n + 2);
				}
				index += (step + 1) * 2;
			}
		}
    
		/// <summary>
		///把中心点从父坐标系转换到Curve坐标...
		/// </summary>
		public Vector3 CavansSpaceCenter() {
			// Returns the RectTransform's rect center expressed in the curve's local space, or
			// zero when invalid.
			if (!IsValid)
				return Vector3.zero;

			Vector2 center = (transform as RectTransform).rect.center; //(0.5 0.5)
			Vector3 center_pt = Vector3.zero;
			center_pt.x = center.x;
			center_pt.y = center.y;

			center_pt = (_curve.Ref.transform.worldToLocalMatrix * transform.localToWorldMatrix).MultiplyPoint3x4 (center_pt);
			return center_pt;
		}

		//替换成Unity自带的功能....
		public override void ModifyMesh(VertexHelper vh) {
			if (!IsActive()) {
				return;
			}

			//什么都没有, 还修改个严蛋
			if (!IsValid)
				return;

			//硬件曲面镶嵌模式
			if (HWTessellation) {
				// In hardware mode, geometry is left flat. Each vertex carries radius and cut in
				// uv1 and the anchor center in normal, and the center is cached for Update's
				// comparison.
				float cut = (_curve.Ref.transform as RectTransform).rect.width / _curve.Ref.Slice;
				float radius = _curve.Ref.Radius;

				Vector3 canvasCenter = _centerAnchor.Ref.CavansSpaceCenter ();
				_cachedCenter = canvasCenter;
        
				// uv1.xy => radius, cut
				// normal => canvasCenter offset
				UIVertex vert = new UIVertex ();
				for (int i = 0; i < vh.currentVertCount; i++) {
					vh.PopulateUIVertex (ref vert, i);
					vert.uv1.x = radius;
					vert.uv1.y = cut;
					vert.normal = canvasCenter;
					vh.SetUIVertex (vert, i);
				}
			} else {
				// Text is bent per vertex, not split into strips. Every other Graphic is re-meshed
				// into strips by Tesselate.
				if (_graphic.Ref is Text) {
					ModifyTextMesh (vh);
				} else {
					Tesselate (vh);
				}

				_cachedCenter = _centerAnchor.Ref.CavansSpaceCenter ();
			}
		}

		//应该只对横向顶点做圆柱映射, 而不能全切
		void ModifyTextMesh(VertexHelper vh) {
			// Vertices are moved in place with the same mapping as CylinderMapVertex, so each
			// glyph quad bends only at its corners.
			float r = _curve.Ref.Radius;
    
			Matrix4x4 eye_to_local = transform.worldToLocalMatrix * _curve.Ref.transform.localToWorldMatrix;
			Matrix4x4 eye_to_canvas = LocalToCanvas * eye_to_local;
			Quaternion q = Quaternion.LookRotation(eye_to_canvas.GetColumn(2), eye_to_canvas.GetColumn(1));
			Vector3 euler = eye_to_canvas.GetColumn(3);

			UIVertex vert = new UIVertex ();
			for (int i = 0; i < vh.currentVertCount; i++) {
				vh.PopulateUIVertex (ref vert, i);

				float angel = vert.position.x / r;
				vert.position.x = Mathf.Sin (angel) * r;
				vert.position.z = Mathf.Cos (angel) * r;
				vert.position.z -= r;
				vert.tangent = new Vector4(q.x, q.y, q.z, q.w);
				vert.normal = euler; //中心偏移
				vh.SetUIVertex (vert, i);
			}
		}
    
		/// <summary>
		/// 由于曲面化导致Text/Image形变，需要抵消这个形变，这是计算变换矩阵
		/// </summary>
		public Matrix4x4 LocalToCanvas {
			// When invalid, this is just the graphic's transform relative to the curve. Otherwise
			// the graphic's origin is placed on a cylinder of radius rad + r.z at angle r.x / rad.
			// It is rotated to face outward from the axis point t = (0, r.y, -rad) and keeps its
			// own orientation. Example: rad = 100 and r = (50, 20, 0) give angle 0.5, so r moves
			// to about (47.9, 20, -12.2).
			get {
				//先固定"自身的文字|图片位置及旋转, 中心偏移矩阵"
				Matrix4x4 eye_to_local = (_curve.Ref.transform.worldToLocalMatrix * transform.localToWorldMatrix);
				if (!IsValid)
					return eye_to_local;

				Vector3 t = Vector3.zero;
				Vector3 r = eye_to_local.GetColumn(3); //提取平移向量
				float rad = _curve.Ref.Radius;
				t.y = r.y;
				t.z = 0 - rad;
				
				float R = rad + r.z;
				
				float angel = r.x / rad;
				r.x = Mathf.Sin (angel) * R;
				r.z = Mathf.Cos (angel) * R - rad;
				
				Vector3 dir = r - t;
				dir.Normalize (); //归一化
				
				
				Quaternion q = Quaternion.LookRotation (dir) * //朝向之前的朝向...
						Quaternion.LookRotation (eye_to_local.GetColumn (2), eye_to_local.GetColumn (1)); //还要还原一下外部的设置						
				
				
				Vector3 scale = Vector3.one; //原样不动...
				return Matrix4x4.TRS (r, q, scale); //平移/旋转/缩放矩阵
			}
		}

		/// <summary>
		/// This combines the curve's world matrix with LocalToCanvas. Its inverse, WorldToLocal, is
		/// what the raycaster uses to bring rays into a curved graphic's space.
		/// </summary>
		public Matrix4x4 LocalToWorld { //曲面镶嵌参考坐标系的局部坐标...
			get {
				Matrix4x4 eye_to_local = _curve.Ref.transform.localToWorldMatrix;
				return eye_to_local * LocalToCanvas;
			}
		}

		public Matrix4x4 WorldToLocal {
			get { 
				return LocalToWorld.inverse;
			}
		}
	}
}
