using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// Bitmap font of the GUI toolkit: one texture and the placement of each glyph in it, in pixels.
/// Glyph texture rectangles are turned into texture coordinates, in the atlas when the font is
/// incorporated into it.
/// </summary>
public class AgeFont : MonoBehaviour
{
	public Texture2D Texture;
	public Material Material;
	public AgeFont HighdefAlternate;
	public bool IncorporateToAtlas;
	public float LineHeight = 16f;
	public float Ascender = 12f;
	public float Descender = 4f;
	public Glyph[] Glyphs = new Glyph[0];

	private Dictionary<char, int> glyphIndex;
	private Rect[] glyphCoordinates;
	private Material atlasMaterial;

	[Serializable]
	public struct Glyph
	{
		public char Code;
		public Rect Source;
		public Vector2 Offset;
		public float XAdvance;
	}

	public void BreakdownToAtlas(AgeAtlas atlas)
	{
		if (this.Texture != null)
		{
			atlas.AddTexture(this.Texture, this.name);
		}
	}

	/// <summary>
	/// Called once the atlas is packed: glyph coordinates move into the font texture's atlas rect.
	/// </summary>
	public void FinalizeForAtlas(AgeAtlas atlas)
	{
		Rect area;
		if (this.Texture == null || !atlas.TextureMap.TryGetValue(this.Texture, out area))
		{
			return;
		}

		this.BuildIndex();
		for (int i = 0; i < this.glyphCoordinates.Length; i++)
		{
			Rect local = this.glyphCoordinates[i];
			this.glyphCoordinates[i] = Rect.MinMaxRect(area.x + local.xMin * area.width, area.y + local.yMin * area.height, area.x + local.xMax * area.width, area.y + local.yMax * area.height);
		}

		this.atlasMaterial = atlas.AtlasMaterial;
	}

	public Material GetRenderMaterial()
	{
		return this.atlasMaterial != null ? this.atlasMaterial : this.Material;
	}

	/// <summary>
	/// False for a character the font has no glyph for.
	/// </summary>
	public bool GetCharInfo(char character, out Vector2 size, out Vector2 delta, out Rect charinfo, out float xAdvance)
	{
		this.BuildIndex();
		int index;
		if (!this.glyphIndex.TryGetValue(character, out index))
		{
			size = Vector2.zero;
			delta = Vector2.zero;
			charinfo = default(Rect);
			xAdvance = 0f;
			return false;
		}

		Glyph glyph = this.Glyphs[index];
		size = new Vector2(glyph.Source.width, glyph.Source.height);
		delta = glyph.Offset;
		charinfo = this.glyphCoordinates[index];
		xAdvance = glyph.XAdvance;
		return true;
	}

	/// <summary>
	/// Sum of the advances of the glyphs of a cleaned line; forceCaps measures ASCII letters as
	/// capitals and trimSpaces leaves out trailing spaces.
	/// </summary>
	public float ComputeTextWidth(string text, bool forceCaps = false, bool trimSpaces = false)
	{
		this.BuildIndex();
		int length = text.Length;
		if (trimSpaces)
		{
			while (length > 0 && text[length - 1] == ' ')
			{
				length--;
			}
		}

		float width = 0f;
		for (int i = 0; i < length; i++)
		{
			width += this.Advance(text[i], forceCaps);
		}

		return width;
	}

	public float ComputeTextWidth(StringBuilder text, bool forceCaps)
	{
		this.BuildIndex();
		float width = 0f;
		for (int i = 0; i < text.Length; i++)
		{
			width += this.Advance(text[i], forceCaps);
		}

		return width;
	}

	private float Advance(char character, bool forceCaps)
	{
		if (forceCaps && character >= 'a' && character <= 'z')
		{
			character = (char)(character - 32);
		}

		int index;
		return this.glyphIndex.TryGetValue(character, out index) ? this.Glyphs[index].XAdvance : 0f;
	}

	private void BuildIndex()
	{
		if (this.glyphIndex != null)
		{
			return;
		}

		this.glyphIndex = new Dictionary<char, int>();
		this.glyphCoordinates = new Rect[this.Glyphs.Length];
		float width = this.Texture != null ? this.Texture.width : 1f;
		float height = this.Texture != null ? this.Texture.height : 1f;
		for (int i = 0; i < this.Glyphs.Length; i++)
		{
			this.glyphIndex[this.Glyphs[i].Code] = i;
			Rect source = this.Glyphs[i].Source;
			this.glyphCoordinates[i] = Rect.MinMaxRect(source.xMin / width, 1f - source.yMax / height, source.xMax / width, 1f - source.yMin / height);
		}
	}
}
