/*
 * Shows text that follows a given transform, optionally hiding after a delay.
 */
using Cyrotor;
using Cyrotor.Unity.Framework;
using Cyrotor.Unity.Gui;
using UnityEngine;

public class DialogPanel : SingletonGuiPanel
{
	[SerializeField]
	private AgePrimitiveLabel textLabel;

	public void Display(string text, Transform tfm, float duration = -1f)
	{
		this.textLabel.Text = text;
		base.GetComponent<GamePositionSync>().GameEntityTfm = tfm;
		this.Show(new object[0]);
		if (duration >= 0f)
		{
			// Invoke finds HideDialog by name; any negative duration, the default included, keeps
			// the text shown.
			base.Invoke("HideDialog", duration);
		}
	}

	private void HideDialog()
	{
		this.Hide(false);
	}
}
