/*
 * An editor-created asset that lists local push notification entries. Each entry has candidate
 * texts, a timing mode, an hour and minute value, and a repeat interval.
 */
using UnityEngine;

[CreateAssetMenu(fileName="LocalPushNotificationSettings", menuName="Pushes/LocalPushNotificationSettings")]
public class PushNotificationSettings : ScriptableObject
{
    [System.Serializable]
    public class Notification
    {
        public enum TimeType
        {
            Interval,
            AtTime
        }

        public enum RepeatType
        {
            None,
            Day,
            Week,
            Month
        }

        public string [] texts;
        public TimeType timeType;
        public int hours;
        public int minutes;
        public RepeatType repeatInterval;
    }

    [SerializeField]
    private Notification [] m_notifications;


    /// <summary>
    /// Callers read entries only through this indexer and Length, looping over indexes 0 to Length
    /// - 1.
    /// </summary>
    public Notification this[int index]
    {
        get
        {
            return m_notifications[index];
        }
    }

    public int Length
    {
        get
        {
            return m_notifications.Length;
        }
    }
}
