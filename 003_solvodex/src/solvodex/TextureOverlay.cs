/*
 * Places a texture at a fixed, horizontally centered spot on the device framebuffer and submits it
 * to a SolvodexML layer per eye. The constructor converts the sprite's pixel size into a
 * normalized viewport, Show adds a per-eye pixel offset and passes the native texture pointer, and
 * Hide submits a zero pointer for the same eye.
 */
using System;
using UnityEngine;
namespace solvodex{
	public class TextureOverlay
	{
		
		
		public enum Eye
		{
			left,
			right,
			both
		}
		
		
		int FrameBufferWidth { get { return SolvodexManager.DeviceInfo.resolution_x; } }
		int FrameBufferHeight { get { return SolvodexManager.DeviceInfo.resolution_y; } }
		
		
		private Texture _tex;
		private Rect _viewport = new Rect(0f,0f,1f,1f);
		
		#region Init
		
		public TextureOverlay( Texture tex, int sizeX, int sizeY, bool isCenter = true)
		{
			_tex = tex;
			UpdateViewport(sizeX, sizeY, isCenter);
		}
		
		#endregion
		
		
		#region Control
		
		private void UpdateViewport(int sprite_w, int sprite_h, bool isCenterAligned)
		{
			int fbW = FrameBufferWidth;
			int fbH = FrameBufferHeight;
			
			// Example with a 1920x1080 framebuffer and a 480x270 sprite: width and height are
			// 0.25, x is (960-240)/1920 = 0.375, and y is 0.375 when centered or (540+135)/1080 =
			// 0.625 otherwise.
			_viewport.width = (float)sprite_w / fbW;
			_viewport.height = (float)sprite_h / fbH;
			
			_viewport.x = (((float)fbW * 0.5f) - (float)sprite_w * 0.5f) / fbW;
			
			if (!isCenterAligned)
			{
				_viewport.y = (((float)fbH * 0.5f) + (float)sprite_h * 0.5f) / fbH;
			}
			else
			{
				_viewport.y = (((float)fbH * 0.5f) - (float)sprite_h * 0.5f) / fbH;
			}
		}
		
		public void Show(TextureOverlay.Eye eye, int offset, SolvodexML layer)
		{
			if (_tex == null || layer == null)
				return;
			
			IntPtr nptr = _tex.GetNativeTexturePtr();	
			
			// Works on a copy so the pixel offset, converted to a framebuffer fraction, never
			// accumulates in the stored viewport.
			Rect viewport = new Rect(_viewport);
			viewport.x += (float)offset / FrameBufferWidth;
			
			// The eye is passed as its enum index: left 0, right 1, both 2.
			layer.AddDraw(nptr, (int)eye, viewport);
		}
		
		public void Hide(TextureOverlay.Eye eye, SolvodexML layer)
		{	
			// Uses the stored viewport without any offset.
			layer.AddDraw(IntPtr.Zero, (int)eye, _viewport);
		}
		
		public void Show( SolvodexML layer )
		{	
			Show(TextureOverlay.Eye.left, 0, layer);
			Show(TextureOverlay.Eye.right, 0, layer);
		}
		
		public void Hide( SolvodexML layer )
		{
			Hide(TextureOverlay.Eye.left, layer);
			Hide(TextureOverlay.Eye.right, layer);	
		}			
		
		#endregion
	}
}
