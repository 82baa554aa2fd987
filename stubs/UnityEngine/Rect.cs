// Stand-in for the Unity engine's Rect: an axis-aligned rectangle stored as position and size.
using System;

namespace UnityEngine
{
	/// <summary>
	/// A rectangle stored as x, y, width, height. Setting xMin or yMin keeps the far edge;
	/// setting xMax or yMax keeps the near edge.
	/// </summary>
	public struct Rect : IEquatable<Rect>
	{
		private float m_XMin;
		private float m_YMin;
		private float m_Width;
		private float m_Height;

		public Rect(float x, float y, float width, float height)
		{
			this.m_XMin = x;
			this.m_YMin = y;
			this.m_Width = width;
			this.m_Height = height;
		}

		public static Rect MinMaxRect(float xmin, float ymin, float xmax, float ymax)
		{
			return new Rect(xmin, ymin, xmax - xmin, ymax - ymin);
		}

		public float x { get { return this.m_XMin; } set { this.m_XMin = value; } }
		public float y { get { return this.m_YMin; } set { this.m_YMin = value; } }
		public float width { get { return this.m_Width; } set { this.m_Width = value; } }
		public float height { get { return this.m_Height; } set { this.m_Height = value; } }

		public float xMin
		{
			get { return this.m_XMin; }
			set
			{
				float xmax = this.xMax;
				this.m_XMin = value;
				this.m_Width = xmax - value;
			}
		}

		public float yMin
		{
			get { return this.m_YMin; }
			set
			{
				float ymax = this.yMax;
				this.m_YMin = value;
				this.m_Height = ymax - value;
			}
		}

		public float xMax { get { return this.m_XMin + this.m_Width; } set { this.m_Width = value - this.m_XMin; } }
		public float yMax { get { return this.m_YMin + this.m_Height; } set { this.m_Height = value - this.m_YMin; } }

		public Vector2 position
		{
			get { return new Vector2(this.m_XMin, this.m_YMin); }
			set { this.m_XMin = value.x; this.m_YMin = value.y; }
		}

		/// <summary>Whether the point lies inside, the near edges included and the far edges not.</summary>
		public bool Contains(Vector2 point)
		{
			return point.x >= this.xMin && point.x < this.xMax && point.y >= this.yMin && point.y < this.yMax;
		}

		public static bool operator ==(Rect a, Rect b) { return a.Equals(b); }
		public static bool operator !=(Rect a, Rect b) { return !a.Equals(b); }

		public bool Equals(Rect other)
		{
			return this.m_XMin.Equals(other.m_XMin) && this.m_YMin.Equals(other.m_YMin) && this.m_Width.Equals(other.m_Width) && this.m_Height.Equals(other.m_Height);
		}

		public override bool Equals(object other) { return other is Rect r && this.Equals(r); }
		public override int GetHashCode() { return HashCode.Combine(this.m_XMin, this.m_YMin, this.m_Width, this.m_Height); }

		public override string ToString()
		{
			return string.Format(System.Globalization.CultureInfo.InvariantCulture, "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", this.x, this.y, this.width, this.height);
		}
	}
}
