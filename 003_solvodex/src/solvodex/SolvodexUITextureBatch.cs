/*
 * Packs rectangular regions into one shared texture by keeping a binary tree of tiles over it. The
 * batch pads each request on every side and asks the root tile to allocate. An available leaf that
 * is large enough is cut twice: first into a strip and a remainder, then the strip into the exact
 * cell and its leftover. The cell is returned with its pixel rect and UV rect inset by the
 * padding. Freeing marks the cell available again and merges sibling pairs upward while both
 * halves are available.
 */
using System;
using UnityEngine;

namespace solvodex {
	public class SolvodexUITextureBatch {
		public enum SplitAxis {
			AxisX,
			AxisY
		}

		/// <summary>
		/// A node of the tree: OccupiedRect is the whole area it owns, rect is that area inset by
		/// Padding, and only a leaf with Available set can be handed out.
		/// </summary>
		public class Tile {
			public Tile Parent { get { return _parent; } }
			public Tile[] Children { get { return _children; } set { _children = value; } }
			public bool Available { get { return _available; } set { _available = value; } }
			public IRect OccupiedRect { get { return _occupiedRect; } }
			public IRect rect { get { return _rect; } }
			public Rect UVRect { get { return _uvRect; } }
			public Texture2D texture { get { return _batch.texture; } }
			public int Padding { get { return _padding; } }

			public Tile(Tile parent, SolvodexUITextureBatch batch, IRect rc, int padding) {
				_padding = padding;
				_occupiedRect = rc;
				_parent = parent;
				_batch = batch;

				_rect.xMin = rc.xMin + padding;
				_rect.xMax = rc.xMax - padding;
				_rect.yMin = rc.yMin + padding;
				_rect.yMax = rc.yMax - padding;

				// The UV rect is the inset rect divided by the batch size; for example, x 1..31 in
				// a 256-wide batch gives u 0.0039..0.121.
				_uvRect.xMin = ((float)_rect.xMin) / batch.width;
				_uvRect.yMin = ((float)_rect.yMin) / batch.height;
				_uvRect.xMax = ((float)_rect.xMax) / batch.width;
				_uvRect.yMax = ((float)_rect.yMax) / batch.height;
			}

			/// <summary>
			/// Cuts tile's occupied rect at size pixels from its min edge along axis; the first
			/// result keeps the near part, the second the rest, and both get tile as parent.
			/// </summary>
			public Tile[] Split(Tile tile, int size, SplitAxis axis) {
				IRect[] rect = new[] { tile.OccupiedRect, tile.OccupiedRect };

				switch (axis) {
				case SplitAxis.AxisX:
					rect[0].xMax = tile.OccupiedRect.xMin + size;
					rect[1].xMin = tile.OccupiedRect.xMin + size;
					break;

				case SplitAxis.AxisY:
					rect[0].yMax = tile.OccupiedRect.yMin + size;
					rect[1].yMin = tile.OccupiedRect.yMin + size;
					break;

				default:
					return null;
				}

				Tile[] tiles = new Tile[] { new Tile(tile, _batch, rect[0], _padding), new Tile(tile, _batch, rect[1], _padding) };

				return tiles;
			}

			public bool Contains(IRect rc) {
				return _occupiedRect.Contains(rc);
			}

			public bool Contains(Size size) {
				return _occupiedRect.width >= size.width && _occupiedRect.height >= size.height;
			}

			/// <summary>
			/// A new tile starts with a two-slot array of nulls, and merging sets the array to
			/// null, so both cases count as a leaf.
			/// </summary>
			public bool IsLeaf() {
				if (_children == null)
					return true;

				if (_children[0] != null || _children[1] != null)
					return false;

				return true;
			}

			private SplitAxis SelectAxis(Size size) {
				// Wide or square requests are cut by height first, tall ones by width first.
				return (size.width >= size.height) ? SplitAxis.AxisY : SplitAxis.AxisX;
			}

			private SplitAxis NextAxis(SplitAxis axis) {
				return axis == SplitAxis.AxisY ? SplitAxis.AxisX : SplitAxis.AxisY;
			}

			/// <summary>
			/// Expects a size that already includes padding; child 0 is tried before child 1, so
			/// after SortByAxis the half with the smaller extent along the cut is tried first.
			/// </summary>
			public Tile Alloc(Size size) {
				if (Contains(size) == false)
					return null;

				if (IsLeaf()) {
					if (!Available)
						return null;
					return MakeAlloc(size);
				}

				for (int i = 0; i < 2; ++i) {
					Tile tile = _children[i].Alloc(size);
					if (tile != null)
						return tile;
				}

				return null;
			}

			/// <summary>
			/// For example, in a 256x256 batch with padding 1, a 30x20 request arrives as 32x22.
			/// The Y cut at 22 gives a 256x22 strip and a 256x234 remainder. The X cut at 32 then
			/// splits the strip into the 32x22 cell and a 224x22 leftover. The cell's rect is x
			/// 1..31, y 1..21.
			/// </summary>
			private Tile MakeAlloc(Size size) {
				Available = false;

				SplitAxis splitAxis = SelectAxis(size);
				int splitValue = GetSplitValue(size, splitAxis);
				_children = Split(this, splitValue, splitAxis);
				
				Tile lhs = _children[0];
				// Keeps the parent from merging while the strip has children; CombineChildren
				// marks it available again once both halves of the strip are free.
				lhs.Available = false;
				
				// Sorting only swaps array slots; lhs still refers to the strip.
				SortByAxis(ref _children, splitAxis);
				splitAxis = NextAxis(splitAxis);
				splitValue = GetSplitValue(size, splitAxis);
				Tile[] tiles = Split(lhs, splitValue, splitAxis);
				
				Tile alloced = tiles[0];
				alloced.Available = false;

				SortByAxis(ref tiles, splitAxis);
				lhs.Children = tiles;

				return alloced;
			}

			/// <summary>
			/// Puts the child with the smaller extent along axis into slot 0.
			/// </summary>
			private void SortByAxis(ref Tile[] tiles, SplitAxis axis) {
				Size lhsSize = tiles[0].OccupiedRect.size;
				Size rhsSize = tiles[1].OccupiedRect.size;

				if(GetSplitValue(lhsSize, axis) > GetSplitValue(rhsSize, axis)) {
					Utils.Swap(ref tiles[0], ref tiles[1]);
				}
			}

			private int GetSplitValue(Size size, SplitAxis axis) {
				switch (axis) {
				case SplitAxis.AxisX: return size.width;
				case SplitAxis.AxisY: return size.height;
				default:
					break;
				}
				return -1;
			}

			/// <summary>
			/// Only tile and its ancestors are touched, so it does not matter which tile of the
			/// tree this is called on.
			/// </summary>
			public void Free(Tile tile) {
				tile.Available = true;
				CombineChildren(tile.Parent);
			}

			/// <summary>
			/// Walks up from tile: a node whose two children are both available drops them, becomes
			/// available, and the walk moves to its parent. A leaf passes straight to its parent.
			/// The walk stops past the root or at the first node with a child still in use.
			/// </summary>
			private void CombineChildren(Tile tile) {
				if (tile == null)
					return;
				if (tile.IsLeaf()) {
					CombineChildren(tile.Parent);
					return;
				}
				Tile[] children = tile.Children;
				if (children[0].Available && children[1].Available) {
					tile.Children = null;
					tile.Available = true;
					CombineChildren(tile.Parent);
				}
			}

			private void FillTile(Tile tile, Color clr) {
				if (tile == null)
					return;

				int xSize = tile.OccupiedRect.xMax;
				int ySize = tile.OccupiedRect.yMax;

				for (int x = tile.OccupiedRect.xMin; x < xSize; ++x) {
					for (int y = tile.OccupiedRect.yMin; y < ySize; ++y) {
						if (x == tile.OccupiedRect.xMin || x == tile.OccupiedRect.xMax - 1 ||
					      y == tile.OccupiedRect.yMin || y == tile.OccupiedRect.yMax - 1) {
							_batch.texture.SetPixel(x, y, Color.white);
						} else {
							_batch.texture.SetPixel(x, y, clr);
						}
					}
				}

				_batch.texture.Apply();
			}

			private bool _available = true;
			private Rect _uvRect = new Rect();
			private IRect _rect = new IRect();
			private IRect _occupiedRect;
			private Tile _parent;
			private Tile[] _children = new Tile[2];
			private SolvodexUITextureBatch _batch;
			private int _padding = 1;
		}

		public SolvodexUITextureBatch(Size size, int padding, FilterMode filter, int ansioLvl = 0) {
			_padding = padding;
			_size = size;

			// Mip maps are created only for trilinear filtering; Clamp keeps edge samples from
			// wrapping to the opposite side.
			_texture = new Texture2D(size.width, size.height, TextureFormat.ARGB32, filter == FilterMode.Trilinear);
			_texture.filterMode = filter;
			_texture.anisoLevel = ansioLvl;
			_texture.wrapMode = TextureWrapMode.Clamp;
			// The root spans the whole texture, and its inset rect is never handed out itself.
			_root = new Tile(null, this, new IRect(0, 0, size.width, size.height), padding);
		}

		public Texture2D texture { get { return _texture; } }
		public Size size { get { return _size; } }
		public int width { get { return _size.width; } }
		public int height { get { return _size.height; } }

		public Tile Alloc(int w, int h) {
			return Alloc(new Size(w, h));
		}

		/// <summary>
		/// Growing by twice the padding lets the cell's inset rect keep the requested size and
		/// leaves 2*padding pixels between neighbours; the result is null when no free leaf fits.
		/// </summary>
		public Tile Alloc(Size size) {
			size.width += _padding * 2;
			size.height += _padding * 2;
			return _root.Alloc(size);
		}

		public void Free(Tile tile) {
			_root.Free(tile);
		}

		private Texture2D _texture;
		private Tile _root;
		private Size _size;
		private int _padding = 1;
	}

	public struct Size {
		public int width;
		public int height;

		public Size(int w, int h) {
			width = w;
			height = h;
		}

		public bool Equals(Size rhs) {
			return width == rhs.width && height == rhs.height;
		}

		public override string ToString() {
			return "(" + width + "," + height + ")";
		}
	}

	public struct IRect {
		public int xMin;
		public int yMin;
		public int xMax;
		public int yMax;

		/// <summary>
		/// Min is inclusive and max exclusive, so width and height are max minus min.
		/// </summary>
		public IRect(int x, int y, int w, int h) {
			xMin = x;
			yMin = y;
			xMax = x + w;
			yMax = y + h;
		}

		public IRect(int x, int y, Size size) {
			xMin = x;
			yMin = y;
			xMax = x + size.width;
			yMax = y + size.height;
		}

		public int width { get { return xMax - xMin; } }
		public int height { get { return yMax - yMin; } }

		/// <summary>
		/// True when rc lies within this rect, edges included.
		/// </summary>
		public bool Contains(IRect rc) {
			return rc.xMin >= xMin && rc.xMax <= xMax && rc.yMin >= yMin && rc.yMax <= yMax;
		}

		public Size size { get { return new Size(width, height); } }

		public override string ToString() {
			return "(" + xMin + "," + yMin + "," + xMax + "," + yMax + ")";
		}
	}
}
