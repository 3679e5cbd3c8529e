/*
 * Shows notifications as on while fully registered. On click it unregisters if fully registered
 * and requests registration otherwise, so a partly registered state registers again.
 */
using UnityEngine;

public class NotificationConfigurationResponder : ConfigurationResponder
{
        public override bool CurrentState
        {
                get { return Notifications.IsFullyRegistered; }
        }

        public override void OnClicked()
        {
                if (Notifications.IsFullyRegistered)
                {
                        Notifications.UnregisterFromNotifications();
                }
                else
                {
                        Notifications.RegisterForNotifications();
                }
        }
}
