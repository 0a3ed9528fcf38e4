/*
 * Routes view model navigation for the Android app, trying in order: a registered fragment host, a
 * registered top activity reopened with ClearTop, and then the default MvvmCross behaviour.
 * Register and RegisterTopActivity fill two dictionaries keyed by view model type and return the
 * presenter, so calls can be chained. Close gives CreateCompleteView an exit through its fragment
 * host, and ChangePresentation turns an inspection-task hint into a launch of the Create activity.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Mellatra.Core.PresentationHints.Inspection;
using Mellatra.Core.ViewModels.Communication;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.Droid.Views;
using Cirrious.MvvmCross.ViewModels;
using Cirrious.MvvmCross.Views;
using Serilog;

namespace Mellatra.Android
{
	public class CustomPresenter : MvxAndroidViewPresenter, ICustomPresenter
	{
		private IMvxAndroidViewsContainer? viewsContainer;
		/// <summary>
		/// The views container is resolved lazily on first use and then cached.
		/// </summary>
		public IMvxAndroidViewsContainer ViewsContainer => (viewsContainer ?? (viewsContainer = Mvx.Resolve<IMvxViewsContainer>() as IMvxAndroidViewsContainer));

		private Dictionary<Type, IFragmentHost> dictionary = new Dictionary<Type, IFragmentHost>();

		private Dictionary<Type, Activity> topActivities = new Dictionary<Type, Activity>();

		public override void Show(MvxViewModelRequest request)
		{
			IFragmentHost host;
			// When a host is registered but its Show returns false, the request falls through to
			// the checks below.
			if (dictionary.TryGetValue(request.ViewModelType, out host) && host.Show(request))
				return;

			Activity topActivity;
			// Only whether a registration exists is checked; ClearTop makes Android reuse the
			// existing activity and finish those above it instead of adding a new copy.
			if (topActivities.TryGetValue(request.ViewModelType, out topActivity))
			{
				var intent = ViewsContainer.GetIntentFor(request);
				intent.AddFlags(ActivityFlags.ClearTop);
				base.Show(intent);
				return;
			}

			base.Show(request);
		}

		public ICustomPresenter Register<T>(IFragmentHost host)
		{
			// A second registration for the same type replaces the first.
			this.dictionary[typeof(T)] = host;
			return this;
		}

		public ICustomPresenter RegisterTopActivity<T>(Activity topActivity)
		{
			this.topActivities[typeof(T)] = topActivity;
			return this;
		}

		public override void Close(IMvxViewModel viewModel)
		{
			// Only CreateCompleteView gets special handling; all other view models close through
			// the base presenter.
			if (viewModel.GetType().Equals(typeof(CreateCompleteView)))
			{
				Log.Verbose("In overridden close - Create Complete View");
				IFragmentHost host;
				if (dictionary.TryGetValue(viewModel.GetType(), out host))
				{
					host.Exit();//Close and Exit must be different in an multi fragment app as exit cascades to all finishing the app even if there are fragments on the stack.
					return;
				}
			}
			else
			{
				base.Close(viewModel);
			}
		}

		public override void ChangePresentation(MvxPresentationHint hint)
		{
			// Custom hints
			if (hint is InspectionTaskCreateWorkOrderHint)
			{
				var customHint = hint as InspectionTaskCreateWorkOrderHint;
				// Each field of the hint is copied into an extra for the Create activity; other
				// hints go to the base presenter.
				var intent = new Intent(Activity, typeof(Create));
				intent.PutExtra("AreaId", customHint.AreaId);
				intent.PutExtra("BuildingId", customHint.BuildingId);
				intent.PutExtra("PropertyId", customHint.PropertyId);
				intent.PutExtra("DisableAttachments", customHint.DisableAttachments);
				intent.PutExtra("Instructions", customHint.Instructions);
				intent.PutExtra("InspectionTaskId", customHint.InspectionTaskId);
				intent.PutExtra("FromInspectionTaskDetail", customHint.FromInspectionTaskDetail);
				Activity.StartActivity(intent);
				return;
			}
			base.ChangePresentation(hint);
		}
	}
}
