/// <summary>
/// Click callback for notifications, and the message and error notification types.
/// </summary>
public delegate void NotificationClickHandler();

public enum NotificationType
{
    Message,
    Error
}
