/*
 * Supplies BaseFragment with StatisticsView as its view model type and with the Statistics layout.
 * The ViewModel property casts base.ViewModel, so reading it with any other view model type stored
 * throws InvalidCastException.
 */
using System;

using Mellatra.Android.Activities.Base;
using Mellatra.Core.ViewModels.Communication;

namespace Mellatra.Android.Activities.Communication
{
    /// <summary>
    /// Delivery and response statistics of a sent emergency communication.
    /// </summary>
    public class Statistics : BaseFragment
    {
        public new StatisticsView ViewModel
        {
            get { return (StatisticsView)base.ViewModel; }
            set { base.ViewModel = value; }
        }

        protected override Type ViewModelType
        {
            get { return typeof(StatisticsView); }
        }

        protected override int LayoutId
        {
            get { return Resource.Layout.Statistics; }
        }
    }
}
