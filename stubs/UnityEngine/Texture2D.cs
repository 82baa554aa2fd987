// Stand-in for the Unity engine's Texture2D: an image asset; its pixels are blank.
using System;

namespace UnityEngine
{
	/// <summary>A 2D texture. No pixels are kept: every texture is a blank placeholder.</summary>
	public class Texture2D : Texture
	{
		public Texture2D(int width, int height)
			: this(width, height, TextureFormat.RGBA32, true)
		{
		}

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			this.width = width;
			this.height = height;
			this.format = format;
			this.mipmapCount = mipmap ? 1 + (int)Math.Floor(Math.Log(Math.Max(Math.Max(width, height), 1), 2)) : 1;
		}

		public TextureFormat format { get; private set; }
		public int mipmapCount { get; private set; }

		/// <summary>
		/// Packs the textures into this one, in shelves of rows sorted by height, with the given
		/// padding. The texture takes the smallest power-of-two size that holds them, up to
		/// maximumAtlasSize; if they do not fit even then, they are scaled down. Returns each
		/// texture's place as a rectangle in 0..1 UV space, in the order given.
		/// </summary>
		public Rect[] PackTextures(Texture2D[] textures, int padding, int maximumAtlasSize, bool makeNoLongerReadable)
		{
			Rect[] rects = new Rect[textures.Length];
			int[] order = new int[textures.Length];
			for (int i = 0; i < order.Length; i++)
			{
				order[i] = i;
			}
			Array.Sort(order, (a, b) => textures[b].height.CompareTo(textures[a].height));
			for (float scale = 1f; scale > 1E-04f; scale /= 2f)
			{
				for (int size = 1; size <= maximumAtlasSize; size *= 2)
				{
					for (int w = size, h = Math.Max(1, size / 2); h <= size; h *= 2)
					{
						if (Shelve(textures, order, padding, scale, w, h, rects))
						{
							this.width = w;
							this.height = h;
							for (int i = 0; i < rects.Length; i++)
							{
								rects[i] = new Rect(rects[i].x / w, rects[i].y / h, rects[i].width / w, rects[i].height / h);
							}
							return rects;
						}
					}
				}
			}
			return rects;
		}

		private static bool Shelve(Texture2D[] textures, int[] order, int padding, float scale, int width, int height, Rect[] rects)
		{
			int x = 0, y = 0, rowHeight = 0;
			foreach (int i in order)
			{
				int w = Math.Max(1, (int)(textures[i].width * scale));
				int h = Math.Max(1, (int)(textures[i].height * scale));
				if (w > width)
				{
					return false;
				}
				if (x + w > width)
				{
					x = 0;
					y += rowHeight + padding;
					rowHeight = 0;
				}
				if (y + h > height)
				{
					return false;
				}
				rects[i] = new Rect(x, y, w, h);
				x += w + padding;
				rowHeight = Math.Max(rowHeight, h);
			}
			return true;
		}
	}
}
