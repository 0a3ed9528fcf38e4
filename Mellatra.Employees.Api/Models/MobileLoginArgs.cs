/*
 * Login request data for the mobile client, plus a variant that adds a user name and password.
 */
using System;

namespace Mellatra.Employees.Api.Models
{
    public class MobileLoginArgs
    {
        public string Domain { get; set; }
        public string UserAgent { get; set; }
        public string Version { get; set; }
        public string PushNotificationToken { get; set; }

        public string FcmDeviceId { get; set; }

        public override string ToString()
        {
            // Domain is left out of this text, and a null field appears as empty after its label.
            return $"Agent={UserAgent} Ver={Version} FcmDeviceId={FcmDeviceId} PushToken={PushNotificationToken}";
        }
    }

    public class MobileLoginWithUserNameArgs : MobileLoginArgs
    {
        public string UserName { get; set; }
        public string Password { get; set; }

        public override string ToString()
        {
            // Puts the user name first but leaves the password and domain out.
            return $"User={UserName} Agent={UserAgent} Ver={Version} FcmDeviceId={FcmDeviceId} PushToken={PushNotificationToken}";
        }
    }
}
