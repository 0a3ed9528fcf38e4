/*
 * Gives BaseFragment the view model type and the layout for this screen. The new ViewModel
 * property casts base.ViewModel, so reading it throws InvalidCastException if the base holds any
 * other view model type.
 */
using System;

using Mellatra.Android.Activities.Base;
using Mellatra.Core.ViewModels.Communication;

namespace Mellatra.Android.Activities.Communication
{
    /// <summary>
    /// The contacts a sent emergency communication went to.
    /// </summary>
    public class ContactRecipientList : BaseFragment
    {
        public new ContactRecipientListView ViewModel
        {
            get { return (ContactRecipientListView)base.ViewModel; }
            set { base.ViewModel = value; }
        }

        protected override Type ViewModelType
        {
            get { return typeof(ContactRecipientListView); }
        }

        protected override int LayoutId
        {
            get { return Resource.Layout.ContactRecipientList; }
        }
    }
}
