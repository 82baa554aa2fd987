// Stand-in for the Unity engine's Camera: projection maths from its transform and settings; nothing is drawn.
namespace UnityEngine
{
	/// <summary>
	/// A camera looking down its transform's forward axis. Projection and screen conversions are
	/// computed from the transform, the projection settings (or a custom projection matrix) and
	/// the pixel rectangle of the screen or target texture.
	/// </summary>
	public class Camera : Behaviour
	{
		private Matrix4x4? customProjection;

		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		public RenderTexture targetTexture { get; set; }

		/// <summary>The viewport in 0..1 of the screen or target texture.</summary>
		public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

		public Rect pixelRect
		{
			get
			{
				float w = this.targetTexture != null ? this.targetTexture.width : Screen.width;
				float h = this.targetTexture != null ? this.targetTexture.height : Screen.height;
				Rect r = this.rect;
				float xMin = Mathf.Clamp01(r.xMin) * w, xMax = Mathf.Clamp01(r.xMax) * w;
				float yMin = Mathf.Clamp01(r.yMin) * h, yMax = Mathf.Clamp01(r.yMax) * h;
				return Rect.MinMaxRect(xMin, yMin, xMax, yMax);
			}
		}

		public float aspect
		{
			get
			{
				Rect r = this.pixelRect;
				return r.height > 0f ? r.width / r.height : 1f;
			}
		}

		/// <summary>A custom matrix once set, until ResetProjectionMatrix; else built from the settings.</summary>
		public Matrix4x4 projectionMatrix
		{
			get
			{
				if (this.customProjection.HasValue)
				{
					return this.customProjection.Value;
				}
				if (this.orthographic)
				{
					float halfWidth = this.orthographicSize * this.aspect;
					return Matrix4x4.Ortho(-halfWidth, halfWidth, -this.orthographicSize, this.orthographicSize, this.nearClipPlane, this.farClipPlane);
				}
				return Matrix4x4.Perspective(this.fieldOfView, this.aspect, this.nearClipPlane, this.farClipPlane);
			}
			set
			{
				this.customProjection = value;
			}
		}

		/// <summary>World to camera space, where the camera looks down -z.</summary>
		public Matrix4x4 worldToCameraMatrix
		{
			get { return this.cameraToWorldMatrix.inverse; }
		}

		public Matrix4x4 cameraToWorldMatrix
		{
			get { return Matrix4x4.TRS(this.transform.position, this.transform.rotation, Vector3.one) * Matrix4x4.Scale(new Vector3(1f, 1f, -1f)); }
		}

		public void ResetProjectionMatrix()
		{
			this.customProjection = null;
		}

		/// <summary>Screen pixels in x and y; z is the distance in front of the camera.</summary>
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 view = this.worldToCameraMatrix.MultiplyPoint3x4(position);
			Vector3 ndc = this.projectionMatrix.MultiplyPoint(view);
			Rect r = this.pixelRect;
			return new Vector3(r.x + (ndc.x + 1f) * 0.5f * r.width, r.y + (ndc.y + 1f) * 0.5f * r.height, -view.z);
		}

		/// <summary>The world point under the screen pixel (x, y) at distance z in front of the camera.</summary>
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Vector3 near, far;
			this.ScreenToCameraLine(position, out near, out far);
			float t = (-position.z - near.z) / (far.z - near.z);
			return this.cameraToWorldMatrix.MultiplyPoint3x4(near + (far - near) * t);
		}

		/// <summary>The ray from the near plane through the screen pixel.</summary>
		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 near, far;
			this.ScreenToCameraLine(position, out near, out far);
			Matrix4x4 toWorld = this.cameraToWorldMatrix;
			Vector3 origin = toWorld.MultiplyPoint3x4(near);
			return new Ray(origin, toWorld.MultiplyPoint3x4(far) - origin);
		}

		/// <summary>The points of the near and far planes under a screen pixel, in camera space.</summary>
		private void ScreenToCameraLine(Vector3 position, out Vector3 near, out Vector3 far)
		{
			Rect r = this.pixelRect;
			float x = (position.x - r.x) / r.width * 2f - 1f;
			float y = (position.y - r.y) / r.height * 2f - 1f;
			Matrix4x4 unproject = this.projectionMatrix.inverse;
			near = unproject.MultiplyPoint(new Vector3(x, y, -1f));
			far = unproject.MultiplyPoint(new Vector3(x, y, 1f));
		}
	}
}
