/*
 * Activity that shows the gauge readings of one PM work order and saves each edited reading back
 * through Data.GaugeReadings. OnCreate loads the work order, and its callback builds the
 * GaugesAdapter list and the header. Tapping a gauge field makes it editable unless the order is
 * assigned to a pool. Losing focus or pressing Done parses the text and saves it only when it
 * differs from the adapter's stored value. Back and submenu navigation first save the focused
 * field and stay on this screen when that save fails or the text is not numeric.
 */
using System;
using System.Globalization;
using System.Runtime;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Mellatra.Core;
using System.Threading.Tasks;
using Android.Content.PM;
using System.Linq;
using Mellatra.Employees.Api.Models;

namespace Mellatra.Android
{
    /// <summary>
    /// SingleTask launch means an intent for this activity reuses a running instance rather than
    /// stacking a new one.
    /// </summary>
    [Activity(Label = "PMGauges", ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = LaunchMode.SingleTask,  WindowSoftInputMode = SoftInput.AdjustPan)]
    public class PMGauges : PMMenu
	{        
        private ListView list;
        private GaugeReading gauges;
        private WorkOrderPm pm;

        protected LinearLayout headerCell;
        protected LinearLayout rootView;

        protected override void OnCreate(Bundle bundle)
        {
            // type and contentLayout are set before base.OnCreate runs; PMMenu reads type to skip
            // reopening this screen and to choose the back target.
            type = MenuType.Gauges;
            contentLayout = Resource.Layout.PMGauges;
            base.OnCreate(bundle);
            SetHeaderTitle(AppGlobal.Resources.GetString("Gauges", new string[] { }).ToUpper());
            SetHeaderBackgroundColor(Resource.Color.dark_blue);
            // 7 is the id of the Gauges entry in PMMenu.LoadMenuContent.
            SetDefaultMenuItem(7);
            list = FindViewById<ListView>(Resource.Id.Gauge_list);
            rootView = FindViewById<LinearLayout>(Resource.Id.rootView);
            headerCell = rootView.FindViewById<LinearLayout>(Resource.Id.cellHeader);            
            View noData = GlobalHelper.GetNoDataView(this, AppGlobal.Resources.GetString("no_gauges", new string[] { }));
            noData.FindViewById<TextView>(Resource.Id.noDataText).SetTextColor(global::Android.Graphics.Color.Black);
            list.EmptyView = noData;
            // The empty view is added to the layout so the ListView has a visible view to show
            // when the adapter has no rows.
            rootView.AddView(list.EmptyView);
            GetData();
        }

        protected override void OnResume()
        {
            ScreenName = "PM Gauges";
            base.OnResume();
            SetHeaderBackgroundColor(Resource.Color.dark_blue);
        }
		
		/// <summary>
		/// async void lets the pending save be awaited; base navigation runs only after it reports
		/// success or when nothing has focus.
		/// </summary>
		public override async void OnBackPressed()
		{
			var saveSuccessful = true;
			GlobalHelper.HideKeyboard(this);
			if (CurrentFocus != null) 
			{
				// A false result covers non-numeric text and a failed save the user has dismissed,
				// so the user stays on the screen to correct it.
				saveSuccessful = await SaveGaugeOnExitAsync();
			}
			
			if (saveSuccessful)
			{
				base.OnBackPressed();
			}
		}

		/// <summary>
		/// Needs pm to be loaded, so it is only called from the GetData callback. headerCell and
		/// detailContainer are found by the same id, so both refer to the same view.
		/// </summary>
		protected void UpdateHeaderCell()
        {
            TextView headerText = headerCell.FindViewById<TextView>(Resource.Id.headerText);
            headerText.SetBackgroundResource(Resource.Color.dark_blue);
            
            View detailContainer = rootView.FindViewById(Resource.Id.cellHeader);
			GlobalHelper.ShowWODetail(this, detailContainer, pm);
            detailContainer.SetBackgroundResource(Resource.Drawable.btn_onlyRight);
        }        

		/// <summary>
		/// Same save-before-leaving rule as OnBackPressed, applied to switching PM screens from the
		/// submenu.
		/// </summary>
		public override async void OnSubmenuClick(object sender, EventArgs e)
		{
			var saveSuccessful = true;
			GlobalHelper.HideKeyboard(this);
			if (CurrentFocus != null) 
			{
				saveSuccessful = await SaveGaugeOnExitAsync();
			}
			
			if (saveSuccessful)
			{
				base.OnSubmenuClick(sender, e);
			}
		}

        /// <summary>
        /// The callback runs once the work order is loaded; pm must be set before GenerateList and
        /// UpdateHeaderCell, because both rely on it.
        /// </summary>
        protected void GetData()
        {
            UiHelper.DataBindAsync(this, Data.PmWorkOrders.GetByID(base.WorkOrderID, new System.Threading.CancellationToken()),
                x =>
                {
                    this.pm = x;
                    GenerateList();
                    UpdateHeaderCell();
                });
        }

        protected void GenerateList()
        {
            GaugesAdapter customAdapter = new GaugesAdapter(this, WorkOrderID);

            // Removing before adding keeps one subscription to the handler even if this runs
            // again.
            customAdapter.ItemSelectEvent -= OnListItemClick;
            customAdapter.ItemSelectEvent += OnListItemClick; 
            list.Adapter = customAdapter;
        }
        
        /// <summary>
        /// Subscribed only after RequestFocus in OnListItemClick, so its first call is normally the
        /// field losing focus. HandleEditorAction also calls it when Done is pressed.
        /// </summary>
        protected void OnEditFocusChange(object sender, EventArgs eventArgs)
        {
            EditText editText = sender as EditText;
            
            if(editText == null) 
            {
               return;
            }
            
            View relative = editText.Parent as View;
            // The row's hidden gaugePos text holds the adapter position that links the field to
            // its reading.
            int position = Convert.ToInt32(relative.FindViewById<TextView>(Resource.Id.gaugePos).Text);

            decimal decimalValue;
            // Commas become dots before an invariant-culture parse, so "3,5" and "3.5" both give
            // 3.5.
            bool isNumber = decimal.TryParse(editText.Text.Replace(',', '.'), NumberStyles.Any, CultureInfo.InvariantCulture, out decimalValue);  
            //is text different?
            if (Convert.ToString(((GaugesAdapter)list.Adapter).GetItemAt(position).Value) != editText.Text)
            {
                // The text differs from the stored value here; an empty field is saved as null to
                // clear the reading.
                if (editText.Text != string.Empty)
                {    
                    if (isNumber)
                    {            
                        SaveGaugesData(relative.Id, decimalValue, relative.FindViewById<FadeImageView>(Resource.Id.gaugesSaved), position, editText);
                    }
                    else
                    {
                        Toast.MakeText(this, AppGlobal.Resources.GetString("gauges_non_numeric_value", new string[] { }), ToastLength.Short).Show();
                        // Invalid text is cleared and nothing is saved, so the stored value stays
                        // as it was.
                        editText.Text = "";
                    }
                }
                else
                {
                    SaveGaugesData(relative.Id, null, relative.FindViewById<FadeImageView>(Resource.Id.gaugesSaved), position, editText);
                }
            }
            
            // Editing is switched off again, so the next tap has to go through OnListItemClick to
            // re-enable the field.
            editText.FocusChange -= OnEditFocusChange;
            editText.Focusable = false;
            editText.FocusableInTouchMode = false;
        }

        /// <summary>
        /// The row view's Id is used as the GaugeReading ID. The adapter copy changes only after a
        /// valid result, so later comparisons see the saved value.
        /// </summary>
        protected void SaveGaugesData(int id, decimal? value, FadeImageView v, int position, EditText editText)
        {
            gauges = new GaugeReading();
            gauges.ID = id;
            gauges.Value = value;
            UiHelper.DataBindAsync(this, Data.GaugeReadings.Update(gauges),
                x =>
                {
                    if(x.IsValid) {
                        ((GaugesAdapter)list.Adapter).UpdateDataAfterSave(position, value);
                    } else {
                        // On failure the error is shown and its callback clears the field.
                        GlobalHelper.NotifyGeneralError (this, x, () => {editText.Text = string.Empty;});
                    }
                });
        }

        /// <summary>
        /// Taps on the row layout itself are ignored; only the gauge EditText starts editing.
        /// </summary>
        protected void OnListItemClick(object sender, EventArgs eventArgs)
        {
            if (sender is RelativeLayout)
            {
                return;
            }
            
            EditText gaugeEdit = sender as EditText;
            
            // Readings of a pool-assigned work order stay read-only.
            if(pm.IsAssignedToPool)
            {
                gaugeEdit.Focusable = false;
                gaugeEdit.FocusableInTouchMode = false;
            }
            else
            {
                gaugeEdit.Focusable = true;
                gaugeEdit.FocusableInTouchMode = true;
                gaugeEdit.RequestFocus();
                GlobalHelper.ShowKeyboard(this);
                // The cursor is placed after the existing text so the user can append to or delete
                // the current reading.
                gaugeEdit.SetSelection(gaugeEdit.Length());
            
                // Both handlers are removed before being added, so repeated taps do not stack
                // subscriptions.
                gaugeEdit.EditorAction -= HandleEditorAction;
                gaugeEdit.EditorAction += HandleEditorAction;
                
                gaugeEdit.FocusChange -= OnEditFocusChange;
                gaugeEdit.FocusChange += OnEditFocusChange;
            }
            
        }
        
        override protected void OnPause()
        {
            GlobalHelper.HideKeyboard (this);
            base.OnPause ();
        }
        
        private void HandleEditorAction(object sender, TextView.EditorActionEventArgs e)
        {
            // Done runs the same compare-and-save path as losing focus.
            if(e.ActionId == global::Android.Views.InputMethods.ImeAction.Done)
            {
                GlobalHelper.HideKeyboard (this);
                OnEditFocusChange(sender, e);
                e.Handled = true;
            }
            e.Handled = false;
        }
        
        protected void ShowSavedImage(FadeImageView img)
        {
            if(img != null)
            {
                img.Visibility = ViewStates.Visible;
            }
            else
            {
                System.Console.WriteLine("Item is null, and therefore no image!");
            }
            
        }

        /// <summary>
        /// Returns true when no EditText has focus or its text matches the stored value. Example:
        /// stored 12.5 and text "12.5" compare equal, so nothing is saved and the result is true.
        /// </summary>
        private async Task<bool> SaveGaugeOnExitAsync()
        {
            EditText editText = CurrentFocus as EditText;
            if(editText == null) 
            {
                return true;
            }

            View relative = (View)editText.Parent;
            int position = Convert.ToInt32(relative.FindViewById<TextView>(Resource.Id.gaugePos).Text);

            decimal decimalValue;
            bool isNumber = decimal.TryParse(editText.Text.Replace(',', '.'), NumberStyles.Any, CultureInfo.InvariantCulture, out decimalValue);  
            
            //is text different?
            if (Convert.ToString(((GaugesAdapter)list.Adapter).GetItemAt(position).Value) != editText.Text)
            {
                // Empty text is let through and saved as null, because isNumber is false for "".
                if (!string.IsNullOrEmpty(editText.Text) && !isNumber)
                {    
                    Toast.MakeText(this, AppGlobal.Resources.GetString("gauges_non_numeric_value", new string[] { }), ToastLength.Short).Show();
                    editText.Text = "";
                    return false;
                }

                //save gauge
                var gauge = new GaugeReading() { ID = relative.Id, Value = isNumber ? decimalValue : (decimal?)null };
                var saveResult = await Data.GaugeReadings.Update(gauge);
                if (saveResult.IsValid) //saved
                {
                    ((GaugesAdapter)list.Adapter).UpdateDataAfterSave(position, gauge.Value);
                    return true;
                }

                //show error
                var tcs = new System.Threading.Tasks.TaskCompletionSource<bool>();
                GlobalHelper.NotifyGeneralError(this, saveResult, () => 
                {
                    editText.Text = string.Empty;
                    tcs.TrySetResult(false);
                });
                await tcs.Task;
                return tcs.Task.Result;
            
            }

            return true;
        }
    }
}
