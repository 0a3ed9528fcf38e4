/*
 * Supplies BaseFragment with EmployeeRecipientListView as its view model type and with the
 * EmployeeRecipientList layout. The ViewModel property casts base.ViewModel, so reading it while a
 * different view model type is stored throws InvalidCastException.
 */
using System;

using Mellatra.Android.Activities.Base;
using Mellatra.Core.ViewModels.Communication;

namespace Mellatra.Android.Activities.Communication
{
    /// <summary>
    /// The employees a sent emergency communication went to.
    /// </summary>
    public class EmployeeRecipientList : BaseFragment
    {
        public new EmployeeRecipientListView ViewModel
        {
            get { return (EmployeeRecipientListView)base.ViewModel; }
            set { base.ViewModel = value; }
        }

        protected override Type ViewModelType
        {
            get { return typeof(EmployeeRecipientListView); }
        }

        protected override int LayoutId
        {
            get { return Resource.Layout.EmployeeRecipientList; }
        }
    }
}
