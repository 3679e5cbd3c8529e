/*
 * Schedules local notifications through Unity's iOS NotificationServices: a lives-full reminder at
 * a given time, and absent-user reminders that are rescheduled relative to now on start, every
 * check period and on application pause. Each notification stores its id in userInfo, and
 * scheduling first cancels pending notifications with that id, so repeated scheduling replaces
 * rather than adds. On a start where the persisted flag is false, it saves the flag and requests
 * alert, badge and sound permission. Each frame it records whether any notification type is
 * enabled, and static requests made before the instance exists are queued until Awake.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.iOS;

public class Notifications : Singleton<Notifications>
{
  [Serializable]
  public class NotificationData
  {
    public string ActionButtonLabel;
    public string[] AlertBodies;
  }

  [Serializable]
  public class AbsentUserNotification
  {
    public string Id;
    public int SecondsDelayed;
    public Notifications.NotificationData Data;
  }

  public const string HasEverShownNotificationDialogKey = "Notifications.HasEverShownNotificationDialog";
  /// <summary>
  /// The userInfo key under which each notification's id is stored and later matched for
  /// cancellation.
  /// </summary>
  const string InternalIdKey = "InternalId";
  const string LivesFullNotificationId = "LivesFull";

  [SerializeField] NotificationData livesFullNotificationData;
  [SerializeField] AbsentUserNotification[] absentUserNotifications;
  /// <summary>
  /// Measured in unscaled seconds between reschedules of the absent-user notifications.
  /// </summary>
  [SerializeField] int absentUserNotificationsCheckPeriod;
  static bool isFullyRegistered;

  /// <summary>
  /// keep track of whether we have shown the notifications dialog before
  ///   so if we haven't, we can enqueue the regular reminder notifications
  /// </summary>
  bool hasEverShownNotificationDialog;

  /// <summary>
  /// Callbacks queued by WithShared while no shared instance exists; Awake runs them once and then
  /// clears them.
  /// </summary>
  static System.Action<Notifications> postAwake;

  public static bool IsFullyRegistered => isFullyRegistered;

  protected void Awake()
  {
    Register();

    hasEverShownNotificationDialog = Persistence.GetBool(HasEverShownNotificationDialogKey, false);

    if (postAwake != null)
    {
      postAwake(this);
      postAwake = null;
    }
  }

  protected IEnumerator Start()
  {
    UpdateNotificationRegistration();

    // The flag is saved before the permission request, so later starts skip the request.
    if (!hasEverShownNotificationDialog)
    {
      hasEverShownNotificationDialog = true;
      using (var save = Persistence.BeginSave())
      {
        save.SetBool(HasEverShownNotificationDialogKey, hasEverShownNotificationDialog);
      }
      RegisterForNotifications();
    }

    // Each pass pushes every absent-user fire date back to now plus its delay, so with a delay of
    // 86400 and a period of 60 those reminders fire only a day after the app stops checking.
    // Unscaled time keeps the wait correct when timeScale changes.
    while (true)
    {
      EnqueueAbsentUserNotifications();

      float timer = 0;
      while (timer < absentUserNotificationsCheckPeriod)
      {
        yield return null;
        timer += Time.unscaledDeltaTime;
      }
    }
  }

  /// <summary>
  /// Runs on both pausing and resuming, refreshing the fire dates either way.
  /// </summary>
  protected void OnApplicationPause(bool isPausing)
  {
    EnqueueAbsentUserNotifications();
  }

  protected void Update()
  {
    UpdateNotificationRegistration();
  }

  static void UpdateNotificationRegistration()
  {
    isFullyRegistered = NotificationServices.enabledNotificationTypes != NotificationType.None;
  }

  public static void RegisterForNotifications()
  {
    NotificationServices.RegisterForNotifications(NotificationType.Alert | NotificationType.Badge | NotificationType.Sound);
  }

  public static void UnregisterFromNotifications()
  {
    NotificationServices.UnregisterForRemoteNotifications();
  }

  static void CancelNotification(string notificationId)
  {
    foreach (LocalNotification notification in NotificationServices.scheduledLocalNotifications)
    {
      if (notificationId.Equals(notification.userInfo[InternalIdKey]))
        NotificationServices.CancelLocalNotification(notification);
    }
  }

  static void ScheduleNotification(string notificationId, DateTime fireDate, NotificationData data)
  {
    CancelNotification(notificationId);
    LocalNotification notification = new LocalNotification();
    notification.fireDate = fireDate;
    notification.alertAction = data.ActionButtonLabel;
    // A random body is picked each time; AlertBodies must be non-empty because Range(0, 0) returns
    // 0 and indexing an empty array throws.
    notification.alertBody = data.AlertBodies[UnityEngine.Random.Range(0, data.AlertBodies.Length)];
    notification.userInfo = new Dictionary<string, string> { { InternalIdKey, notificationId } };
    NotificationServices.ScheduleLocalNotification(notification);
  }

  public static void ClearLivesFullNotification()
  {
    CancelNotification(LivesFullNotificationId);
  }

  public static void EnqueueLivesFullNotification(DateTime fireDate)
  {
    // Deferred through WithShared because the notification text lives on the instance's serialized
    // data.
    WithShared((Notifications shared) =>
    {
      ScheduleNotification(
          LivesFullNotificationId, fireDate, Singleton<Notifications>.Shared.livesFullNotificationData);
    });
  }

  private void ClearAbsentUserNotifications()
  {
    for (int i = 0; i < absentUserNotifications.Length; ++i)
    {
      var notification = absentUserNotifications[i];
      CancelNotification(notification.Id);
    }
  }

  private void EnqueueAbsentUserNotifications()
  {
    for (int i = 0; i < absentUserNotifications.Length; ++i)
    {
      var notification = absentUserNotifications[i];
      // Fire dates use local time.
      DateTime fireDate = DateTime.Now + TimeSpan.FromSeconds(notification.SecondsDelayed);
      ScheduleNotification(notification.Id, fireDate, notification.Data);
    }
  }

  static void WithShared(Action<Notifications> callback)
  {
    if (Singleton<Notifications>.Shared == null)
      postAwake += callback;
    else
      callback(Singleton<Notifications>.Shared);
  }
}
