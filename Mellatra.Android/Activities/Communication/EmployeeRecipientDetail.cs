using System;

using Mellatra.Android.Activities.Base;
using Mellatra.Core.ViewModels.Communication;

namespace Mellatra.Android.Activities.Communication
{
    /// <summary>
    /// One employee recipient and the result of each call to their devices; e-mail, phone or text them.
    /// </summary>
    public class EmployeeRecipientDetail : BaseFragment
    {
        /// <summary>
        /// Hides the base ViewModel. The cast throws InvalidCastException if the base holds any
        /// other view model type, and gives null for null.
        /// </summary>
        public new EmployeeRecipientDetailView ViewModel
        {
            get { return (EmployeeRecipientDetailView)base.ViewModel; }
            set { base.ViewModel = value; }
        }

        /// <summary>
        /// Must stay the same type that ViewModel casts to.
        /// </summary>
        protected override Type ViewModelType
        {
            get { return typeof(EmployeeRecipientDetailView); }
        }

        protected override int LayoutId
        {
            get { return Resource.Layout.EmployeeRecipientDetail; }
        }
    }
}
