// Stand-in for the Unity engine's Matrix4x4: a 4x4 float matrix acting on column vectors.
using System;

namespace UnityEngine
{
	/// <summary>A 4x4 matrix; mRC is row R, column C; the single index runs down the columns.</summary>
	public struct Matrix4x4
	{
		public float m00, m10, m20, m30;
		public float m01, m11, m21, m31;
		public float m02, m12, m22, m32;
		public float m03, m13, m23, m33;

		public static Matrix4x4 zero { get { return new Matrix4x4(); } }

		public static Matrix4x4 identity
		{
			get { return new Matrix4x4 { m00 = 1f, m11 = 1f, m22 = 1f, m33 = 1f }; }
		}

		public float this[int row, int column]
		{
			get { return this[row + column * 4]; }
			set { this[row + column * 4] = value; }
		}

		public float this[int index]
		{
			get
			{
				switch (index)
				{
					case 0: return this.m00; case 1: return this.m10; case 2: return this.m20; case 3: return this.m30;
					case 4: return this.m01; case 5: return this.m11; case 6: return this.m21; case 7: return this.m31;
					case 8: return this.m02; case 9: return this.m12; case 10: return this.m22; case 11: return this.m32;
					case 12: return this.m03; case 13: return this.m13; case 14: return this.m23; case 15: return this.m33;
					default: throw new IndexOutOfRangeException();
				}
			}
			set
			{
				switch (index)
				{
					case 0: this.m00 = value; break; case 1: this.m10 = value; break; case 2: this.m20 = value; break; case 3: this.m30 = value; break;
					case 4: this.m01 = value; break; case 5: this.m11 = value; break; case 6: this.m21 = value; break; case 7: this.m31 = value; break;
					case 8: this.m02 = value; break; case 9: this.m12 = value; break; case 10: this.m22 = value; break; case 11: this.m32 = value; break;
					case 12: this.m03 = value; break; case 13: this.m13 = value; break; case 14: this.m23 = value; break; case 15: this.m33 = value; break;
					default: throw new IndexOutOfRangeException();
				}
			}
		}

		/// <summary>The inverse by Gauss-Jordan elimination; zero when the matrix is singular.</summary>
		public Matrix4x4 inverse
		{
			get
			{
				Matrix4x4 a = this;
				Matrix4x4 inv = identity;
				for (int c = 0; c < 4; c++)
				{
					int pivot = c;
					for (int r = c + 1; r < 4; r++)
					{
						if (Math.Abs(a[r, c]) > Math.Abs(a[pivot, c]))
						{
							pivot = r;
						}
					}
					if (Math.Abs(a[pivot, c]) < 1E-12f)
					{
						return zero;
					}
					for (int k = 0; k < 4; k++)
					{
						float t = a[c, k]; a[c, k] = a[pivot, k]; a[pivot, k] = t;
						t = inv[c, k]; inv[c, k] = inv[pivot, k]; inv[pivot, k] = t;
					}
					float p = a[c, c];
					for (int k = 0; k < 4; k++)
					{
						a[c, k] /= p;
						inv[c, k] /= p;
					}
					for (int r = 0; r < 4; r++)
					{
						float f = a[r, c];
						if (r == c || f == 0f)
						{
							continue;
						}
						for (int k = 0; k < 4; k++)
						{
							a[r, k] -= f * a[c, k];
							inv[r, k] -= f * inv[c, k];
						}
					}
				}
				return inv;
			}
		}

		public Vector3 MultiplyPoint(Vector3 v)
		{
			Vector3 p = this.MultiplyPoint3x4(v);
			float w = this.m30 * v.x + this.m31 * v.y + this.m32 * v.z + this.m33;
			// When w is 0 this stub returns the point without dividing, whereas Unity always
			// divides by w, which gives infinite or NaN coordinates when w is 0.
			return w == 0f ? p : p / w;
		}

		public Vector3 MultiplyPoint3x4(Vector3 v)
		{
			return this.MultiplyVector(v) + new Vector3(this.m03, this.m13, this.m23);
		}

		public Vector3 MultiplyVector(Vector3 v)
		{
			return new Vector3(
				this.m00 * v.x + this.m01 * v.y + this.m02 * v.z,
				this.m10 * v.x + this.m11 * v.y + this.m12 * v.z,
				this.m20 * v.x + this.m21 * v.y + this.m22 * v.z);
		}

		public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b)
		{
			Matrix4x4 m = new Matrix4x4();
			for (int r = 0; r < 4; r++)
			{
				for (int c = 0; c < 4; c++)
				{
					m[r, c] = a[r, 0] * b[0, c] + a[r, 1] * b[1, c] + a[r, 2] * b[2, c] + a[r, 3] * b[3, c];
				}
			}
			return m;
		}

		public static Matrix4x4 Rotate(Quaternion q)
		{
			float xx = q.x * q.x, yy = q.y * q.y, zz = q.z * q.z;
			float xy = q.x * q.y, xz = q.x * q.z, yz = q.y * q.z;
			float wx = q.w * q.x, wy = q.w * q.y, wz = q.w * q.z;
			return new Matrix4x4
			{
				m00 = 1f - 2f * (yy + zz), m01 = 2f * (xy - wz), m02 = 2f * (xz + wy),
				m10 = 2f * (xy + wz), m11 = 1f - 2f * (xx + zz), m12 = 2f * (yz - wx),
				m20 = 2f * (xz - wy), m21 = 2f * (yz + wx), m22 = 1f - 2f * (xx + yy),
				m33 = 1f,
			};
		}

		public static Matrix4x4 Scale(Vector3 s)
		{
			return new Matrix4x4 { m00 = s.x, m11 = s.y, m22 = s.z, m33 = 1f };
		}

		public static Matrix4x4 Translate(Vector3 t)
		{
			Matrix4x4 m = identity;
			m.m03 = t.x;
			m.m13 = t.y;
			m.m23 = t.z;
			return m;
		}

		public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
		{
			return Translate(pos) * Rotate(q) * Scale(s);
		}

		/// <summary>An orthographic projection to clip space (x, y and z in -1..1), looking down -z as the engine's cameras do.</summary>
		public static Matrix4x4 Ortho(float left, float right, float bottom, float top, float zNear, float zFar)
		{
			Matrix4x4 m = identity;
			m.m00 = 2f / (right - left);
			m.m11 = 2f / (top - bottom);
			m.m22 = -2f / (zFar - zNear);
			m.m03 = -(right + left) / (right - left);
			m.m13 = -(top + bottom) / (top - bottom);
			m.m23 = -(zFar + zNear) / (zFar - zNear);
			return m;
		}

		/// <summary>A perspective projection with the vertical field of view in degrees.</summary>
		public static Matrix4x4 Perspective(float fov, float aspect, float zNear, float zFar)
		{
			float f = 1f / (float)Math.Tan(fov * Mathf.Deg2Rad * 0.5f);
			return new Matrix4x4
			{
				m00 = f / aspect,
				m11 = f,
				m22 = -(zFar + zNear) / (zFar - zNear),
				m23 = -2f * zFar * zNear / (zFar - zNear),
				m32 = -1f,
			};
		}
	}
}
