/*
 * Holds the state shared while drawing the GUI: the mesh builder, atlas, target area, clip
 * rectangle and camera settings. Setting Clip also caches the reciprocal clip width and height.
 */
using UnityEngine;
using System.Collections.Generic;

public class AgeRenderInfo
{
	public AgeMeshBuilder MeshBuilder;
	public AgeAtlas Atlas;

	public Rect RenderArea = new Rect(0.0f, 0.0f, 0.0f, 0.0f);
	public float InvClipWidth = 1.0f;
	public float InvClipHeight = 1.0f;
	public Rect RenderPosition = new Rect(0.0f, 0.0f, 0.0f, 0.0f);

	public float NearClipPlane = 0.1f;
	public float FarClipPlane = 1000.0f;
	public float FieldOfView = 90.0f;

	public List<Matrix4x4> MatrixList = new List<Matrix4x4>();

	private Rect clip = new Rect(0.0f, 0.0f, 0.0f, 0.0f);
	public Rect Clip
	{
		get
		{
			return this.clip;
		}

		set
		{
			this.clip = value;
			// A zero width or height keeps the previous inverse value, which avoids dividing by
			// zero. For example, a width of 800 gives 0.00125.
			if(this.clip.width != 0.0f)
			{
				this.InvClipWidth = 1.0f / this.clip.width;
			}
			if(this.clip.height != 0.0f)
			{
				this.InvClipHeight = 1.0f / this.clip.height;
			}
		}
	}

	public bool LocalMatrix = false;
}
