/*
 * Validates the user's input and starts one of two kinds of work-order search. A lookup by
 * reference number checks the field, asks the data layer for the matching work order ID, then
 * opens the detail screen or shows a not-found alert. A criteria search needs a connection and at
 * least one filled text field. It then stores a first-page request in the shared search field and
 * hands it to the listing screen. Clearing resets every field and drops that stored request.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.Views;
using Android.Widget;
using Mellatra.Core;
using static Mellatra.Core.Data;
using static Mellatra.Core.Extensions;
using Mellatra.Core.ViewModels;
using System.Collections.Generic;
using Mellatra.Core.ViewModels.Tr;
using Mellatra.Employees.Api.Models;
using Mellatra.Android.Activities.TR;

namespace Mellatra.Android.Activities.Search
{
	[Activity( Label = "WorkOrderSearch" , ScreenOrientation = ScreenOrientation.Portrait , WindowSoftInputMode = SoftInput.AdjustResize )]
    public class WorkOrderSearch:AbstractWorkOrderSearch
	{
		protected override string Title
		{
			get { return AppGlobal.Resources.GetString( "SEARCH_TR" ); }
		}
        protected override void OnResume()
        {
            ScreenName = "Search TR";
            base.OnResume();
        }
		protected override string OfflineErrorMsg
		{
			get { return AppGlobal.Resources.GetString( "no_internet_workorder_search_warning" ); }
		}
		protected override void OnIdSearch( object sender , EventArgs e )
		{
			GlobalHelper.HideKeyboard(this);

			if ( !AppGlobal.IsOnline() )
				UiHelper.NotifyOffline( this,OfflineErrorMsg );

			// An empty field gets a prompt. Whitespace-only text is not caught here, and the
			// pattern below rejects it.
			if (workOrderNum.Text == string.Empty) {
				UiHelper.Ok (this, AppGlobal.Resources.GetString("Please_enter_Reference_no"), () => { return; });
				return;
			}

			// Only digits and hyphens pass: "12-34" is accepted, "A12" or "12 34" is rejected.
			if (!System.Text.RegularExpressions.Regex.Match (workOrderNum.Text, "^[0-9-]*$").Success) {
				UiHelper.Ok (this, AppGlobal.Resources.GetString("Work_order_no_Verify"), () => { return; });
				return;
			}

			UiHelper.DataBindAsync<int>( this,TrWorkOrders.GetByDisplayID( workOrderNum.Text ) ,x =>
				{
					// Any non-positive ID counts as not found. The alert repeats the typed number
					// between the two message halves.
					if ( x > 0 )
					{
						StartActivity(WoDetailActivity.CreateWoDetailIntent<WoDetailActivity>( this,x) );
					}
					else
					{
						AlertDialog.Builder builder = new AlertDialog.Builder( this );
						builder.SetNeutralButton( AppGlobal.Resources.GetString("OK") , ( s,ev ) => 
						{ return; } );

						builder.SetMessage( AppGlobal.Resources.GetString("workorder_search_missing1") 
							+ " '" + workOrderNum.Text + "' "
							+ AppGlobal.Resources.GetString("workorder_search_missing2") );
						builder.Show();
					}
				} );
		}

		protected override void OnCriteriaSearch( object sender , EventArgs e )
		{
			if ( !AppGlobal.IsOnline() )
			{
				UiHelper.NotifyOffline( this,OfflineErrorMsg );
				return;
			}

			// The include-closed checkbox alone does not count as a criterion.
			if ( !CanPerformCriteriaSearch() )
			{
				UiHelper.Ok( this,AppGlobal.Resources.GetString("Please_enter_search_criteria") , () => { return; } );
				return;
			}

			// The request asks for page 1 of up to 20 results, newest scheduled date first. It is
			// kept in the field so the same object reaches the listing screen.
			this.search = new WoListSearchView()
			{
				MaxResults = 20 ,
				Page = 1 ,
				Sorts = new List<SortParameter>(){new SortParameter(){Column = "DateScheduled" , IsDescending = true}} ,
				TenantName = tenant.Text ,
				ContactName = contact.Text ,
				PropertyName = property.Text ,
				BuildingName = building.Text ,
				Floor = floor.Text ,
				Suite = suite.Text ,
				RequestTypeDescription = requestType.Text ,
				IncludeClosed = includeClosed.Checked ,
			};
			TRListing.StartActivity( this ,WoListType.SearchResults ,search );
		}

		private bool CanPerformCriteriaSearch()
		{
			return !string.IsNullOrWhiteSpace( tenant.Text ) || 
				!string.IsNullOrWhiteSpace( contact.Text ) ||
				!string.IsNullOrWhiteSpace( property.Text ) ||
				!string.IsNullOrWhiteSpace( building.Text ) ||
				!string.IsNullOrWhiteSpace( floor.Text ) ||
				!string.IsNullOrWhiteSpace( suite.Text ) ||
				!string.IsNullOrWhiteSpace( requestType.Text );
		}

		protected override void OnClear( object sender , EventArgs e )
		{
			workOrderNum.Text = string.Empty;
			tenant.Text = string.Empty;
			contact.Text = string.Empty;
			property.Text = string.Empty;
			building.Text = string.Empty;
			floor.Text = string.Empty;
			suite.Text = string.Empty;
			requestType.Text = string.Empty;
			includeClosed.Checked = false;

			// Dropping the stored request means a later criteria search always builds a fresh one.
			search = null;
		}
	}
}
