/*
 * Wraps one CommunicationCall record for display and makes its device address actionable. The
 * read-only properties pass the record's fields through, and the device type is localized with a
 * resource key equal to the enum name. HandleDeviceAddressClick picks a command by device type:
 * compose an email, confirm and then place a phone call, or start an SMS.
 */
using Acr.UserDialogs;
using Mellatra.Core.Infrastructure;
using Mellatra.Employees.Api.Models;
using Cheesebaron.MvxPlugins.SMS;
using Cirrious.MvvmCross.Plugins.Email;
using Cirrious.MvvmCross.Plugins.PhoneCall;
using Cirrious.MvvmCross.ViewModels;
using System;
using System.Windows.Input;

namespace Mellatra.Core.ViewModels.Communication
{
    public class CommunicationCallViewModel : BaseViewModel
    {
        private readonly CommunicationCall call;
        private readonly object bindingObject;
        private readonly IMvxComposeEmailTask emailTask;
        private readonly IMvxPhoneCallTask phoneCallTask;
        private readonly ISmsTask smsTask;

        public CommunicationCallViewModel(CommunicationCall call, object bindingObject, ISystemServices systemServices, IMvxComposeEmailTask emailTask, ISmsTask smsTask, IMvxPhoneCallTask phoneCallTask)
            : base(systemServices)
        {
            this.call = call;
            this.bindingObject = bindingObject;
            this.emailTask = emailTask;
            this.smsTask = smsTask;
            this.phoneCallTask = phoneCallTask;
        }

        public string DeviceType
        {
            get { return AppGlobal.Resources.GetString(call.DeviceType.ToString()); }
        }

        public DateTime DateTimeCompleted
        {
            get { return call.DateTimeCompleted; }
        }

        public string DeviceAddress
        {
            get { return call.DeviceAddress; }
        }

        public string Status
        {
            get { return call.Status; }
        }

        public string ResponseText
        {
            get { return call.ResponseText; }
        }

        /// <summary>
        /// Builds a new command on each read. It returns null when the address is null or empty, or
        /// when the device type is not Email, Phone or SMS, so no action is bound.
        /// </summary>
        public ICommand HandleDeviceAddressClick
        {
            get
            {
                if (!string.IsNullOrEmpty(call.DeviceAddress))
                {
                    if (call.DeviceType == CommunicationDeviceType.Email) return EmailRecipient();
                    if (call.DeviceType == CommunicationDeviceType.Phone) return PhoneRecipient();
                    if (call.DeviceType == CommunicationDeviceType.SMS) return SmsRecipient();
                }

                return null;
            }
        }

        private MvxCommand EmailRecipient()
        {
            // Only the recipient address is filled in; the other string fields are empty and the
            // message is not HTML.
            return new MvxCommand(() => emailTask.ComposeEmail(call.DeviceAddress, string.Empty, string.Empty, string.Empty, false));
        }

        private MvxCommand PhoneRecipient()
        {
            return new MvxCommand(() =>
            {
                // The number is shown in a confirm dialog first, and PerformCall receives the
                // user's choice.
                userInteraction.Confirm(new ConfirmConfig
                {
                    Message = call.DeviceAddress,
                    OkText = this["Call"],
                    OnConfirm = PerformCall
                });
            });
        }

        private MvxCommand SmsRecipient()
        {
            return new MvxCommand(() => smsTask.SendSMS(string.Empty, call.DeviceAddress));
        }

        /// <summary>
        /// The parameter shadows the field of the same name, so the address is read through
        /// this.call. Nothing is dialed when the user cancels.
        /// </summary>
        private void PerformCall(bool call)
        {
            if (call)
            {
                phoneCallTask.MakePhoneCall(string.Empty, this.call.DeviceAddress);
            }
        }
    }
}
