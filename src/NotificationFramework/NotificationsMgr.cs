namespace NotificationFramework
{
    /// <summary>
    /// Local notifications manager: a scene singleton, reached through GI.notificationMgr.
    /// </summary>
    public class NotificationsMgr : MonoSingleton<NotificationsMgr>
    {
    }
}
