// Stand-in for Mono.Android (Xamarin.Android): Android.Widget adapters (BaseAdapter, BaseAdapter<T>, ArrayAdapter, ArrayAdapter<T>).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Database;
using Android.Runtime;
using Android.Views;

namespace Android.Widget
{
	public interface IAdapter : IJavaObject
	{
		int Count { get; }
		bool IsEmpty { get; }
		Java.Lang.Object GetItem(int position);
		long GetItemId(int position);
		int GetItemViewType(int position);
		View GetView(int position, View convertView, ViewGroup parent);
		void RegisterDataSetObserver(DataSetObserver observer);
		void UnregisterDataSetObserver(DataSetObserver observer);
	}

	public interface IListAdapter : IAdapter
	{
		bool IsEnabled(int position);
	}

	public interface ISpinnerAdapter : IAdapter
	{
		View GetDropDownView(int position, View convertView, ViewGroup parent);
	}

	/// <summary>Adapter base: keeps its observers and tells them when the data changes.</summary>
	public abstract class BaseAdapter : Java.Lang.Object, IListAdapter, ISpinnerAdapter
	{
		private readonly List<DataSetObserver> observers = new List<DataSetObserver>();

		protected BaseAdapter()
		{
		}

		public abstract int Count { get; }

		public abstract Java.Lang.Object GetItem(int position);

		public abstract long GetItemId(int position);

		public abstract View GetView(int position, View convertView, ViewGroup parent);

		public virtual bool IsEmpty => Count == 0;

		public virtual int ViewTypeCount => 1;

		public virtual int GetItemViewType(int position) => 0;

		public virtual bool AreAllItemsEnabled() => true;

		public virtual bool IsEnabled(int position) => true;

		public virtual View GetDropDownView(int position, View convertView, ViewGroup parent) => GetView(position, convertView, parent);

		public virtual void RegisterDataSetObserver(DataSetObserver observer)
		{
			// Null and already-registered observers are silently ignored here, unlike Android,
			// whose DataSetObservable throws for a null observer and for one registered twice.
			if (observer != null && !observers.Contains(observer))
				observers.Add(observer);
		}

		/// <summary>
		/// An observer that was never registered is ignored here, unlike Android, which throws when
		/// asked to unregister it.
		/// </summary>
		public virtual void UnregisterDataSetObserver(DataSetObserver observer) => observers.Remove(observer);

		public virtual void NotifyDataSetChanged()
		{
			foreach (var o in observers.ToArray())
				o.OnChanged();
		}
	}

	public abstract class BaseAdapter<T> : BaseAdapter
	{
		protected BaseAdapter()
		{
		}

		public abstract T this[int position] { get; }

		public override Java.Lang.Object GetItem(int position) => Java.Lang.Object.Wrap(this[position]);
	}

	/// <summary>Shows items as text: each row is the layout given, its text view showing item.ToString().</summary>
	public class ArrayAdapter : BaseAdapter
	{
		private readonly IList items;
		private readonly int resource;
		private readonly int textViewResourceId;
		private int dropDownResource;

		public ArrayAdapter(Context context, int resource, IList objects) : this(context, resource, 0, objects)
		{
		}

		public ArrayAdapter(Context context, int resource, int textViewResourceId, IList objects)
		{
			Context = context;
			this.resource = resource;
			dropDownResource = resource;
			this.textViewResourceId = textViewResourceId;
			items = objects ?? new List<object>();
		}

		public Context Context { get; }

		public bool NotifyOnChange { get; set; } = true;

		public override int Count => items.Count;

		internal object RawItem(int position) => items[position];

		public override Java.Lang.Object GetItem(int position) => Java.Lang.Object.Wrap(items[position]);

		public override long GetItemId(int position) => position;

		public void Clear()
		{
			items.Clear();
			Changed();
		}

		private void Changed()
		{
			if (NotifyOnChange)
				NotifyDataSetChanged();
		}

		public override void NotifyDataSetChanged()
		{
			base.NotifyDataSetChanged();
			NotifyOnChange = true;
		}

		public void SetDropDownViewResource(int resource) => dropDownResource = resource;

		public override View GetView(int position, View convertView, ViewGroup parent) => Row(position, convertView, parent, resource);

		public override View GetDropDownView(int position, View convertView, ViewGroup parent) => Row(position, convertView, parent, dropDownResource);

		private View Row(int position, View convertView, ViewGroup parent, int layout)
		{
			var view = convertView ?? LayoutInflater.From(Context).Inflate(layout, parent, false);
			var text = textViewResourceId == 0 ? view as TextView : view.FindViewById<TextView>(textViewResourceId);
			if (text == null)
				throw new InvalidOperationException("ArrayAdapter requires the resource ID to be a TextView");
			var item = items[position];
			// A null item shows as empty text here, unlike Android's ArrayAdapter, which calls
			// toString on the item and so fails on null.
			text.Text = item is Java.Lang.ICharSequence cs ? cs.ToString() : item?.ToString() ?? string.Empty;
			return view;
		}
	}

	public class ArrayAdapter<T> : ArrayAdapter
	{
		public ArrayAdapter(Context context, int resource, IList<T> objects) : base(context, resource, 0, AsList(objects))
		{
		}

		public ArrayAdapter(Context context, int resource, int textViewResourceId, IList<T> objects) : base(context, resource, textViewResourceId, AsList(objects))
		{
		}

		private static IList AsList(IList<T> objects) => objects == null ? new List<T>() : objects as IList ?? new List<T>(objects);

		public new T GetItem(int position) => (T)RawItem(position);
	}
}
