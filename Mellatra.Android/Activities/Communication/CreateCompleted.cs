/*
 * Supplies BaseFragment with CreateCompleteView as its view model type and with the
 * CreateCompleted layout. The ViewModel property casts base.ViewModel, so reading it with a
 * different type stored throws InvalidCastException.
 */
using System;

using Mellatra.Android.Activities.Base;
using Mellatra.Core.ViewModels.Communication;

namespace Mellatra.Android.Activities.Communication
{
    /// <summary>
    /// The emergency communication was sent: create another or exit.
    /// </summary>
    public class CreateCompleted : BaseFragment
    {
        public new CreateCompleteView ViewModel
        {
            get { return (CreateCompleteView)base.ViewModel; }
            set { base.ViewModel = value; }
        }

        protected override Type ViewModelType
        {
            get { return typeof(CreateCompleteView); }
        }

        protected override int LayoutId
        {
            get { return Resource.Layout.CreateCompleted; }
        }
    }
}
