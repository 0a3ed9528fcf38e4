/*
 * Android list adapter that shows directory search results (contacts, employees, tenants or
 * vendors) as cards, picking fields by the SearchType passed in. The owning screen pushes a result
 * array through UpdateData, which marks the data ready and triggers a redraw. GetView then
 * inflates a card or reuses one, fills it in LoadDirectoryItem, and sets the card's view Id to the
 * record's ID. A card click copies that Id into SelectedItemID and raises ItemSelectEvent, so
 * subscribers find the chosen record by reading the sender view's Id.
 */
using System;
using System.Collections.Generic;
using Android.Views;
using Mellatra.Core.ViewModels.SearchViews;
using Mellatra.Core;
using Mellatra.Employees.Api.Models;
using Android.Widget;
using Android.Content;

namespace Mellatra.Android.Activities.Search
{
    #region Directory List Adapter
    public class DirectoryListAdapter<T> : global::Android.Widget.BaseAdapter<T> where T : class, new()
    {
        /// <summary>
        /// The screen used as the Android context for inflating cards and creating placeholder
        /// views.
        /// </summary>
        private ScreenBase context;
        /// <summary>
        /// Current result array; it is null until the first UpdateData, and Count reports 0 while
        /// it is null.
        /// </summary>
        private T[] jobs;
        /// <summary>
        /// Chooses which model cast and which fields LoadDirectoryItem uses; T must be the model
        /// type that matches it.
        /// </summary>
        private SearchType _type;
        /// <summary>
        /// Stays false until UpdateData runs; while it is false GetView returns an empty
        /// placeholder layout.
        /// </summary>
        private bool isDataReady = false;

        public const int maxItemPerPage = 250;

        public event EventHandler ItemSelectEvent;
        public int totalCount
        {
            get;
            private set;
        }

        /// <summary>
        /// ID of the last clicked record, taken from the clicked card's view Id.
        /// </summary>
        public int SelectedItemID
        {
            get;
            private set;
        }

        public DirectoryListAdapter(ScreenBase act, SearchType dataType)
        {
            this.context = act;
            _type = dataType;
            this.totalCount = 0;
        }

        public override int Count
        {
            get
            {
                if (jobs != null)
                {
                    return jobs.Length;
                }
                return 0;
            }
        }

        /// <summary>
        /// Row IDs are list positions, not record IDs; record IDs travel in each card view's Id
        /// instead.
        /// </summary>
        public override long GetItemId(int position)
        {
            return position;
        }

        /// <summary>
        /// Always returns null; callers get typed items through the indexer instead.
        /// </summary>
        public override Java.Lang.Object GetItem(int position)
        {
            return null;
        }
        public override T this[int position]
        {
            get { return jobs[position]; }
        }
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // .. if data is not yet ready to display.
            if (isDataReady == false)
            {
                return new LinearLayout(context);
            }

            DirectoryListViewHolder holder;

            // A recycled view is reused only if its Tag carries a holder; otherwise a fresh card
            // is inflated.
            if (convertView != null && convertView.Tag != null)
            {
                holder = (DirectoryListViewHolder)convertView.Tag;
            }
            else
            {
                convertView = context.LayoutInflater.Inflate(Resource.Layout.directory_list_card, parent, false);
                holder = new DirectoryListViewHolder(convertView);

                convertView.Clickable = true;
                convertView.Focusable = false;

                // Removing before adding keeps OnItemSelected attached at most once per card view;
                // recycled cards skip this branch and keep their single handler.
                convertView.Click -= OnItemSelected;
                convertView.Click += OnItemSelected;

                convertView.Tag = holder;
            }

            // Binding runs on every call, so a recycled card gets the new position's text,
            // visibility and Id.
            LoadDirectoryItem(holder, convertView, jobs[position]);
            return convertView;
        }

        private void OnItemSelected(object sender, EventArgs e)
        {
            // LoadDirectoryItem set the card's Id to the record ID, so this is the record ID, not
            // the list position.
            SelectedItemID = (sender as View).Id;
            if (ItemSelectEvent != null)
            {
                ItemSelectEvent(sender, e);
            }
        }

        /// <summary>
        /// Replaces the whole array rather than appending to it; passing null empties the list but
        /// still marks the data ready.
        /// </summary>
        public void UpdateData(T[] data)
        {
            jobs = data;
            isDataReady = true;
            this.NotifyDataSetChanged();
        }

        /// <summary>
        /// Each case casts dt with as, so T must be the model type for _type or the cast yields
        /// null. The detail line shows only when there is something to add; when it is hidden, the
        /// title is centered vertically. Any other SearchType leaves the holder as it was.
        /// </summary>
        protected void LoadDirectoryItem(DirectoryListViewHolder holder, View view, T dt)
        {
            switch (_type)
            {
                case SearchType.Directory_Contacts:
                    Contact contact = dt as Contact;
                    holder.SearchText.Text = contact.Name;
                    if (contact.TenantName != String.Empty)
                    {
                        holder.SearchDetail.Visibility = ViewStates.Visible;
                        holder.SearchDetail.Text = contact.TenantName;
                    }
                    else
                    {
                        holder.SearchDetail.Visibility = ViewStates.Gone;
                        holder.SearchText.Gravity = global::Android.Views.GravityFlags.CenterVertical;
                    }
                    view.Id = contact.ID;
                    break;
                case SearchType.Directory_Employees:
                    EmployeeDirectoryView employee = dt as EmployeeDirectoryView;
                    holder.SearchText.Text = employee.Name;
                    holder.SearchDetail.Visibility = ViewStates.Gone;
                    holder.SearchText.Gravity = global::Android.Views.GravityFlags.CenterVertical;
                    view.Id = employee.ID;
                    break;
                case SearchType.Directory_Tenants:
                    Tenant tenant = dt as Tenant;
                    holder.SearchText.Text = tenant.Name;
                    // A tenant with more than one property shows a count: a PropertyCount of 3
                    // gives "(3 " plus the lowercased Locations string plus ")". A count of 0 or 1
                    // hides the detail line.
                    if (tenant.PropertyCount > 1)
                    {
                        holder.SearchDetail.Visibility = ViewStates.Visible;
                        holder.SearchDetail.Text = "(" + tenant.PropertyCount.ToString() + " " + AppGlobal.Resources.GetString("Locations").ToLower() + ")";
                    }
                    else
                    {
                        holder.SearchText.Gravity = global::Android.Views.GravityFlags.CenterVertical;
                        holder.SearchDetail.Visibility = ViewStates.Gone;
                    }
                    view.Id = tenant.ID;
                    break;
                case SearchType.Directory_Vendors:
                    Vendor vendor = dt as Vendor;
                    holder.SearchText.Text = vendor.Name;
                    // The vendor type appears only when it is non-empty and the user's
                    // ShowVendorCoiSection flag is on, the same flag VendorDetail uses for its
                    // subtitle.
                    if (vendor.VendorTypeName != String.Empty && AppGlobal.User.ShowVendorCoiSection)
                    {
                        holder.SearchDetail.Visibility = ViewStates.Visible;
                        holder.SearchDetail.Text = vendor.VendorTypeName;
                    }
                    else
                    {
                        holder.SearchText.Gravity = global::Android.Views.GravityFlags.CenterVertical;
                        holder.SearchDetail.Visibility = ViewStates.Gone;
                    }
                    view.Id = vendor.ID;
                    break;
                default:
                    return;
            }
        }
    }
    #endregion
}
