/*
 * Caches a directory row's two text views, looked up once from the row, so later updates skip
 * repeated FindViewById calls.
 */
using Android.Views;
using Android.Widget;
using Mellatra.Core;
using static Mellatra.Core.Data;
using Mellatra.Employees.Api.Models;

namespace Mellatra.Android.Activities.Search
{
    /// <summary>
    /// Derives from Java.Lang.Object, so it can go where Android expects a Java object, such as a
    /// view tag.
    /// </summary>
    public class DirectoryListViewHolder : Java.Lang.Object
    {
        public TextView SearchText { get; set; }
        public TextView SearchDetail { get; set; }

        public DirectoryListViewHolder(View view)
        {
            SearchText = view.FindViewById<TextView>(Resource.Id.SearchText);
            SearchDetail = view.FindViewById<TextView>(Resource.Id.SearchDetail);
        }
    }
}
