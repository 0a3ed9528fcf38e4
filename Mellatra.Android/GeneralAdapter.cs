using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace Mellatra.Android
{
    /// <summary>
    /// A list adapter over the rows that GetDataTask loads (for the work order or other owner wID), loaded when
    /// the adapter is created and again on Refresh(true). Each row is inflated from layoutID (one layout per view
    /// type) and filled by LoadView; a tap on a row records its id in SelectedItemID and raises ItemSelectEvent.
    /// </summary>
    public abstract class GeneralAdapter<T> : BaseAdapter<T>, IGeneralAdapter<T>
    {
        protected T[] jobs;
        protected Context context;
        protected bool isDataReady;
        protected int wID;
        protected int[] layoutID;
        protected bool showLoading;

        public event EventHandler ItemSelectEvent;

        public int SelectedItemID { get; protected set; }

        protected GeneralAdapter(Context act, int workID, int LayoutID = 0, int[] laID = null, bool showLoading = false)
        {
            context = act;
            wID = workID;
            // laID, when given, holds one layout per view type. Otherwise a single type uses
            // LayoutID. ViewTypeCount is the array's length.
            layoutID = laID ?? new[] { LayoutID };
            this.showLoading = showLoading;
            SelectedItemID = -1;
            // This runs inside the base constructor, before a subclass constructor body.
            // GetDataTask may rely only on state set above, such as wID.
            GenerateList();
        }

        protected abstract Task<IEnumerable<T>> GetDataTask();

        protected virtual void GenerateList()
        {
            isDataReady = false;
            // context must be an Activity for the cast. Until the callback runs, isDataReady stays
            // false and GetView returns loading rows. A null result becomes an empty array.
            UiHelper.DataBindAsync((Activity)context, GetDataTask(), x =>
            {
                jobs = x == null ? new T[0] : x.ToArray();
                isDataReady = true;
                NotifyDataSetChanged();
            }, showLoading);
        }

        public virtual void Refresh(bool reload)
        {
            if (reload)
                GenerateList();
            else
                NotifyDataSetChanged();
        }

        public override int Count
        {
            // 0 before the first load finishes.
            get { return jobs == null ? 0 : jobs.Length; }
        }

        public override T this[int position]
        {
            get { return jobs[position]; }
        }

        public override long GetItemId(int position)
        {
            // The item id is the position. The row's own id is set on its view by LoadView.
            return position;
        }

        public override int ViewTypeCount
        {
            get { return layoutID.Length; }
        }

        public T GetItemAt(int position)
        {
            return jobs[position];
        }

        public int GetSelectedID()
        {
            return SelectedItemID;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            if (!isDataReady)
            {
                return new LoadingRow(context);
            }

            View item = convertView;
            // Loading rows are never reused for data. A fresh row is inflated, and OnItemClick is
            // attached only here, once per inflated view.
            if (item == null || item is LoadingRow)
            {
                // BaseAdapter returns view type 0 unless GetItemViewType is overridden. A subclass
                // with several layouts must override it to index layoutID.
                item = LayoutInflater.From(context).Inflate(layoutID[GetItemViewType(position)], parent, false);
                item.Clickable = true;
                item.Click += OnItemClick;
            }

            return LoadView(item, jobs[position], position);
        }

        protected virtual View LoadView(View item, T dt, int pos)
        {
            return item;
        }

        protected virtual void OnItemClick(object sender, EventArgs e)
        {
            // Takes the tapped view's Id, which LoadView may set. SelectedItemID stays -1 until
            // the first tap.
            SelectedItemID = ((View)sender).Id;
            ItemSelectEvent?.Invoke(sender, e);
        }

        /// <summary>
        /// The empty row shown while the data loads.
        /// </summary>
        private sealed class LoadingRow : LinearLayout
        {
            public LoadingRow(Context context) : base(context)
            {
            }
        }
    }
}
