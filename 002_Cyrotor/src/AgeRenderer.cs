/*
 * Draws a tree of AgeTransform elements after the attached camera has rendered. Awake caches the
 * sibling components and the camera. OnPostRender sizes the shared AgeManager render info to the
 * target texture or the screen. DoRender then sets a pixel-space GL matrix and viewport, renders
 * the tree and finishes the geometry. In play mode it uses the cached references and ends a mesh;
 * in the editor it looks components up on each access and draws through immediate GL.
 */
using UnityEngine;

public class AgeRenderer : MonoBehaviour
{
	private AgeMeshBuilder meshBuilder;
	private AgeRenderInfo renderInfo;
	private AgeTransform privateTransform;

	private Camera unityCamera;
	public AgeTransform AgeTransform
	{
		get
		{
			// The cached field is filled only in Awake, which runs in play mode, so the editor
			// falls back to GetComponent on each call.
			if(Application.isPlaying)
			{
				return this.privateTransform;
			}
			else
			{
				return this.GetComponent<AgeTransform>();
			}
		}

		private set { }
	}

	public Camera UnityCamera
	{
		get
		{
			if(Application.isPlaying)
			{
				return this.unityCamera;
			}
			else
			{
				return this.camera;
			}
		}

		private set { }
	}

	public AgeMeshBuilder MeshBuilder
	{
		get { return Application.isPlaying ? this.meshBuilder : this.GetComponent<AgeMeshBuilder>(); }
		private set { }
	}

	private RenderTexture renderTexture;

	public void BuildAtlas(AgeAtlas atlas)
	{
		this.AgeTransform.BuildAtlas(atlas);
	}

	Vector2 startOffset;
	public void OnPostRender()
	{
		this.renderInfo = AgeManager.Instance.RenderInfo;
		this.renderInfo.RenderArea.x = 0.0f;
		this.renderInfo.RenderArea.y = 0.0f;

		if(this.renderTexture != null)
		{
			this.renderInfo.RenderArea.width = this.renderTexture.width;
			this.renderInfo.RenderArea.height = this.renderTexture.height;
		}
		else
		{
			this.renderInfo.RenderArea.width = Screen.width;
			this.renderInfo.RenderArea.height = Screen.height;
		}

		this.DoRender(this.renderInfo, 0.0f);
	}

	public void DoRender(AgeRenderInfo renderInfo, float yOffset)
	{
		if(this.AgeTransform.Visible == true)
		{
			renderInfo.MeshBuilder = MeshBuilder;
			renderInfo.MeshBuilder.Init();

			GL.PushMatrix();

			// The clip starts as the whole render area, and this also resets the inverse clip
			// sizes.
			renderInfo.Clip = renderInfo.RenderArea;

			renderInfo.FieldOfView = this.UnityCamera.fieldOfView;

			// Maps pixel coordinates onto the area. For example, a 1920x1080 screen spans 0..1920
			// by 0..1080.
			GL.LoadPixelMatrix(renderInfo.RenderArea.x, renderInfo.RenderArea.x + renderInfo.RenderArea.width, renderInfo.RenderArea.y, renderInfo.RenderArea.y + renderInfo.RenderArea.height);
			GL.Viewport(renderInfo.RenderArea);

			if(Application.isPlaying == false)
			{
				renderInfo.MeshBuilder.BeginGL(renderInfo.Atlas.AtlasMaterial);
			}

			this.startOffset.x = renderInfo.RenderArea.x;
			this.startOffset.y = renderInfo.RenderArea.y + yOffset;

			// When the manager hides the GUI, play mode skips the elements but still ends the mesh
			// below.
			if(Application.isPlaying == false || (AgeManager.Instance != null && AgeManager.Instance.ShowGui == true))
			{
				this.AgeTransform.Render(renderInfo, this.startOffset, this.AgeTransform.Alpha, 0.0f, 0.0f);
			}

			if(Application.isPlaying == true)
			{
				renderInfo.MeshBuilder.EndMesh();
			}
			else
			{
				renderInfo.MeshBuilder.EndGL();
			}

			GL.PopMatrix();
		}
	}

	private void Awake()
	{
		this.privateTransform = this.GetComponent<AgeTransform>();
		this.meshBuilder = this.GetComponent<AgeMeshBuilder>();
		this.unityCamera = this.camera;

		if(this.unityCamera != null)
		{
			this.renderTexture = this.camera.targetTexture;

			if(AgeManager.AutoInit == false)
			{
				// A camera drawing to the screen clears only depth, so output from earlier cameras
				// stays visible. A render texture gets a solid-colour clear.
				this.unityCamera.clearFlags = this.renderTexture == null ? CameraClearFlags.Depth : CameraClearFlags.SolidColor;
			}

			this.AgeTransform.FixedSize = this.renderTexture != null;
		}
	}
}
