/*
 * Caches the description TextView of one equipment reference row, so an adapter can reach it
 * through the row's Tag without looking it up again on each bind.
 */
namespace Mellatra.Android.Activities.PM.Adapters
{
    using global::Android.Content;
    using global::Android.Views;
    using global::Android.Widget;
    using System;
    using Mellatra.Core;
    using Mellatra.Employees.Api.Models;
    using global::Android.Text.Util;

    public class EquipmentReferenceViewHolder : Java.Lang.Object
    {
       

        public TextView Description { get; set; }

        public EquipmentReferenceViewHolder(View view)
        {
            Description = view.FindViewById<TextView>(Resource.Id.description);
            
        }
    }

}
