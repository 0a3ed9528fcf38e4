/*
 * Feeds a list of items into Android list views through one row layout, reusing row views and
 * their holders. DataBind snapshots the items and asks the list to redraw, and the list then calls
 * GetView for each visible row. GetView inflates a row and builds its holder only when no recycled
 * view is offered. It stamps the row's position into the view's Id and calls the binder. A tap on
 * a row reads that Id back to find the item and raises ItemSelected.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Mellatra.Android.Adapters
{
    /// <summary>
    /// Derives from Java.Lang.Object so an instance can be stored in a View's Tag and found again
    /// when the row view is recycled.
    /// </summary>
    public abstract class MellatraViewHolder : Java.Lang.Object
    {
        /// <summary>
        /// Called once for each newly inflated row view, before the holder is stored in the view's
        /// Tag.
        /// </summary>
        public abstract void BindView(View view);
    }

    public class MellatraAdapter<TViewHolder, T> : BaseAdapter, View.IOnClickListener
        where TViewHolder : MellatraViewHolder, new()
    {
        /// <summary>
        /// Stays null when one of the protected constructors is used, and then binding does nothing
        /// unless OnBindItemView is overridden.
        /// </summary>
        private readonly Action<TViewHolder, T> viewBinder;

        public IList<T> Data { get; private set; }
        protected Context Context { get; private set; }
        protected LayoutInflater LayoutInflater { get; private set; }
        /// <summary>
        /// Layout resource inflated for every new row; GetItemViewType also returns it.
        /// </summary>
        protected int ItemResourceViewID { get; set; }

        public event EventHandler<MellatraItemSelectedEventArgs<T>> ItemSelected;

        protected MellatraAdapter(Context context)
        {
            Context = context;
            LayoutInflater = (LayoutInflater)context.GetSystemService(global::Android.Content.Context.LayoutInflaterService);
        }

        protected MellatraAdapter(Context context, int itemResourceViewID) : this(context)
        {
            this.ItemResourceViewID = itemResourceViewID;
        }

        public MellatraAdapter(Context context, int itemResourceViewID, Action<TViewHolder, T> viewBinder) : this(context, itemResourceViewID)
        {
            this.viewBinder = viewBinder;
        }

        /// <summary>
        /// ToList takes a snapshot, so later changes to the source sequence show only after
        /// DataBind is called again.
        /// </summary>
        public void DataBind(IEnumerable<T> data)
        {
            Data = data.ToList();
            NotifyDataSetChanged();
        }

        protected virtual void OnBindItemView(TViewHolder viewHolder, T item, int position)
        {
            this.viewBinder?.Invoke(viewHolder, item);
        }

        protected virtual TViewHolder CreateViewHolder(View view)
        {
            TViewHolder viewHolder = new TViewHolder();
            viewHolder.BindView(view);
            return viewHolder;
        }

        protected virtual void OnItemSelected(MellatraItemSelectedEventArgs<T> args)
        {
            ItemSelected?.Invoke(this, args);
        }

        protected virtual View InflateItemView(int position, ViewGroup parent, T item)
        {
            return LayoutInflater.Inflate(ItemResourceViewID, null); ;
        }

        /// <summary>
        /// Reports 0 until the first DataBind, so GetView is not asked for rows while Data is still
        /// null.
        /// </summary>
        public override int Count =>Data?.Count ?? 0;

        public override Java.Lang.Object GetItem(int position) { return null; }
        public override long GetItemId(int position) { return position; }
        public override int GetItemViewType(int position) { return ItemResourceViewID; }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            TViewHolder viewHolder = null;

            T item = Data[position];

            if (convertView != null)
            {
                // A recycled view already carries the holder set on it when it was first inflated.
                viewHolder = (TViewHolder)convertView.Tag;
            }
            else
            {
                convertView = InflateItemView(position, parent, item);
                viewHolder = CreateViewHolder(convertView);
                convertView.Tag = viewHolder;
                // The row is made clickable but not focusable, so a tap reaches this adapter's
                // OnClick.
                convertView.Clickable = true;
                convertView.Focusable = false;
                convertView.FocusableInTouchMode = false;
                convertView.SetOnClickListener(this);
            }

            // Recycled views move between positions, so the Id is written again on every bind; a
            // view first shown at row 3 and reused for row 10 gets Id 10.
            convertView.Id = position;

            OnBindItemView(viewHolder, item, position);

            return convertView;
        }

        public void OnClick(View v)
        {
            // The Id written in GetView is used as the index into Data.
            T item = Data[v.Id];
            OnItemSelected(new MellatraItemSelectedEventArgs<T>(v, item));
        }
    }

    public class MellatraItemSelectedEventArgs<T> : EventArgs
    {
        public T Item
        {
            get;
            private set;
        }

        public View View
        {
            get;
            private set;
        }

        public MellatraItemSelectedEventArgs(View view, T item)
        {
            View = view;
            Item = item;
        }
    }
}
