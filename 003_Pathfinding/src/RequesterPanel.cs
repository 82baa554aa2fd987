/*
 * A shared modal dialog with either an OK button or Yes and No buttons. SetContentAndShow stores
 * the callback, sets the title and message, shows the buttons for the mode and displays the panel.
 * Each button hides the panel and then passes its Result to the stored callback. Only one callback
 * is kept, so a second call before an answer replaces the first.
 */
using Cyrotor;
using Cyrotor.Unity.Gui;
using Cyrotor.Unity.Localization;
using Cyrotor.Unity.View;
using UnityEngine;

public class RequesterPanel : SingletonGuiModalPanel
{
	public enum ButtonsMode
	{
		OK,
		YesNo
	}

	public enum Result
	{
		OK,
		Yes,
		No
	}

	public delegate void ResultEventHandler(Result result);

	[SerializeField]
	private AgePrimitiveLabel titleLabel;

	[SerializeField]
	private AgePrimitiveLabel messageLabel;

	[SerializeField]
	private AgeTransform okButton;

	[SerializeField]
	private AgeTransform yesButton;

	[SerializeField]
	private AgeTransform noButton;

	private ResultEventHandler onResult;

    public void SetContentAndShow(string message, ResultEventHandler handler, ButtonsMode buttonsMode = ButtonsMode.OK, string title = "%RequesterPanelTitle")
    {
		// The handler is called without a null check on every button click, so it must be set
		// here.
		Diagnostics.Assert(handler != null);

		titleLabel.Text = title;
		messageLabel.Text = message;
		this.onResult = handler;
		switch (buttonsMode)
		{
			case ButtonsMode.OK:
				okButton.Visible = true;
				yesButton.Visible = noButton.Visible = false;
				break;
			case ButtonsMode.YesNo:
				okButton.Visible = false;
				yesButton.Visible = noButton.Visible = true;
				break;
		}

        this.Show();
    }

    #region Events

    private void OnOkButtonClicked()
    {
		// Hidden before the handler runs, so a requester that the handler opens stays shown.
        this.Hide();
		this.onResult(Result.OK);
    }

    private void OnYesButtonClicked()
    {
        this.Hide();
        this.onResult(Result.Yes);
    }

    private void OnNoButtonClicked()
    {
        this.Hide();
        this.onResult(Result.No);
    }

    #endregion
}
