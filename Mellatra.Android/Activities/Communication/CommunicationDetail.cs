using System;

using Mellatra.Android.Activities.Base;
using Mellatra.Core.ViewModels.Communication;

namespace Mellatra.Android.Activities.Communication
{
    /// <summary>
    /// One sent emergency communication: status, channels, sender, message and responses; e-mail or call the sender.
    /// </summary>
    public class CommunicationDetail : BaseFragment
    {
        /// <summary>
        /// Hides the base ViewModel. The cast throws InvalidCastException if the base holds any
        /// other view model type, and gives null for null.
        /// </summary>
        public new CommunicationView ViewModel
        {
            get { return (CommunicationView)base.ViewModel; }
            set { base.ViewModel = value; }
        }

        /// <summary>
        /// Must stay the same type that ViewModel casts to.
        /// </summary>
        protected override Type ViewModelType
        {
            get { return typeof(CommunicationView); }
        }

        protected override int LayoutId
        {
            get { return Resource.Layout.CommunicationDetail; }
        }
    }
}
