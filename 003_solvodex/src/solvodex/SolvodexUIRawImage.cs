/*
 * Shows a single texture layer through the SolvodexUISlate layer list. The setters mark the
 * content dirty, and Start clears the list and installs only this layer once.
 */
using UnityEngine;
using UnityEngine.UI;

namespace solvodex {
	[AddComponentMenu("SolvodexUI/RawImage")]
	public class SolvodexUIRawImage : SolvodexUISlate {
		[SerializeField]
		private SolvodexUISlate.TextureLayer _rawImage = new SolvodexUISlate.TextureLayer (null, new Rect (0, 0, 1, 1), Color.white);

		public Texture RawImage {
			get { return _rawImage.texture; }
			set { _rawImage.texture = value; MarkContentDirty (true); }
		}

		public Color ImageColor {
			get { return _rawImage.color; }
			set { _rawImage.color = value; MarkContentDirty (true); }
		}

		protected override void Start() {
			base.Start();

			RemoveAllLayers ();
			AddLayer (_rawImage);
			MarkContentDirty (true);
		}
	}
}
