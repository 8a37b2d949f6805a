/*
 * Hands encoded image bytes to a native texture library and wraps each result in a Texture2D built
 * on the native texture id. LoadTexture keeps a Task alive with a GCHandle and passes the handle's
 * pointer as user data, together with one shared callback delegate. The native side reports back
 * through OnComplete, which recovers the Task, lets it build or discard the texture, and frees the
 * handle. ProcessOneResult and ProcessAllResult forward to the native ProcessOne and Process entry
 * points.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;

public class TextureManager
{
    /// <summary>
    /// Per-request state between the native call and its callback. The callback reference is
    /// cleared after firing, so it runs at most once.
    /// </summary>
    public class Task
    {
        private OnTextureCallback _onComplete;

        private bool _canceled;

        private bool _completed;

        public Task(byte[] imageData, int bytes, OnTextureCallback cb)
        {
            _onComplete = cb;
            _canceled = false;
            _completed = false;
        }

        /// <summary>
        /// Any nonzero error reports null with that code. Otherwise the native id becomes an
        /// external texture: format 1 maps to RGB24, and 0 or any other value maps to RGBA32.
        /// </summary>
        internal void OnComplete(int tid, int w, int h, int format, int error)
        {
            if (error != 0 /* OK */)
            {
                _onComplete(null, error);
                _onComplete = null;
                _completed = true;
                return;
            }

            TextureFormat tf = TextureFormat.RGBA32;

            switch ((Format)format)
            {
                case Format.TF_RGBA:
                    tf = TextureFormat.RGBA32;
                    break;

                case Format.TF_RGB:
                    tf = TextureFormat.RGB24;
                    break;

                default:
                    tf = TextureFormat.RGBA32;
                    break;
            }

            // The native id is wrapped rather than copied, with no mip chain and linear color as
            // the false and true arguments request.
            var tex = Texture2D.CreateExternalTexture(w, h, tf, false, true, new IntPtr(tid));
            tex.wrapMode = TextureWrapMode.Clamp;

            // A task canceled while the native work ran has its texture destroyed and gets no
            // callback; Completed stays false.
            if (Canceled)
            {
                GameObject.Destroy(tex);
                _onComplete = null;
                return;
            }
            _onComplete(tex, error);
            _onComplete = null;
            _completed = true;
        }

        public bool Completed { get { return _completed; } }
        public bool Canceled { get { return _canceled; } }

        public void Cancel()
        {
            _canceled = true;
        }
    }

    public enum ErrorCode
    {
        OK = 0,
        FAILED = -1
    }

    private enum Format : int
    {
        TF_RGBA = 0,
        TF_RGB = 1
    }

    [DllImport("texmng", EntryPoint = "RequestTextureFromMem")]
    private static extern void RequestTextureFromMem(System.IntPtr data, int bytes, OnCompleteCallback callback, System.IntPtr userData);

    [DllImport("texmng", EntryPoint = "Process")]
    private static extern void Process();

    [DllImport("texmng", EntryPoint = "ProcessOne")]
    private static extern bool ProcessOne();

    public delegate void OnCompleteCallback(int tid, int w, int h, int format, int error, System.IntPtr userData);

    public delegate void OnTextureCallback(Texture2D tex, int error);

    /// <summary>
    /// Runs for each native result. userData is the GCHandle made in LoadTexture, and it is freed
    /// here after the Task has handled the result.
    /// </summary>
    private void OnComplete(int tid, int w, int h, int format, int error, System.IntPtr userData)
    {
        if (userData == System.IntPtr.Zero)
        {
            Debug.Log("TextureManager OnComplete: Null userdata");
            return;
        }

        GCHandle handle = GCHandle.FromIntPtr(userData);
        object o = GCHandle.FromIntPtr(userData).Target;
        Task task = o as Task;
        task.OnComplete(tid, w, h, format, error);
        handle.Free();
    }

    private OnCompleteCallback _onComplete;

    /// <summary>
    /// The fixed block pins the array only for the duration of the native call, and bytes tells the
    /// native side how many bytes to read.
    /// </summary>
    public unsafe void LoadTexture(byte[] data, int bytes, OnTextureCallback cb)
    {
        if (cb == null)
        {
            Debug.Log("TextureManager OnComplete: Null TextureCallback");
            return;
        }

        Task task = new Task(data, bytes, cb);
        GCHandle handle = GCHandle.Alloc(task);
        fixed(byte *pData = data)
        {
            System.IntPtr idata = new System.IntPtr(pData);
            // The delegate is kept in a field, so it lives until the native side calls it back.
            if (_onComplete == null) _onComplete = new OnCompleteCallback(OnComplete);
            RequestTextureFromMem(idata, bytes, _onComplete, GCHandle.ToIntPtr(handle));
        }
    }

    public void ProcessOneResult()
    {
        ProcessOne();
    }

    public void ProcessAllResult()
    {
        Process();
    }
}
