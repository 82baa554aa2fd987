/*
 * Holds an element's tooltip text, style class, anchor and anchor mode. Awake caches the
 * AgeTransform for play mode, and the editor looks it up on each access. OnSetTooltip replaces the
 * content string.
 */
using UnityEngine;

public class AgeTooltip : MonoBehaviour
{
	public object ClientData;
	public string Content = string.Empty;
	public string Class = string.Empty;
	public AgeTransform Anchor;
	public AgeTooltipAnchorMode AnchorMode;

	private AgeTransform privateTransform;
	public AgeTransform AgeTransform
	{
		get
		{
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

	private void Awake()
	{
		this.privateTransform = this.GetComponent<AgeTransform>();
	}

	private void OnSetTooltip(string content)
	{
		this.Content = content;
	}
}
