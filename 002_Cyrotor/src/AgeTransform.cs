using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The rectangle behind every GUI element: its place in its parent (X, Y, Width, Height, in pixels,
/// y downward), the anchors that tie its edges to the parent, visibility, alpha and input enabling,
/// its children, laid out as a table when asked, and the modifiers on its object, which it runs
/// every frame. A root (no parent transform) is laid out against the screen.
/// </summary>
[ExecuteInEditMode]
public class AgeTransform : MonoBehaviour
{
	#region Serialized
	[SerializeField]
	private float x;
	[SerializeField]
	private float y;
	[SerializeField]
	private float width = 100f;
	[SerializeField]
	private float height = 100f;
	[SerializeField]
	private float z;
	[SerializeField]
	private bool visible = true;
	[SerializeField]
	private bool enable = true;
	[SerializeField]
	private float alpha = 1f;
	[SerializeField]
	private bool fixedSize;

	[SerializeField]
	private bool attachLeft;
	[SerializeField]
	private bool attachRight;
	[SerializeField]
	private bool attachTop;
	[SerializeField]
	private bool attachBottom;
	[SerializeField]
	private float percentLeft = 0f;
	[SerializeField]
	private float percentRight = 100f;
	[SerializeField]
	private float percentTop = 0f;
	[SerializeField]
	private float percentBottom = 100f;
	[SerializeField]
	private float pixelMarginLeft;
	[SerializeField]
	private float pixelMarginRight;
	[SerializeField]
	private float pixelMarginTop;
	[SerializeField]
	private float pixelMarginBottom;
	[SerializeField]
	private float pixelOffsetLeft;
	[SerializeField]
	private float pixelOffsetRight;
	[SerializeField]
	private float pixelOffsetTop;
	[SerializeField]
	private float pixelOffsetBottom;

	[SerializeField]
	private bool tableArrangement;
	[SerializeField]
	private float childWidth;
	[SerializeField]
	private float childHeight;
	[SerializeField]
	private float horizontalSpacing;
	[SerializeField]
	private float verticalSpacing;
	[SerializeField]
	private float horizontalMargin;
	[SerializeField]
	private float verticalMargin;

	[SerializeField]
	private bool localMatrix;
	[SerializeField]
	private float tiltAngle;
	[SerializeField]
	private float uniformScale = 1f;
	#endregion

	private readonly List<AgeTransform> children = new List<AgeTransform>();
	private bool dirtyPosition = true;

	/// <summary>
	/// Fills the table item at index with the data of that index.
	/// </summary>
	public delegate void RefreshTableItem<T>(AgeTransform tableItem, T data, int index);

	#region Layout
	public float X
	{
		get { return this.x; }
		set { this.SetLayout(ref this.x, value); }
	}

	public float Y
	{
		get { return this.y; }
		set { this.SetLayout(ref this.y, value); }
	}

	public float Width
	{
		get { return this.width; }
		set { this.SetLayout(ref this.width, value); }
	}

	public float Height
	{
		get { return this.height; }
		set { this.SetLayout(ref this.height, value); }
	}

	/// <summary>
	/// Depth over the parent's: a child at a higher depth is drawn and hit over its siblings.
	/// </summary>
	public float Z
	{
		get { return this.z; }
		set { this.z = value; }
	}

	/// <summary>
	/// X, Y, Width and Height in the parent's space.
	/// </summary>
	public Rect Position
	{
		get
		{
			return new Rect(this.x, this.y, this.width, this.height);
		}

		set
		{
			this.X = value.x;
			this.Y = value.y;
			this.Width = value.width;
			this.Height = value.height;
		}
	}

	/// <summary>
	/// A fixed-size transform keeps its pixel values on high-definition screens.
	/// </summary>
	public bool FixedSize
	{
		get { return this.fixedSize; }
		set { this.fixedSize = value; }
	}

	public bool AttachLeft
	{
		get { return this.attachLeft; }
		set { this.SetLayout(ref this.attachLeft, value); }
	}

	public bool AttachRight
	{
		get { return this.attachRight; }
		set { this.SetLayout(ref this.attachRight, value); }
	}

	public bool AttachTop
	{
		get { return this.attachTop; }
		set { this.SetLayout(ref this.attachTop, value); }
	}

	public bool AttachBottom
	{
		get { return this.attachBottom; }
		set { this.SetLayout(ref this.attachBottom, value); }
	}

	public bool Anchored
	{
		get { return this.attachLeft || this.attachRight || this.attachTop || this.attachBottom; }
	}

	/// <summary>
	/// Anchor lines in percent of the parent's width or height, from its left or top edge; an
	/// attached edge lies on its line, moved inward by its margin and along by its offset.
	/// </summary>
	public float PercentLeft
	{
		get { return this.percentLeft; }
		set { this.SetLayout(ref this.percentLeft, value); }
	}

	public float PercentRight
	{
		get { return this.percentRight; }
		set { this.SetLayout(ref this.percentRight, value); }
	}

	public float PercentTop
	{
		get { return this.percentTop; }
		set { this.SetLayout(ref this.percentTop, value); }
	}

	public float PercentBottom
	{
		get { return this.percentBottom; }
		set { this.SetLayout(ref this.percentBottom, value); }
	}

	public float PixelMarginLeft
	{
		get { return this.pixelMarginLeft; }
		set { this.SetLayout(ref this.pixelMarginLeft, value); }
	}

	public float PixelMarginRight
	{
		get { return this.pixelMarginRight; }
		set { this.SetLayout(ref this.pixelMarginRight, value); }
	}

	public float PixelMarginTop
	{
		get { return this.pixelMarginTop; }
		set { this.SetLayout(ref this.pixelMarginTop, value); }
	}

	public float PixelMarginBottom
	{
		get { return this.pixelMarginBottom; }
		set { this.SetLayout(ref this.pixelMarginBottom, value); }
	}

	public float PixelOffsetLeft
	{
		get { return this.pixelOffsetLeft; }
		set { this.SetLayout(ref this.pixelOffsetLeft, value); }
	}

	public float PixelOffsetRight
	{
		get { return this.pixelOffsetRight; }
		set { this.SetLayout(ref this.pixelOffsetRight, value); }
	}

	public float PixelOffsetTop
	{
		get { return this.pixelOffsetTop; }
		set { this.SetLayout(ref this.pixelOffsetTop, value); }
	}

	public float PixelOffsetBottom
	{
		get { return this.pixelOffsetBottom; }
		set { this.SetLayout(ref this.pixelOffsetBottom, value); }
	}

	/// <summary>
	/// Set by any layout change, cleared when the position is recomputed in the next layout pass.
	/// </summary>
	public bool DirtyPosition
	{
		get { return this.dirtyPosition; }
		set { this.dirtyPosition = value; }
	}

	/// <summary>
	/// When false, recomputing this transform leaves its children's positions alone.
	/// </summary>
	public bool PropagateDirty { get; set; } = true;

	public bool LocalMatrix
	{
		get { return this.localMatrix; }
		set { this.localMatrix = value; }
	}

	/// <summary>
	/// Rotation in degrees about the rectangle's centre, drawn when LocalMatrix is set.
	/// </summary>
	public float TiltAngle
	{
		get { return this.tiltAngle; }
		set { this.tiltAngle = value; }
	}

	/// <summary>
	/// Scale about the rectangle's centre at which it and its children are drawn.
	/// </summary>
	public float UniformScale
	{
		get { return this.uniformScale; }
		set { this.uniformScale = value; }
	}
	#endregion

	#region Visibility
	/// <summary>
	/// An invisible transform is neither drawn nor hit, nor are its children. A change is sent as
	/// OnVisible to the object's components.
	/// </summary>
	public bool Visible
	{
		get
		{
			return this.visible;
		}

		set
		{
			if (this.visible != value)
			{
				this.visible = value;
				this.dirtyPosition = true;
				AgeTransform parent = this.GetParent();
				if (parent != null && parent.tableArrangement)
				{
					// A table places its visible children only: it places them anew.
					parent.dirtyPosition = true;
				}

				if (Application.isPlaying)
				{
					this.SendMessage("OnVisible", value, SendMessageOptions.DontRequireReceiver);
				}
			}
		}
	}

	/// <summary>
	/// A disabled transform is drawn but gets no input, nor do its children.
	/// </summary>
	public bool Enable
	{
		get { return this.enable; }
		set { this.enable = value; }
	}

	/// <summary>
	/// Opacity, multiplied down the hierarchy when drawing.
	/// </summary>
	public float Alpha
	{
		get
		{
			return this.alpha;
		}

		set
		{
			if (this.alpha != value)
			{
				this.alpha = value;
				this.MarkSubtreeMeshes(AgeMesh.DirtyColor);
			}
		}
	}

	/// <summary>
	/// Asks the mesh builder to start a new mesh at this transform, so that a panel's geometry is
	/// not batched with its neighbours'.
	/// </summary>
	public bool StartNewMesh { get; set; }
	#endregion

	#region Components
	public AgeControl AgeControl
	{
		get { return this.GetComponent<AgeControl>(); }
	}

	public AgeTooltip AgeTooltip
	{
		get { return this.GetComponent<AgeTooltip>(); }
	}

	public AgeAtlas AgeAtlas
	{
		get { return AgeManager.Instance != null && AgeManager.Instance.RenderInfo != null ? AgeManager.Instance.RenderInfo.Atlas : null; }
	}
	#endregion

	#region Table
	/// <summary>
	/// When set, the visible children are placed in rows from the top left, spaced and inside the
	/// margins, a new row starting when the next child would pass the right margin.
	/// </summary>
	public bool TableArrangement
	{
		get { return this.tableArrangement; }
		set { this.SetLayout(ref this.tableArrangement, value); }
	}

	/// <summary>
	/// Cell size of the table; 0 uses each child's own size.
	/// </summary>
	public float ChildWidth
	{
		get { return this.childWidth; }
		set { this.SetLayout(ref this.childWidth, value); }
	}

	public float ChildHeight
	{
		get { return this.childHeight; }
		set { this.SetLayout(ref this.childHeight, value); }
	}

	public float HorizontalSpacing
	{
		get { return this.horizontalSpacing; }
		set { this.SetLayout(ref this.horizontalSpacing, value); }
	}

	public float VerticalSpacing
	{
		get { return this.verticalSpacing; }
		set { this.SetLayout(ref this.verticalSpacing, value); }
	}

	public float VerticalMargin
	{
		get { return this.verticalMargin; }
		set { this.SetLayout(ref this.verticalMargin, value); }
	}
	#endregion

	#region Modifiers
	public bool HasModifiers
	{
		get { return this.GetComponents<AgeModifier>().Length > 0; }
	}

	/// <summary>
	/// True while a modifier of this object that does not repeat is started and not complete.
	/// </summary>
	public bool ModifiersRunning
	{
		get
		{
			AgeModifier[] modifiers = this.GetComponents<AgeModifier>();
			for (int i = 0; i < modifiers.Length; i++)
			{
				if (modifiers[i].IsStarted() && !modifiers[i].IsComplete() && !modifiers[i].Repeating)
				{
					return true;
				}
			}

			return false;
		}
	}

	/// <summary>
	/// Starts the modifiers forward (towards their end values) or in reverse; recursive does the
	/// same to the whole subtree.
	/// </summary>
	public void StartAllModifiers(bool forward = true, bool recursive = false)
	{
		AgeModifier[] modifiers = this.GetComponents<AgeModifier>();
		for (int i = 0; i < modifiers.Length; i++)
		{
			if (forward)
			{
				modifiers[i].StartAnimation();
			}
			else
			{
				modifiers[i].StartAnimationReverse();
			}
		}

		if (recursive)
		{
			List<AgeTransform> list = this.GetChildren();
			for (int i = 0; i < list.Count; i++)
			{
				list[i].StartAllModifiers(forward, true);
			}
		}
	}

	/// <summary>
	/// Rewinds the modifiers to their start (or to their end), stopped; the values they drive are
	/// left as they are.
	/// </summary>
	public void ResetAllModifiers(bool toStart = true, bool recursive = false)
	{
		AgeModifier[] modifiers = this.GetComponents<AgeModifier>();
		for (int i = 0; i < modifiers.Length; i++)
		{
			if (toStart)
			{
				modifiers[i].Reset();
			}
			else
			{
				modifiers[i].ResetToEnd();
			}
		}

		if (recursive)
		{
			List<AgeTransform> list = this.GetChildren();
			for (int i = 0; i < list.Count; i++)
			{
				list[i].ResetAllModifiers(toStart, true);
			}
		}
	}
	#endregion

	#region Hierarchy
	/// <summary>
	/// The transforms of the child objects, in order. The list is refilled on each call.
	/// </summary>
	public List<AgeTransform> GetChildren()
	{
		this.children.Clear();
		foreach (Transform child in this.transform)
		{
			AgeTransform ageTransform = child.GetComponent<AgeTransform>();
			if (ageTransform != null)
			{
				this.children.Add(ageTransform);
			}
		}

		return this.children;
	}

	public AgeTransform GetParent()
	{
		Transform parent = this.transform.parent;
		return parent != null ? parent.GetComponent<AgeTransform>() : null;
	}

	/// <summary>
	/// The rectangle in screen space (pixels from the top left of the screen).
	/// </summary>
	public void ComputeGlobalPosition(out Rect globalPosition)
	{
		globalPosition = this.Position;
		for (AgeTransform parent = this.GetParent(); parent != null; parent = parent.GetParent())
		{
			globalPosition.x += parent.x;
			globalPosition.y += parent.y;
		}
	}

	public int ComputeVisibleChildren()
	{
		List<AgeTransform> list = this.GetChildren();
		int count = 0;
		for (int i = 0; i < list.Count; i++)
		{
			if (list[i].Visible)
			{
				count++;
			}
		}

		return count;
	}

	/// <summary>
	/// Makes sure there are at least count children, adding copies of the prefab named name and
	/// their index.
	/// </summary>
	public void ReserveChildren(int count, Transform prefab, string name)
	{
		for (int index = this.GetChildren().Count; index < count; index++)
		{
			Transform item = (Transform)Object.Instantiate(prefab);
			item.parent = this.transform;
			item.name = name + index;
			this.dirtyPosition = true;
			AgeTransform itemTransform = item.GetComponent<AgeTransform>();
			if (itemTransform != null)
			{
				itemTransform.Init();
			}
		}
	}

	/// <summary>
	/// Calls refresh on the first children, one per element; with setVisibility they are shown
	/// and the others hidden; with arrange the table is arranged after.
	/// </summary>
	public void RefreshChildrenIList<T>(IList<T> data, RefreshTableItem<T> refresh, bool setVisibility = true, bool arrange = false)
	{
		List<AgeTransform> list = new List<AgeTransform>(this.GetChildren());
		for (int index = 0; index < list.Count; index++)
		{
			if (index < data.Count)
			{
				if (setVisibility)
				{
					list[index].Visible = true;
				}

				refresh(list[index], data[index], index);
			}
			else if (setVisibility)
			{
				list[index].Visible = false;
			}
		}

		if (arrange)
		{
			this.ArrangeChildren();
		}
	}

	public void RefreshChildrenArray<T>(T[] data, RefreshTableItem<T> refresh, bool setVisibility = true, bool arrange = false)
	{
		this.RefreshChildrenIList<T>(data, refresh, setVisibility, arrange);
	}

	/// <summary>
	/// Places the visible children as a table now and grows the height to hold them, with one
	/// spacing after the last row.
	/// </summary>
	public void ArrangeChildren()
	{
		float contentHeight = this.PlaceChildren();
		if (contentHeight > this.height)
		{
			this.Height = contentHeight;
		}
	}

	/// <summary>
	/// Lays the subtree out now and makes the meshes under it rebuild their structure.
	/// </summary>
	public void ApplyDirtyStructure()
	{
		this.MarkSubtreeMeshes(AgeMesh.DirtyStructure);
		this.MarkSubtreeDirty();
		this.ApplyLayoutFromParent();
	}

	/// <summary>
	/// Lays the transform and its subtree out now, for one created or moved under a new parent.
	/// </summary>
	public void Init()
	{
		this.MarkSubtreeDirty();
		this.ApplyLayoutFromParent();
	}

	/// <summary>
	/// Lets the subtree's primitives and modifiers add their textures to the atlas (OnBuildAtlas).
	/// </summary>
	public void BuildAtlas(AgeAtlas atlas)
	{
		AgeTransform.SendToSubtree(this.transform, "OnBuildAtlas", atlas);
	}
	#endregion

	#region Render
	/// <summary>
	/// Draws the primitives of the subtree, parents first; offset is the parent's top left on
	/// screen and alpha already includes this transform's.
	/// </summary>
	public void Render(AgeRenderInfo renderInfo, Vector2 offset, float alpha, float z, float zBias)
	{
		if (!this.visible)
		{
			return;
		}

		Rect position = new Rect(offset.x + this.x, offset.y + this.y, this.width, this.height);
		bool transformed = this.uniformScale != 1f || (this.localMatrix && this.tiltAngle != 0f);
		if (transformed)
		{
			renderInfo.MatrixList.Add(this.ComputeLocalMatrix(position, renderInfo.RenderArea.height));
			renderInfo.LocalMatrix = true;
		}

		float depth = z + this.z;
		renderInfo.RenderPosition = position;
		AgePrimitive[] primitives = this.GetComponents<AgePrimitive>();
		for (int i = 0; i < primitives.Length; i++)
		{
			primitives[i].Render(renderInfo, alpha, depth, zBias);
		}

		AgeControl control = this.AgeControl;
		if (control != null)
		{
			control.EditorRender(renderInfo, alpha, depth, zBias);
		}

		List<AgeTransform> list = new List<AgeTransform>(this.GetChildren());
		for (int i = 0; i < list.Count; i++)
		{
			list[i].Render(renderInfo, position.position, alpha * list[i].Alpha, depth + zBias, zBias);
		}

		if (transformed)
		{
			renderInfo.MatrixList.RemoveAt(renderInfo.MatrixList.Count - 1);
			renderInfo.LocalMatrix = renderInfo.MatrixList.Count > 0;
		}
	}

	/// <summary>
	/// Scale and tilt about the rectangle's centre, in the render space where y goes up.
	/// </summary>
	private Matrix4x4 ComputeLocalMatrix(Rect position, float renderHeight)
	{
		float angle = this.localMatrix ? this.tiltAngle * Mathf.Deg2Rad : 0f;
		float cos = this.uniformScale * Mathf.Cos(angle);
		float sin = this.uniformScale * Mathf.Sin(angle);
		float centerX = position.x + 0.5f * position.width;
		float centerY = renderHeight - (position.y + 0.5f * position.height);
		Matrix4x4 matrix = Matrix4x4.identity;
		matrix.m00 = cos;
		matrix.m01 = -sin;
		matrix.m10 = sin;
		matrix.m11 = cos;
		matrix.m02 = centerX - (cos * centerX - sin * centerY);
		matrix.m12 = centerY - (sin * centerX + cos * centerY);
		return matrix;
	}
	#endregion

	#region Layout pass
	/// <summary>
	/// Recomputes this transform if it is dirty, then its children: attached edges are placed on
	/// their anchors, a table places its children, and the control and primitives are told
	/// (OnPositionRecomputed).
	/// </summary>
	private void ApplyLayout(float parentWidth, float parentHeight)
	{
		if (this.dirtyPosition)
		{
			this.dirtyPosition = false;
			this.ApplyAnchors(parentWidth, parentHeight);
			if (this.tableArrangement)
			{
				this.PlaceChildren();
			}

			List<AgeTransform> dirtied = this.GetChildren();
			for (int i = 0; i < dirtied.Count && this.PropagateDirty; i++)
			{
				dirtied[i].dirtyPosition = true;
			}

			AgeControl control = this.AgeControl;
			if (control != null)
			{
				control.OnPositionRecomputed();
			}

			AgePrimitive[] primitives = this.GetComponents<AgePrimitive>();
			for (int i = 0; i < primitives.Length; i++)
			{
				primitives[i].OnPositionRecomputed();
			}
		}

		List<AgeTransform> list = new List<AgeTransform>(this.GetChildren());
		for (int i = 0; i < list.Count; i++)
		{
			list[i].ApplyLayout(this.width, this.height);
		}
	}

	private void ApplyLayoutFromParent()
	{
		AgeTransform parent = this.GetParent();
		if (parent != null)
		{
			this.ApplyLayout(parent.width, parent.height);
		}
		else
		{
			this.ApplyLayout(Screen.width, Screen.height);
		}
	}

	private void ApplyAnchors(float parentWidth, float parentHeight)
	{
		if (this.attachLeft || this.attachRight)
		{
			float left = parentWidth * this.percentLeft * 0.01f + this.pixelMarginLeft + this.pixelOffsetLeft;
			float right = parentWidth * this.percentRight * 0.01f - this.pixelMarginRight + this.pixelOffsetRight;
			if (this.attachLeft && this.attachRight)
			{
				this.width = right - left;
			}

			this.x = this.attachLeft ? left : right - this.width;
		}

		if (this.attachTop || this.attachBottom)
		{
			float top = parentHeight * this.percentTop * 0.01f + this.pixelMarginTop + this.pixelOffsetTop;
			float bottom = parentHeight * this.percentBottom * 0.01f - this.pixelMarginBottom + this.pixelOffsetBottom;
			if (this.attachTop && this.attachBottom)
			{
				this.height = bottom - top;
			}

			this.y = this.attachTop ? top : bottom - this.height;
		}
	}

	/// <summary>
	/// Places the visible children in rows and answers the height they take.
	/// </summary>
	private float PlaceChildren()
	{
		List<AgeTransform> list = new List<AgeTransform>(this.GetChildren());
		float cellX = this.horizontalMargin;
		float cellY = this.verticalMargin;
		float rowHeight = 0f;
		for (int i = 0; i < list.Count; i++)
		{
			AgeTransform child = list[i];
			if (!child.Visible)
			{
				continue;
			}

			float cellWidth = this.childWidth > 0f ? this.childWidth : child.Width;
			float cellHeight = this.childHeight > 0f ? this.childHeight : child.Height;
			if (cellX > this.horizontalMargin && cellX + cellWidth > this.width - this.horizontalMargin)
			{
				cellX = this.horizontalMargin;
				cellY += rowHeight + this.verticalSpacing;
				rowHeight = 0f;
			}

			child.X = cellX;
			child.Y = cellY;
			cellX += cellWidth + this.horizontalSpacing;
			rowHeight = Mathf.Max(rowHeight, cellHeight);
		}

		return cellY + rowHeight + this.verticalSpacing + this.verticalMargin;
	}

	private void MarkSubtreeDirty()
	{
		this.dirtyPosition = true;
		List<AgeTransform> list = new List<AgeTransform>(this.GetChildren());
		for (int i = 0; i < list.Count; i++)
		{
			list[i].MarkSubtreeDirty();
		}
	}

	private void MarkSubtreeMeshes(int dirtyFlag)
	{
		AgePrimitive[] primitives = this.GetComponentsInChildren<AgePrimitive>();
		for (int i = 0; i < primitives.Length; i++)
		{
			if (primitives[i].AgeMesh != null)
			{
				if (dirtyFlag == AgeMesh.DirtyStructure)
				{
					primitives[i].AgeMesh.MarkDirtyStructure();
				}
				else
				{
					primitives[i].AgeMesh.MarkDirtyColor();
				}
			}
		}
	}

	private void SetLayout<T>(ref T field, T value)
	{
		if (!EqualityComparer<T>.Default.Equals(field, value))
		{
			field = value;
			this.dirtyPosition = true;
		}
	}
	#endregion

	#region Unity
	/// <summary>
	/// Pixel values are authored for standard definition: on a high-definition screen they are
	/// scaled once, unless the size is fixed.
	/// </summary>
	private void Awake()
	{
		if (AgeUtils.HighDefinition && !this.fixedSize)
		{
			float factor = AgeUtils.HighDefinitionFactor;
			this.x = Mathf.Round(this.x * factor);
			this.y = Mathf.Round(this.y * factor);
			this.width = Mathf.Round(this.width * factor);
			this.height = Mathf.Round(this.height * factor);
			this.pixelMarginLeft = Mathf.Round(this.pixelMarginLeft * factor);
			this.pixelMarginRight = Mathf.Round(this.pixelMarginRight * factor);
			this.pixelMarginTop = Mathf.Round(this.pixelMarginTop * factor);
			this.pixelMarginBottom = Mathf.Round(this.pixelMarginBottom * factor);
			this.pixelOffsetLeft = Mathf.Round(this.pixelOffsetLeft * factor);
			this.pixelOffsetRight = Mathf.Round(this.pixelOffsetRight * factor);
			this.pixelOffsetTop = Mathf.Round(this.pixelOffsetTop * factor);
			this.pixelOffsetBottom = Mathf.Round(this.pixelOffsetBottom * factor);
			this.childWidth = Mathf.Round(this.childWidth * factor);
			this.childHeight = Mathf.Round(this.childHeight * factor);
			this.horizontalSpacing = Mathf.Round(this.horizontalSpacing * factor);
			this.verticalSpacing = Mathf.Round(this.verticalSpacing * factor);
			this.horizontalMargin = Mathf.Round(this.horizontalMargin * factor);
			this.verticalMargin = Mathf.Round(this.verticalMargin * factor);
		}

		this.dirtyPosition = true;
	}

	private void Update()
	{
		AgeModifier[] modifiers = this.GetComponents<AgeModifier>();
		for (int i = 0; i < modifiers.Length; i++)
		{
			modifiers[i].UpdateModifier();
		}
	}

	/// <summary>
	/// A root lays its subtree out once a frame, after the frame's updates.
	/// </summary>
	private void LateUpdate()
	{
		if (this.GetParent() == null)
		{
			this.ApplyLayout(Screen.width, Screen.height);
		}
	}
	#endregion

	#region Messages
	/// <summary>
	/// Sends the message to the object and every object below it, whether it has a transform of
	/// the toolkit or not.
	/// </summary>
	private static void SendToSubtree(Transform root, string message, object value)
	{
		root.SendMessage(message, value, SendMessageOptions.DontRequireReceiver);
		foreach (Transform child in root)
		{
			AgeTransform.SendToSubtree(child, message, value);
		}
	}

	private void OnApplyTextHierarchical(string text)
	{
		AgeTransform.SendToSubtree(this.transform, "OnApplyText", text);
	}

	private void OnApplyImageSpecialHierarchical(Texture2D image)
	{
		AgeTransform.SendToSubtree(this.transform, "OnApplyImageSpecial", image);
	}

	private void OnApplyColorSpecialHierarchical(Color color)
	{
		AgeTransform.SendToSubtree(this.transform, "OnApplyColorSpecial", color);
	}
	#endregion
}
