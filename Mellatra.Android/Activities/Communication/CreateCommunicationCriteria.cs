using System;

using Mellatra.Android.Activities.Base;
using Mellatra.Core.ViewModels.Communication;

namespace Mellatra.Android.Activities.Communication
{
    /// <summary>
    /// Step 1 of sending an emergency communication: location, tenant, and whether contacts and which employee roles receive it.
    /// </summary>
    public class CreateCommunicationCriteria : BaseFragment
    {
        /// <summary>
        /// Hides the base ViewModel. The cast throws InvalidCastException if the base holds any
        /// other view model type, and gives null for null.
        /// </summary>
        public new CriteriaView ViewModel
        {
            get { return (CriteriaView)base.ViewModel; }
            set { base.ViewModel = value; }
        }

        /// <summary>
        /// Must stay the same type that ViewModel casts to.
        /// </summary>
        protected override Type ViewModelType
        {
            get { return typeof(CriteriaView); }
        }

        protected override int LayoutId
        {
            get { return Resource.Layout.CreateCommunicationCriteria; }
        }
    }
}
