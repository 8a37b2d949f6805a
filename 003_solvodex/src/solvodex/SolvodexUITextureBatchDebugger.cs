/*
 * Shows a slate's shared texture batch on screen. Start adds a full-rect image layer and a text
 * layer. A coroutine then, once per real-time second, points the image at the batch texture,
 * writes the alloc, free and current counts, and marks the content dirty.
 */
using System.Collections;
using UnityEngine;

namespace solvodex {
	public class SolvodexUITextureBatchDebugger : SolvodexUISlate {
		
		[SerializeField]
		TextureLayer 
			_viewer = new TextureLayer(null, new Rect(0f, 0f, 1f, 1f), Color.white);
		[SerializeField]
		TextLayer
			_info = new TextLayer();

		protected override void Start () {
			base.Start();
			AddLayer(_viewer);
			AddLayer(_info);

			_info.Text = "Alloc Count";
			MarkContentDirty();

			StartCoroutine(UpdateInfo());
		}

		IEnumerator UpdateInfo() {
			while(true) {
				if(_slateBatch.IsValid()) {
					_viewer.texture = _slateBatch.Ref.batch.texture;
					_info.Text = "Alloc Count: " + _slateBatch.Ref.AllocCount + "\r\n";
					_info.Text += "Free Count: " + _slateBatch.Ref.FreeCount + "\r\n";
					_info.Text += "Current Alloc Count: " + _slateBatch.Ref.CurrentAlloc + "\r\n";
				}
				MarkContentDirty();
				yield return new WaitForSecondsRealtime(1.0f);
			}
		}

		void Update() {
		}
		
		protected override SolvodexUIRenderTexture AllocRenderTexture(int w, int h) {
			return new SolvodexUIRenderTexture(w, h);
		}
	}
}
