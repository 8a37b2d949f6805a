using System;
using UnityEngine;

using UnityEngine.Events;
using UnityEngine.UI;

namespace solvodex {
	public class Utils {
		/// <summary>
		/// Returns node's origin expressed in parent's local space.
		/// </summary>
		public static Vector3 RelativePosition(Transform parent, Transform node) {
			Matrix4x4 mat = parent.localToWorldMatrix.inverse*node.localToWorldMatrix;

			return mat.MultiplyPoint(Vector3.zero);
		}

		/// <summary>
		/// A null transform stands for world space. MultiplyPoint applies translation; the vector
		/// version below ignores it.
		/// </summary>
		public static Vector3 TransformPointToTargetSpace(Transform target, Transform node, Vector3 localPos) {
			Matrix4x4 matTarget = target == null ? Matrix4x4.identity : target.localToWorldMatrix;
			Matrix4x4 matNode = node == null ? Matrix4x4.identity : node.localToWorldMatrix;
			Matrix4x4 mat = matTarget.inverse * matNode;

			return mat.MultiplyPoint(localPos);
		}

		public static Vector3 TransformVectorToTargetSpace(Transform target, Transform node, Vector3 localVector) {
			Matrix4x4 matTarget = target == null ? Matrix4x4.identity : target.localToWorldMatrix;
			Matrix4x4 matNode = node == null ? Matrix4x4.identity : node.localToWorldMatrix;
			Matrix4x4 mat = matTarget.inverse * matNode;

			return mat.MultiplyVector(localVector);
		}

		public static void Swap<T>(ref T lhs, ref T rhs) {
			T tmp = lhs;
			lhs = rhs;
			rhs = tmp;
		}
	}

	public class SolvodexUIUtils {
		/// <summary>
		/// Sets the Z test mode in general (Particles/Additive Shader)
		/// </summary>
		/// <param name="window">Window.</param>
		public static void SetGeneralZTestMode(GameObject window, GUIZTestMode mode) {
			// Changes the shared material of the first Graphic, so everything using that material
			// is affected. window needs at least one Graphic or the indexing throws.
			Graphic[] graphs = window.GetComponentsInChildren<Graphic>();
			graphs[0].materialForRendering.SetInt("unity_GUIZTestMode", (int)mode);
		}
		/// <summary>
		/// Sets the Z test mode in particular (For Standard Shader)
		/// </summary>
		/// <param name="window">Window.</param>
		public static void SetParticularZTestMode(GameObject window, GUIZTestMode mode) {
			// Only active children are found. They all get one copy of the first Graphic's
			// material, leaving the original material untouched.
			Graphic[] graphs = window.GetComponentsInChildren<Graphic>();
			Material mat = new Material(graphs[0].materialForRendering);
			mat.SetInt("unity_GUIZTestMode", (int)mode);
			foreach (Graphic graphic in graphs) {
				graphic.material = mat;
			}
		}
		public static void SetEachZTestMode(GameObject window, GUIZTestMode mode) {
			// Includes inactive children and sets the mode on each one's rendering material.
			Graphic[] graphs = window.GetComponentsInChildren<Graphic>(true);
			foreach (Graphic graphic in graphs) {
				graphic.materialForRendering.SetInt("unity_GUIZTestMode", (int)mode);
			}
		}
		/// <summary>
		/// Sets obj to the center view of the target with face rotation
		/// </summary>
		/// <param name="obj">Object.</param>
		/// <param name="target">Target.</param>
		/// <param name="needRoll">If set to <c>true</c> need roll.</param>
		public static void SetCenterOfViewAndFaceRotation(Transform obj, Transform target, bool needRoll = false) {
			// Keeps the current distance, and the object's forward points away from target.
			// Without needRoll, world up keeps it level.
			float dis = Vector3.Distance(target.position, obj.position);
			obj.position = target.position + target.forward * dis;
			Vector3 faceForward = obj.position - target.position;
			Vector3 faceUp = needRoll ? target.up : Vector3.up;
			obj.rotation = Quaternion.LookRotation(faceForward, faceUp);
		}
		/// <summary>
		/// Sets obj to the front of the target and the face with target
		/// </summary>
		/// <param name="obj">Object.</param>
		/// <param name="target">Target.</param>
		/// <param name="distance">Distance.</param>
		/// <param name="deltaPosition">Delta position.</param>
		public static void SetForwardAndFaceRotation(Transform obj, Transform target, Vector3 deltaPosition, float distance = -1) {
			// -1 means keep the current distance.
			if(distance == -1) {
				distance = Vector3.Distance(target.position, obj.position);
			}
			// Horizontal forward that ignores pitch, e.g. right (1,0,0) gives (0,0,1).
			// deltaPosition bends the direction before normalizing; it is not an offset in metres.
			Vector3 forward = Vector3.Cross(target.right, Vector3.up);
			forward += deltaPosition;
			obj.position = target.position + forward.normalized * distance;
			obj.rotation = Quaternion.LookRotation(forward, Vector3.up);
		}
	}
}
