/*
 * Composes support emails through Plugin.Messaging's email task from settable recipient, subject
 * and body properties, with defaults set by the constructor. SendEmail sends the message as it is.
 * SendEmailLogs first zips the log and database directories and attaches both archives. Each send
 * method checks the device's capabilities first, shows an alert and returns false when a
 * capability is missing.
 */
using Mellatra.Core.Infrastructure;
using Cirrious.CrossCore;
using Plugin.Messaging;

namespace Mellatra.Core {
    public class EmailSupport {
        private ISystemServices SystemServices { get; set; }
        private IEmailTask EmailMessenger { get; set; }
        public string To { get; set; } 
        public string Cc { get; set; } 
        public string Bcc { get; set; } 
        public string Subject { get; set; } 
        public string Body { get; set; } 

        public EmailSupport() {
            // Resolved from the Mvx container, so this class must only be created after
            // ISystemServices is registered.
            SystemServices = Mvx.Resolve<ISystemServices>();
            EmailMessenger = CrossMessaging.Current.EmailMessenger;

            To = "mobilesupport@support-desk.example";
            Cc = string.Empty;
            Bcc = string.Empty;
            // The subject is a localized resource string; callers may overwrite any of these
            // defaults before sending.
            Subject = AppGlobal.Resources.GetString("Support_Request");
            Body = string.Empty;
        }

        public bool SendEmail() {
            if (!CanSendEmail())
                return false;

            var email = MessageBuilder().Build();
            EmailMessenger.SendEmail(email);
            return true;
        }

        public bool SendEmailLogs() {
            if (!CanSendEmail() || !CanSendAttachments())
                return false;
            // Both archives are written to the cache directory. True only means the message was
            // handed to the messenger, not that it was delivered.
            var diag = FileUtils.CreateZipFile( Constants.LogDirectory, "diag");
            var db = FileUtils.CreateZipFile( Constants.DatabaseDirectory, "db");
            var email = MessageBuilder().
                                WithAttachment( diag.FullName, "application/zip" ).
                                WithAttachment( db.FullName, "application/zip" ).
                                Build();
            EmailMessenger.SendEmail(email);
            return true;
        }

        /// <summary>
        /// Reads the properties at call time, so changes made after construction are used; the body
        /// is sent as HTML.
        /// </summary>
        private Plugin.Messaging.EmailMessageBuilder MessageBuilder() {
            var ret = new EmailMessageBuilder()
                        .To(To)
                        .Cc(Cc)
                        .Bcc(Bcc)
                        .Subject(Subject)
                        .BodyAsHtml(Body);
            return ret;
        }

        private bool CanSendEmail() {
            // Shows the same localized alert as CanSendAttachments, so the user cannot tell which
            // check failed.
            if (!EmailMessenger.CanSendEmail) {
                SystemServices.UserDialogService.Alert(
                    AppGlobal.Resources.GetString( "emailAccountError" ),
                    AppGlobal.Resources.GetString( "Error" ) );
                return false;
            }
            return true;
        }

        private bool CanSendAttachments() {
            if (!EmailMessenger.CanSendEmailAttachments) {
                SystemServices.UserDialogService.Alert(
                    AppGlobal.Resources.GetString( "emailAccountError" ),
                    AppGlobal.Resources.GetString( "Error" ) );
                return false;
            }
            return true;
        }
    }
}
