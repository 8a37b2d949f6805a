/*
 * Replaces GraphicRaycaster by casting from RayEmitter's position along its forward axis, not from
 * the pointer. Raycast first finds the nearest physics blocker within Distance. It then tests each
 * registered graphic of the canvas: flat graphics against their rect plane, and graphics with a
 * valid tessellator against a cylinder patch. Hits beyond the blocker are dropped, and the rest
 * are sorted by depth and appended. Canvas-level flat and curved intersection helpers are also
 * exposed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace solvodex {
	///分别提供平面和曲面Raycast的实现
	[RequireComponent (typeof (Canvas)), DisallowMultipleComponent, AddComponentMenu("SolvodexUI/Raycaster")]
	public class SolvodexUIRaycaster : GraphicRaycaster {
		/// <summary>
		/// This limits only the physics blocker search. Graphic tests use an unbounded ray and are
		/// compared against the blocker distance afterwards.
		/// </summary>
		public float Distance = 2000; //默认检测距离, 暂时写死
		public bool DrawDebugRay = false; //是否绘制Debug Line

		ComRef<Canvas> _canvas;
		ComRef<SolvodexUICurve> _curve;
		public GameObject RayEmitter = null; //发射起始点

		public override Camera eventCamera {
			get {
				if (_canvas.Ref == null) {
					return null;
				}
				return _canvas.Ref.worldCamera ;
			}
		}

		protected override void Start() {
			base.Start();

			_canvas = new ComRef<Canvas> (() => {
				return GetComponent<Canvas>();
			});
  
			_curve = new ComRef<SolvodexUICurve> (() => {
				return GetComponent<SolvodexUICurve>();
			});
		}

		public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList) {
			if (!enabled || RayEmitter == null || _canvas.Ref == null || !_canvas.Ref.enabled) {
				return;
			}

			Ray ray = new Ray(RayEmitter.transform.position, RayEmitter.transform.forward);

			// When there is no blocker, dist stays at MaxValue, so no graphic hit is rejected for
			// distance.
			float dist = float.MaxValue;

			////Physics Ray Cast ////
			if (blockingObjects != BlockingObjects.None) {
				float distr = Distance;
				if (blockingObjects == BlockingObjects.ThreeD || blockingObjects == BlockingObjects.All) {
					RaycastHit[] hits = Physics.RaycastAll(ray, distr, m_BlockingMask);
					// Every hit is looked at, since RaycastAll does not promise that results come
					// ordered by distance.
					for (int h = 0; h < hits.Length; ++h) if (hits[h].distance < dist) dist = hits[h].distance;
				}
				if (blockingObjects == BlockingObjects.TwoD || blockingObjects == BlockingObjects.All) {
					RaycastHit2D[] hits = Physics2D.GetRayIntersectionAll(ray, distr, m_BlockingMask);
					// Only the first 2D hit is used. fraction * distr converts it to a distance,
					// so a fraction of 0.25 with a Distance of 2000 gives 500.
					if (hits.Length > 0 && hits[0].fraction * distr < dist) dist = hits[0].fraction * distr;
				}
			}

			////graph aabb intersect ray ////
			List<GraphicHit> gs = new List<GraphicHit>();
			IList<Graphic> gis = GraphicRegistry.GetGraphicsForCanvas(_canvas.Ref);
			for (int i = 0; i < gis.Count; ++i) {
				GraphicHit g;
				g.graph = null; g.worldPos = Vector3.zero;
				Graphic graph = gis[i];
				// Graphics with depth -1 have not been drawn. These are skipped along with
				// disabled graphics and graphics that are not raycast targets.
				if (null == graph || graph.depth == -1 || !graph.enabled || !graph.raycastTarget) {
					continue;
				}

				SolvodexUICurveTessellator tess = graph.GetComponent<SolvodexUICurveTessellator>();
				if (tess == null || !tess.IsValid) {
					if (!RayGraphicIntersectFlat(ray, graph, dist, ref g)) {
						continue;
					}
				}
				else {
					if (!RayGraphicIntersectCurved(ray, graph, dist, ref g)) {
						continue;
					}
				}

				gs.Add(g);
			}

			//排序
			gs.Sort((GraphicHit g1, GraphicHit g2) => {
				// The highest depth comes first, so gs[0] is the topmost graphic hit. The debug
				// line goes to it.
				return g2.graph.depth.CompareTo(g1.graph.depth);
			});

			if (gs.Count == 0)
				return;

			//基于最近的一个相交点绘制一条射线
			if (DrawDebugRay) {
				Debug.DrawLine(ray.origin, gs[0].worldPos, Color.green);
			}

			//join result
			for (int i = 0; i < gs.Count; ++i) {
				// index continues from the list's current count, and distance is measured in world
				// units from the emitter.
				RaycastResult r = new RaycastResult() {
					gameObject = gs[i].graph.gameObject,
					module = this,
					distance = (gs[i].worldPos - ray.origin).magnitude,
					index = resultAppendList.Count,
					depth = gs[i].graph.depth,
					worldPosition = gs[i].worldPos,
					sortingLayer = _canvas.Ref.sortingLayerID,
					sortingOrder = _canvas.Ref.sortingOrder
				};
				resultAppendList.Add(r);
			}
		}

		bool RayGraphicIntersectFlat(Ray ray, Graphic graphic, float dist, ref GraphicHit hit) {
			// Flat space
			hit.graph = null;

			Ray r = ray;
			// The ray is moved into the graphic's local space, and its direction is renormalized
			// because the transform may scale it. The hit is mapped back to world space, so the
			// distance test against dist is in world units.
			Matrix4x4 m = graphic.transform.worldToLocalMatrix;
			r.origin = m.MultiplyPoint(ray.origin);
			r.direction = m.MultiplyVector(ray.direction);
			r.direction.Normalize();

			Rect rc = graphic.rectTransform.rect;

			float t = -1;
			Vector3 n;
			if (!RayRectIntersect(r, rc, float.MaxValue, out t, out n))
				return false;

			Matrix4x4 minv = m.inverse;
			Vector3 wp = minv.MultiplyPoint(r.GetPoint(t));
			if ((wp - ray.origin).magnitude > dist)
				return false;
			hit.graph = graphic;
			hit.worldPos = wp;
			return true;
		}

		bool RayGraphicIntersectCurved(Ray ray, Graphic graphic, float dist, ref GraphicHit hit) {
			// Curve Space
			hit.graph = null;

			SolvodexUICurveTessellator tess = graphic.GetComponent<SolvodexUICurveTessellator>();
			if (tess == null) {
				return false;
			}

			Ray r = ray;
			Matrix4x4 m = tess.WorldToLocal;
			r.origin = m.MultiplyPoint(ray.origin);
			r.direction = m.MultiplyVector(ray.direction);
			r.direction.Normalize();

			float radius = _curve.Ref.Radius;
			CylinderPatch patch;
			patch.center = new Vector3(0, 0, -radius);
			patch.dir = Vector3.up;
			patch.radius = radius;
			patch.rect = graphic.rectTransform.rect;

			// The patch is centered at (0, 0, -radius) with an upward axis, so its front at x = 0
			// sits at z = 0, as in the tessellator's vertex mapping. The radius comes from the
			// curve on this raycaster's object.
			float t = -1;
			Vector3 n = Vector3.zero;
			if (!RayCylinderPatchIntersect(r, patch, float.MaxValue, out t, out n))
				return false;

			Matrix4x4 minv = m.inverse;
			Vector3 wp = minv.MultiplyPoint(r.GetPoint(t));
			if ((wp - ray.origin).magnitude > dist)
				return false;
			hit.graph = graphic;
			hit.worldPos = wp;
			return true;
		}

		#region Canvas Intersect related API:

		/// <summary>
		/// Canvas作为Cylinder Patch, 求与Ray的交点及交点处的法线
		/// </summary>
		public bool RayCanvasIntersectCurved(Ray ray, float dist, out float t, out Vector3 n) {
			//转到RectTransfomp下
			Ray r = new Ray(
				_canvas.Ref.transform.worldToLocalMatrix.MultiplyPoint(ray.origin),
				_canvas.Ref.transform.worldToLocalMatrix.MultiplyVector(ray.direction)
			);
			// Renormalizing means t is measured in canvas local units. dist is therefore compared
			// in those units too, and t is converted back to a world distance before returning.
			r.direction.Normalize();
			Rect rc = (_canvas.Ref.transform as RectTransform).rect;

			//到Cylinder, Patch的射线检测
			float rad = _curve.Ref.Radius;
			t = -1;
			CylinderPatch patch;
			patch.center = new Vector3(0, 0, -rad);
			patch.dir = Vector3.up;
			patch.radius = rad;
			patch.rect = rc;
			if (!RayCylinderPatchIntersect(r, patch, dist, out t, out n))
				return false;

			Vector3 hit = r.GetPoint(t);
			n = _canvas.Ref.transform.localToWorldMatrix.MultiplyVector(n);
			hit = _canvas.Ref.transform.localToWorldMatrix.MultiplyPoint(hit);
			t = (hit - ray.origin).magnitude;

			return true;
		}

		/// <summary>
		/// Canvas作为文档平面, 基于Plane检测
		/// </summary>
		public bool RayRectIntersect(Ray ray, Rect rc, float dist, out float t, out Vector3 n) {
			t = -1;
			n = Vector3.zero;

			// The plane z = 0 runs through the local origin. The point is then tested against the
			// rect using its x and y only.
			Plane plane = new Plane(new Vector3(0, 0, -1), 0);
			if (!plane.Raycast(ray, out t))
				return false;

			if (t < 0 || t > dist)
				return false;

			Vector3 pt = ray.GetPoint(t);
			if (!rc.Contains(pt)) {
				return false;
			}

			return true;
		}

		/// <summary>
		/// Canvas作为文档平面，求于Ray的交点及交点所有平面的法线
		/// </summary>
		public bool RayCanvasIntersectFlat(Ray ray, float dist, out float t, out Vector3 n) {
			t = -1;
			n = Vector3.zero;

			//把射线转入到Canvas的局部坐标下
			Ray r = new Ray(
				_canvas.Ref.transform.worldToLocalMatrix.MultiplyPoint(ray.origin),
				_canvas.Ref.transform.worldToLocalMatrix.MultiplyVector(ray.direction)
			);
			r.direction.Normalize();
			Rect rc = (_canvas.Ref.transform as RectTransform).rect;
			if (!RayRectIntersect(r, rc, dist, out t, out n))
				return false;

			n = _canvas.Ref.transform.localToWorldMatrix.MultiplyVector(n);
			Vector3 hit = r.GetPoint(t);
			hit = _canvas.Ref.transform.localToWorldMatrix.MultiplyPoint(hit);
			t = (hit - ray.origin).magnitude;

			return true;
		}

		/// <summary>
		/// 基础: 射线与无限长圆柱的检测. r射线, co圆心, cd轴向, cr半径, t为较远的交点
		/// </summary>
		private bool RayCylinderIntersect(Ray r, Vector3 co, Vector3 cd, float cr, out float t) {
			// With a unit axis cd, a point's squared distance from the axis is |(p - co) × cd|².
			// Substituting p = origin + t·dir gives |m + t·n|² = cr², a quadratic in t with the
			// coefficients below.
			Vector3 delta = r.origin - co; //射线对圆心的
			Vector3 m = Vector3.Cross(delta, cd);
			Vector3 n = Vector3.Cross(r.direction, cd);

			//二次方程
			float a = Vector3.Dot(n, n);
			float b = 2f * Vector3.Dot(m, n);
			float c = Vector3.Dot(m, m) - cr * cr;
			// A negative discriminant means the infinite line misses the cylinder entirely.
			float D = b * b - 4 * a * c;
			if (D < 0) {
				t = -1;
				return false;
			}

			t = (-b + Mathf.Sqrt(D)) / (2 * a);
			return true;
		}
		//面片的起始角度及大小, 这样取高比较好...
		private bool RayCylinderPatchIntersect(Ray ray, CylinderPatch patch, float dist, out float t, out Vector3 n) {
			t = -1;
			n = Vector3.zero;

			if (!RayCylinderIntersect(ray, patch.center, patch.dir, patch.radius, out t)) {
				return false;
			}
    
			// The root is rejected if it lies behind the ray start or beyond dist.
			if (t < 0 || t > dist)
				return false;

			Vector3 pt = ray.GetPoint(t);
			Vector3 offset = pt - patch.center;

			if (!CylinderRectContains(patch.rect, offset)) {
				return false;
			}

			// The normal points from the hit toward the center, meaning inward.
			n = (patch.center - ray.GetPoint(t));
			n.Normalize();
			return true;
		}

		//tips: 不能用模组圆心角检测..要用点对圆心的....
		private bool CylinderRectContains(Rect rc, Vector3 pt) {
			float radius = _curve.Ref.Radius;
			if (pt.y < rc.yMin || pt.y > rc.yMax) {
				return false;
			}

			// The angle comes from asin(x / radius), which by itself covers only ±90°. A point on
			// the back half (z < 0 relative to the center) is folded to the far side, so angles
			// can reach ±π.
			float arc = Mathf.Asin(pt.x / radius);
			if (pt.z < 0) {
				arc = Mathf.Sign(pt.x) * Mathf.PI - arc;
			}

			// The rect's x limits are arc lengths, so dividing them by the radius turns them into
			// angles. Example: radius 100 with x from -150 to 150 accepts angles within ±1.5 rad.
			if (arc < rc.xMin / radius || arc > rc.xMax / radius) {
				return false;
			}

			return true;
		}
		#endregion

		//计算结果
		struct GraphicHit {
			public Graphic graph;
			public Vector3 worldPos;
		}

		/// <summary>
		/// This describes a cylinder section: an axis through center along dir, a radius, and a
		/// rect whose y range bounds the height and whose x range bounds the arc length.
		/// </summary>
		struct CylinderPatch {
			public Vector3 center; //圆心
			public Vector3 dir; //轴心
			public float radius; //半径
			public Rect rect; //高度限制在Rect内...
		}
	}
}
