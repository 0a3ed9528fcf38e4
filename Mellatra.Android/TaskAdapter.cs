/*
 * Binds a work order's PM tasks, loaded by work order id, to rows that show the description and a
 * clock button coloured by completion state. Each row and the button's parent carry the task id. A
 * clock tap reads that id into SelectedItemID and then raises ClockSelectEvent.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using Mellatra.Core;
using static Mellatra.Core.Data;
using Mellatra.Core.ViewModels;
using Mellatra.Employees.Api.Models;
using Color = Android.Graphics.Color;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Mellatra.Android
{
    class TaskAdapter : GeneralAdapter<PmTask>
    {
        
        /// <summary>
        /// Raised after SelectedItemID is set, so handlers can read which task's clock was tapped.
        /// </summary>
        public event System.EventHandler ClockSelectEvent;
        public TaskAdapter(Context act, int workID, int LayoutID = 0, int[] laID = null)
            : base(act, workID, Resource.Layout.pm_tasks_item)
        {

        }

        protected override Task<IEnumerable<PmTask>> GetDataTask()
        {
            return PmTasks.GetByWorkOrder(wID);
        }

        protected override View LoadView(View item, PmTask dt, int pos)
        {
            item.FindViewById<TextView>(Resource.Id.clockImg).Visibility = ViewStates.Visible;
            item.FindViewById<TextView>(Resource.Id.clockImg).Text = dt.Description;

            var clockButton = item.FindViewById<ImageView>(Resource.Id.clockButton);

            // Completed tasks get a green background and partly completed ones a yellow one, with
            // any filter left from a recycled row cleared. All other tasks get a light grey
            // background with a light grey filter.
            if (dt.IsCompleted())
            {
                clockButton.SetBackgroundColor(Color.Rgb(174, 205, 54));
                clockButton.ClearColorFilter();
            }
            else if (dt.IsNotFullyCompleted())
            {
                clockButton.SetBackgroundColor(Color.Rgb(235, 202, 35));
                clockButton.ClearColorFilter();
            }
            else
            {
                Color YellowC = Color.Rgb(241, 241, 241);
                clockButton.SetBackgroundColor(YellowC);
                clockButton.SetColorFilter(Color.LightGray);
            }

            // Removing the handler before adding it keeps a recycled row from gathering one extra
            // handler per reuse.
            clockButton.Click -= OnClockClicked;
            clockButton.Click += OnClockClicked;


            ((RelativeLayout)clockButton.Parent).Id = dt.ID;
            item.Id = dt.ID;
            return item;
        }

        protected void OnClockClicked(object sender, EventArgs e)
        {
            SelectedItemID = ((View)((View)sender).Parent).Id;
            ClockSelectEvent?.Invoke(sender, e);
        }
    }
}
