/*
 * Queues short messages and shows them one at a time while the panel is visible.
 * EnqueueNotification drops a message that is already queued or on the label, then sets
 * nextDisplayTime. Update dequeues once that time is reached, tints the label and background by
 * type, and keeps the message up for maxDisplayDuration, unless a newer enqueue cuts this down to
 * minDisplayDuration. Once the queue is empty and the area's modifiers have stopped, the label is
 * cleared and the area hidden. A click runs the current notification's callback, if it has one.
 */
using System.Collections;
using System.Collections.Generic;
using Cyrotor.Unity.Gui;
using Cyrotor.Unity.View;
using UnityEngine;

public class NotificationData
{
	public string Message;
	public NotificationType MessageType;
	public NotificationClickHandler OnClick;

	public NotificationData(NotificationType type, string message, NotificationClickHandler onClick)
	{
		MessageType = type;
		Message = message;
		OnClick = onClick;
	}
}

public class NotificationPanel : SingletonGuiPanel
{
	[SerializeField]
	private Color messageDefaultColor;
	[SerializeField]
	private Color messageErrorColor;
	[SerializeField]
	private AgePrimitiveLabel messageLabel;
	[SerializeField]
	private AgeTransform notificationArea;
	[SerializeField]
	private float minDisplayDuration;
	[SerializeField]
	private float maxDisplayDuration;
	[SerializeField]
	private AgeTransform backgroundColor;

	private float currentDisplayStartTime;
	private float nextDisplayTime;
	private Queue<NotificationData> notificationsQueue;
	private NotificationData currentNotification;

	public void EnqueueNotification(string message, NotificationType type = NotificationType.Message, NotificationClickHandler onClick = null)
	{
		if (ContainsMessage(message) || messageLabel.Text == message)
			return;

		notificationsQueue.Enqueue(new NotificationData(type, message, onClick));

		// While visible, a new message may replace the current one once minDisplayDuration has
		// passed since it appeared: a message shown at t=10 with min 2 and max 5, followed by an
		// enqueue at t=11, moves the next display from 15 to 12.
		if (IsVisible == true)
			nextDisplayTime = currentDisplayStartTime + minDisplayDuration;
		else
			nextDisplayTime = Time.time;
	}

	protected override void Awake()
	{
		base.Awake();

		notificationsQueue = new Queue<NotificationData>();
	}

	protected override IEnumerator OnHide(bool instant)
	{
		notificationArea.Visible = false;

		yield return base.OnHide(instant);
	}

	protected override IEnumerator OnShow(params object[] parameters)
	{
		notificationArea.Visible = true;

		notificationArea.ResetAllModifiers(true, false);
		notificationArea.Alpha = notificationArea.GetComponent<AgeModifierAlpha>().StartAlpha;
		yield return base.OnShow(parameters);
	}

	void Update()
	{
		// While the panel is hidden, nothing is dequeued and messages wait in the queue.
		if (AgeTransform.Visible && Time.time >= nextDisplayTime)
		{
			if (notificationsQueue.Count > 0)
			{
				currentNotification = notificationsQueue.Dequeue();
				if (currentNotification.MessageType == NotificationType.Message)
				{
					messageLabel.TintColor = messageDefaultColor;

					backgroundColor.ResetAllModifiers(true, false);
				}
				else if (currentNotification.MessageType == NotificationType.Error)
				{
					messageLabel.TintColor = messageErrorColor;

					backgroundColor.StartAllModifiers(true, false);
				}
				else
				{
					// Any type other than Message and Error gets the same default color and reset
					// background as Message.
					messageLabel.TintColor = messageDefaultColor;

					backgroundColor.ResetAllModifiers(true, false);
				}

				messageLabel.Text = currentNotification.Message;
				notificationArea.Visible = true;
				notificationArea.StartAllModifiers(true, false);

				currentDisplayStartTime = Time.time;
				nextDisplayTime = Time.time + maxDisplayDuration;
			}
			else
			{
				// Waits for the area's modifiers to finish before hiding, so the last message's
				// animation plays out; the check repeats every frame after nextDisplayTime.
				if (notificationArea.Visible && !notificationArea.ModifiersRunning)
				{
					messageLabel.Text = string.Empty;
					notificationArea.Visible = false;
				}
			}
		}
	}

	/// <summary>
	/// Case-sensitive string equality over queued entries only; the caller checks the label text
	/// separately.
	/// </summary>
	private bool ContainsMessage(string message)
	{
		foreach (NotificationData notif in notificationsQueue)
		{
			if (notif.Message.Equals(message))
				return true;
		}

		return false;
	}

	#region Events

	private void OnNotifClick()
	{
		if (currentNotification != null && currentNotification.OnClick != null)
			currentNotification.OnClick();
	}

	#endregion
}
