/*
 * Shows a single sprite layer through the SolvodexUISlate layer list. The property setters mark
 * the content dirty, and OnEnable resets the list to hold only this layer.
 */
using UnityEngine;
using UnityEngine.UI;

namespace solvodex {
	[AddComponentMenu("SolvodexUI/Image")]
	public class SolvodexUIImage : SolvodexUISlate {
		[SerializeField]
		private SolvodexUISlate.SpriteLayer _image = new SolvodexUISlate.SpriteLayer (null, new Rect (0, 0, 1, 1), Color.white);

		public Sprite RawImage {
			get { return _image.image; }
			set { _image.image = value; MarkContentDirty (true); }
		}

		public Color ImageColor {
			get { return _image.color; }
			set { _image.color = value; MarkContentDirty (true); }
		}

		protected override void OnEnable () {
			base.OnEnable ();
			
			// Clearing first keeps repeated enables from adding the same layer again.
			RemoveAllLayers ();
			AddLayer (_image);
			MarkContentDirty (true);
		}
	}
}
