using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs the GUI toolkit under its object: builds the atlas and lays the transforms out on Init,
/// then every frame finds the control under the mouse and sends the controls their input:
/// MouseEnter and MouseLeave as the hovered control changes, MouseDown, MouseDrag (the cursor's
/// move) and MouseUp to the control pressed, MouseWheel to the hovered one, and the keys to the
/// focused one. Cursor positions are in pixels from the top left of the screen.
/// </summary>
public class AgeManager : MonoBehaviour
{
	/// <summary>
	/// When false, Init is left to the owner (the GUI manager once the scene is bound).
	/// </summary>
	public static bool AutoInit = true;

	/// <summary>
	/// Real time at the end of the GUI's last frame, from which unscaled animations take their
	/// step.
	/// </summary>
	public static float LastRealtimeSinceStartup;

	public bool ShowGui = true;

	private readonly Dictionary<string, Texture2D> dynamicTextures = new Dictionary<string, Texture2D>();
	private AgeControl focusedControl;
	private AgeControl hoveredControl;
	private AgeControl pressedControl;
	private bool initialized;

	public static AgeManager Instance { get; private set; }

	public static bool IsMouseCovered
	{
		get { return AgeManager.Instance != null && AgeManager.Instance.MouseCovered; }
	}

	public Vector2 Cursor { get; private set; }

	public AgeRenderInfo RenderInfo { get; private set; }

	/// <summary>
	/// The topmost transform under the cursor that has a control or a tooltip.
	/// </summary>
	public AgeTransform OverrolledTransform { get; private set; }

	public bool MouseCovered { get; private set; }

	/// <summary>
	/// The control that gets the keys; a click focuses the control clicked. The control that
	/// loses the focus is told first (FocusLoss), then the one that gains it (FocusGain).
	/// </summary>
	public AgeControl FocusedControl
	{
		get
		{
			return this.focusedControl;
		}

		set
		{
			if (this.focusedControl != value)
			{
				AgeControl previous = this.focusedControl;
				this.focusedControl = value;
				if (previous != null)
				{
					previous.FocusLoss();
				}

				if (value != null)
				{
					value.FocusGain();
				}
			}
		}
	}

	public void Init()
	{
		this.initialized = true;
		this.RenderInfo.Atlas = this.GetComponent<AgeAtlas>();
		if (this.RenderInfo.Atlas != null)
		{
			this.RenderInfo.Atlas.Init();
			AgeRenderer[] renderers = this.GetComponentsInChildren<AgeRenderer>();
			for (int i = 0; i < renderers.Length; i++)
			{
				renderers[i].BuildAtlas(this.RenderInfo.Atlas);
			}

			this.RenderInfo.Atlas.Build();
		}

		List<AgeTransform> roots = this.FindRoots();
		for (int i = 0; i < roots.Count; i++)
		{
			roots[i].Init();
		}

		this.Cursor = AgeManager.ReadCursor();
		AgeManager.LastRealtimeSinceStartup = Time.realtimeSinceStartup;
	}

	/// <summary>
	/// A texture by resource path, from the atlas when it was packed there (by name), otherwise
	/// loaded once and kept. Unless silent, a texture that cannot be found is reported.
	/// </summary>
	public Texture2D FindDynamicTexture(string path, bool silent)
	{
		if (string.IsNullOrEmpty(path))
		{
			return null;
		}

		Texture2D texture;
		AgeAtlas atlas = this.RenderInfo.Atlas;
		if (atlas != null && atlas.TextureLookup.TryGetValue(System.IO.Path.GetFileName(path).ToUpper(), out texture))
		{
			return texture;
		}

		if (!this.dynamicTextures.TryGetValue(path, out texture))
		{
			texture = Resources.Load(path, typeof(Texture2D)) as Texture2D;
			if (texture != null)
			{
				this.dynamicTextures.Add(path, texture);
			}
			else if (!silent)
			{
				Cyrotor.Diagnostics.LogWarning("Cannot find the dynamic texture '{0}'.", path);
			}
		}

		return texture;
	}

	private static Vector2 ReadCursor()
	{
		Vector3 mouse = Input.mousePosition;
		return new Vector2(mouse.x, Screen.height - mouse.y);
	}

	private static void Send(AgeControl control, string message, object value)
	{
		control.gameObject.SendMessage(message, value, SendMessageOptions.DontRequireReceiver);
	}

	private List<AgeTransform> FindRoots()
	{
		List<AgeTransform> roots = new List<AgeTransform>();
		AgeTransform[] transforms = this.GetComponentsInChildren<AgeTransform>();
		for (int i = 0; i < transforms.Length; i++)
		{
			if (transforms[i].GetParent() == null)
			{
				roots.Add(transforms[i]);
			}
		}

		return roots;
	}

	/// <summary>
	/// Visits the visible subtree; a later or deeper element wins over an earlier one at the same
	/// depth (Z summed down the hierarchy), a higher depth wins over both. A disabled element, and
	/// all below it, takes no input, but shows its tooltip.
	/// </summary>
	private void HitTest(AgeTransform ageTransform, Vector2 origin, float depth, bool enabled, ref AgeControl control, ref float controlDepth, ref AgeTransform overrolled, ref float overrolledDepth)
	{
		if (!ageTransform.Visible)
		{
			return;
		}

		enabled = enabled && ageTransform.Enable;

		Vector2 local = this.Cursor - origin;
		Rect position = ageTransform.Position;
		float elementDepth = depth + ageTransform.Z;
		AgeControl candidate = ageTransform.AgeControl;
		bool controlHit = enabled && candidate != null && candidate.enabled && candidate.Contains(local);
		if (controlHit && elementDepth >= controlDepth)
		{
			control = candidate;
			controlDepth = elementDepth;
		}

		if ((controlHit || (ageTransform.AgeTooltip != null && position.Contains(local))) && elementDepth >= overrolledDepth)
		{
			overrolled = ageTransform;
			overrolledDepth = elementDepth;
		}

		List<AgeTransform> children = new List<AgeTransform>(ageTransform.GetChildren());
		for (int i = 0; i < children.Count; i++)
		{
			this.HitTest(children[i], origin + position.position, elementDepth, enabled, ref control, ref controlDepth, ref overrolled, ref overrolledDepth);
		}
	}

	private void Awake()
	{
		AgeManager.Instance = this;
		this.RenderInfo = new AgeRenderInfo();
	}

	private void Start()
	{
		if (AgeManager.AutoInit)
		{
			this.Init();
		}
	}

	private void Update()
	{
		if (!this.initialized)
		{
			return;
		}

		Vector2 previousCursor = this.Cursor;
		this.Cursor = AgeManager.ReadCursor();

		AgeControl control = null;
		AgeTransform overrolled = null;
		float controlDepth = float.NegativeInfinity;
		float overrolledDepth = float.NegativeInfinity;
		List<AgeTransform> roots = this.FindRoots();
		for (int i = 0; i < roots.Count; i++)
		{
			this.HitTest(roots[i], Vector2.zero, 0f, true, ref control, ref controlDepth, ref overrolled, ref overrolledDepth);
		}

		this.OverrolledTransform = overrolled;
		this.MouseCovered = overrolled != null;

		if (control != this.hoveredControl)
		{
			if (this.hoveredControl != null)
			{
				AgeManager.Send(this.hoveredControl, "MouseLeave", this.Cursor);
			}

			this.hoveredControl = control;
			if (control != null)
			{
				AgeManager.Send(control, "MouseEnter", this.Cursor);
			}
		}

		if (Input.GetMouseButtonDown(0))
		{
			this.pressedControl = this.hoveredControl;
			if (this.pressedControl != null)
			{
				AgeManager.Send(this.pressedControl, "MouseDown", this.Cursor);
			}

			this.FocusedControl = this.pressedControl;
		}
		else if (this.pressedControl != null && Input.GetMouseButton(0) && this.Cursor != previousCursor)
		{
			AgeManager.Send(this.pressedControl, "MouseDrag", this.Cursor - previousCursor);
		}

		if (this.pressedControl != null && Input.GetMouseButton(0) && this.pressedControl == this.focusedControl)
		{
			this.pressedControl.UpdateFocused();
		}

		if (Input.GetMouseButtonUp(0))
		{
			if (this.pressedControl != null)
			{
				AgeManager.Send(this.pressedControl, "MouseUp", this.Cursor);
			}

			this.pressedControl = null;
		}

		float wheel = Input.GetAxis("Mouse ScrollWheel");
		if (wheel != 0f && this.hoveredControl != null)
		{
			AgeManager.Send(this.hoveredControl, "MouseWheel", wheel);
		}

		if (this.focusedControl != null && Input.anyKeyDown)
		{
			this.focusedControl.KeyDown();
		}

		if (this.focusedControl != null && !string.IsNullOrEmpty(Input.inputString))
		{
			this.focusedControl.KeyInput();
		}
	}

	private void LateUpdate()
	{
		AgeManager.LastRealtimeSinceStartup = Time.realtimeSinceStartup;
	}

	private void OnDestroy()
	{
		if (AgeManager.Instance == this)
		{
			AgeManager.Instance = null;
		}
	}
}
