// Part of the Unity engine stand-in: cameras, canvases and the drawing calls. Nothing is drawn here, so the
// drawing calls do nothing; the camera's viewport math is real.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public float aspect = 16f / 9f;

        // The first enabled camera in the scene.
        public static Camera main
        {
            get
            {
                foreach (GameObject go in GameObject.AllInHierarchy())
                {
                    Camera camera = go.activeInHierarchy ? go.GetComponent<Camera>() : null;
                    if (camera != null && camera.enabled)
                    {
                        return camera;
                    }
                }
                return null;
            }
        }

        // A viewport point (0..1, 0..1, distance) to the world, through a perspective view along the camera's forward.
        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float halfHeight = Mathf.Tan(fieldOfView * 0.5f * Mathf.PI / 180f) * position.z;
            float halfWidth = halfHeight * aspect;
            Vector3 local = new Vector3((position.x * 2f - 1f) * halfWidth, (position.y * 2f - 1f) * halfHeight, position.z);
            return transform.position + transform.rotation * local;
        }
    }

    public sealed class Canvas : Behaviour
    {
        public float referencePixelsPerUnit = 100f;

        public int sortingLayerID { get; set; }

        public int sortingOrder { get; set; }

        public Camera worldCamera { get; set; }
    }

    public sealed class CanvasRenderer : Component
    {
        public float alpha { get; private set; }

        public void SetAlpha(float value)
        {
            alpha = value;
        }
    }

    public static class RectTransformUtility
    {
        // The screen point is taken as a point in the world plane of the rectangle; there is no projection here.
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            Vector3 world = new Vector3(screenPoint.x, screenPoint.y, rect.position.z);
            localPoint = rect.worldToLocalMatrix.MultiplyPoint(world);
            return true;
        }
    }

    public static class GL
    {
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor)
        {
        }

        public static void PushMatrix()
        {
        }

        public static void PopMatrix()
        {
        }

        public static void LoadPixelMatrix(float left, float right, float bottom, float top)
        {
        }

        public static void Flush()
        {
        }

        public static void RenderTargetBarrier()
        {
        }
    }

    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest, Material mat)
        {
        }

        public static void SetRenderTarget(RenderTexture rt)
        {
        }

        public static void ExecuteCommandBuffer(Rendering.CommandBuffer buffer)
        {
        }

        public static void CopyTexture(Texture src, int srcElement, int srcMip, int srcX, int srcY, int srcWidth, int srcHeight, Texture dst, int dstElement, int dstMip, int dstX, int dstY)
        {
        }
    }

    // Nothing is drawn: the labels of the last frame's OnGUI are kept for the host to read.
    public static class GUI
    {
        public static readonly List<string> hostLabels = new List<string>();

        public static void Label(Rect position, string text)
        {
            hostLabels.Add(text);
        }
    }

    // No physics: a ray hits nothing.
    public static class Physics
    {
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask)
        {
            return new RaycastHit[0];
        }
    }

    public static class Physics2D
    {
        public static RaycastHit2D[] GetRayIntersectionAll(Ray ray, float distance, int layerMask)
        {
            return new RaycastHit2D[0];
        }
    }
}

namespace UnityEngine.Rendering
{
    public enum BlendMode
    {
        Zero = 0,
        One = 1,
        SrcAlpha = 5,
        OneMinusSrcAlpha = 10
    }

    public class CommandBuffer
    {
        public void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material)
        {
        }
    }
}
