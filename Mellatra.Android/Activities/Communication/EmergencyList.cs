/*
 * Supplies BaseFragment with CommunicationListView as its view model type and with the
 * EmergencyList layout. The ViewModel property casts base.ViewModel, so reading it while another
 * view model type is stored throws InvalidCastException.
 */
using System;

using Mellatra.Android.Activities.Base;
using Mellatra.Core.ViewModels.Communication;

namespace Mellatra.Android.Activities.Communication
{
    /// <summary>
    /// The sent emergency communications, paged and filtered from the right menu.
    /// </summary>
    public class EmergencyList : BaseFragment
    {
        public new CommunicationListView ViewModel
        {
            get { return (CommunicationListView)base.ViewModel; }
            set { base.ViewModel = value; }
        }

        protected override Type ViewModelType
        {
            get { return typeof(CommunicationListView); }
        }

        protected override int LayoutId
        {
            get { return Resource.Layout.EmergencyList; }
        }
    }
}
