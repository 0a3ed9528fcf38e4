using System;

using Mellatra.Android.Activities.Base;
using Mellatra.Core.ViewModels.Communication;

namespace Mellatra.Android.Activities.Communication
{
    /// <summary>
    /// Step 2 of sending an emergency communication: type, template, channels, sender, subject, message and responses; Submit sends it.
    /// </summary>
    public class CreateCommunicationMessage : BaseFragment
    {
        /// <summary>
        /// Hides the base ViewModel. The cast throws InvalidCastException if the base holds any
        /// other view model type, and gives null for null.
        /// </summary>
        public new EmergencyMessageView ViewModel
        {
            get { return (EmergencyMessageView)base.ViewModel; }
            set { base.ViewModel = value; }
        }

        /// <summary>
        /// Must stay the same type that ViewModel casts to, or the cast fails.
        /// </summary>
        protected override Type ViewModelType
        {
            get { return typeof(EmergencyMessageView); }
        }

        protected override int LayoutId
        {
            get { return Resource.Layout.CreateCommunicationMessage; }
        }
    }
}
