// Stand-in for MvvmCross 3 (Cirrious) Droid: bound lists (MvxListView, MvxSpinner, their adapter and bound rows).
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;

namespace Cirrious.MvvmCross.Binding.Droid.Views
{
	public interface IMvxAdapter : IListAdapter, ISpinnerAdapter
	{
		IEnumerable ItemsSource { get; set; }
		int ItemTemplateId { get; set; }
		int DropDownItemTemplateId { get; set; }
		object GetRawItem(int position);
		int GetPosition(object item);
	}

	/// <summary>Reads the MvxItemTemplate / MvxDropDownItemTemplate layout references of a list element.</summary>
	public static class MvxAttributeHelpers
	{
		public static int ReadTemplateId(IAttributeSet attrs, string name)
		{
			// Only an attribute with no namespace is read here, as a resource reference. MvvmCross
			// instead reads the template through its styleable attributes, written in the app's
			// own namespace, as in local:MvxItemTemplate.
			return attrs == null ? 0 : attrs.GetAttributeResourceValue(null, name, 0);
		}
	}

	/// <summary>
	/// Rows for the items of ItemsSource: each row is the item template inflated with bindings whose
	/// DataContext is the item (a plain text row showing item.ToString() when there is no template).
	/// A collection that raises CollectionChanged refreshes the rows.
	/// </summary>
	public class MvxAdapter : BaseAdapter, IMvxAdapter
	{
		private readonly Context _context;
		private readonly Handler _handler = new Handler(Looper.MainLooper);
		private IEnumerable _itemsSource;
		private List<object> _items = new List<object>();

		public MvxAdapter(Context context)
		{
			_context = context;
		}

		public int ItemTemplateId { get; set; }

		public int DropDownItemTemplateId { get; set; }

		public IEnumerable ItemsSource
		{
			get { return _itemsSource; }
			set
			{
				if (ReferenceEquals(_itemsSource, value))
					return;
				var oldCollection = _itemsSource as INotifyCollectionChanged;
				if (oldCollection != null)
					oldCollection.CollectionChanged -= OnCollectionChanged;
				_itemsSource = value;
				var newCollection = _itemsSource as INotifyCollectionChanged;
				if (newCollection != null)
					newCollection.CollectionChanged += OnCollectionChanged;
				NotifyDataSetChanged();
			}
		}

		private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			if (Looper.MyLooper() == Looper.MainLooper)
				NotifyDataSetChanged();
			else
				_handler.Post(NotifyDataSetChanged);
		}

		public override void NotifyDataSetChanged()
		{
			_items = _itemsSource == null ? new List<object>() : _itemsSource.Cast<object>().ToList();
			base.NotifyDataSetChanged();
		}

		public override int Count
		{
			get { return _items.Count; }
		}

		public object GetRawItem(int position)
		{
			return position >= 0 && position < _items.Count ? _items[position] : null;
		}

		public int GetPosition(object item)
		{
			for (var i = 0; i < _items.Count; i++)
			{
				if (Equals(_items[i], item))
					return i;
			}
			return -1;
		}

		public override Java.Lang.Object GetItem(int position)
		{
			return Java.Lang.Object.Wrap(GetRawItem(position));
		}

		public override long GetItemId(int position)
		{
			return position;
		}

		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			return GetBoundView(position, convertView, parent, ItemTemplateId);
		}

		public override View GetDropDownView(int position, View convertView, ViewGroup parent)
		{
			return GetBoundView(position, convertView, parent, DropDownItemTemplateId != 0 ? DropDownItemTemplateId : ItemTemplateId);
		}

		protected virtual View GetBoundView(int position, View convertView, ViewGroup parent, int templateId)
		{
			var item = GetRawItem(position);
			if (templateId == 0)
			{
				// A template-less row is a bare TextView here. MvvmCross inflates Android's
				// simple_list_item_1 layout for such rows and sets its text.
				var text = convertView as TextView ?? new TextView(_context);
				text.Text = item == null ? string.Empty : item.ToString();
				return text;
			}
			var row = convertView as MvxListItemView;
			if (row != null && row.TemplateId == templateId)
			{
				row.DataContext = item;
				return row;
			}
			return new MvxListItemView(_context, templateId, item);
		}
	}

	/// <summary>A list row: its template inflated with bindings to the row's item.</summary>
	public class MvxListItemView : FrameLayout, IMvxBindingContextOwner
	{
		public MvxListItemView(Context context, int templateId, object source)
			: base(context)
		{
			TemplateId = templateId;
			BindingContext = new MvxBindingContext(source);
			this.BindingInflate(templateId, this);
		}

		public int TemplateId { get; private set; }

		public IMvxBindingContext BindingContext { get; set; }

		public object DataContext
		{
			get { return BindingContext.DataContext; }
			set { BindingContext.DataContext = value; }
		}
	}

	/// <summary>
	/// A ListView bound through ItemsSource, with rows from MvxItemTemplate="@layout/x"; a row tap runs the
	/// ItemClick command with the row's item.
	/// </summary>
	public class MvxListView : ListView
	{
		public MvxListView(Context context, IAttributeSet attrs)
			: this(context, attrs, new MvxAdapter(context))
		{
		}

		public MvxListView(Context context, IAttributeSet attrs, IMvxAdapter adapter)
			: base(context, attrs)
		{
			adapter.ItemTemplateId = MvxAttributeHelpers.ReadTemplateId(attrs, "MvxItemTemplate");
			Adapter = adapter;
			base.ItemClick += OnItemClick;
		}

		public new IMvxAdapter Adapter
		{
			get { return base.Adapter as IMvxAdapter; }
			set
			{
				var existing = Adapter;
				if (existing != null && value != null && existing != value)
				{
					value.ItemsSource = existing.ItemsSource;
					if (value.ItemTemplateId == 0)
						value.ItemTemplateId = existing.ItemTemplateId;
				}
				base.Adapter = value;
			}
		}

		public IEnumerable ItemsSource
		{
			get { return Adapter == null ? null : Adapter.ItemsSource; }
			set { Adapter.ItemsSource = value; }
		}

		public new ICommand ItemClick { get; set; }

		private void OnItemClick(object sender, AdapterView.ItemClickEventArgs e)
		{
			var command = ItemClick;
			if (command == null || Adapter == null)
				return;
			var item = Adapter.GetRawItem(e.Position);
			if (command.CanExecute(item))
				command.Execute(item);
		}
	}

	/// <summary>A Spinner bound through ItemsSource (rows from MvxItemTemplate / MvxDropDownItemTemplate).</summary>
	public class MvxSpinner : Spinner
	{
		public MvxSpinner(Context context, IAttributeSet attrs)
			: this(context, attrs, new MvxAdapter(context))
		{
		}

		public MvxSpinner(Context context, IAttributeSet attrs, IMvxAdapter adapter)
			: base(context, attrs)
		{
			adapter.ItemTemplateId = MvxAttributeHelpers.ReadTemplateId(attrs, "MvxItemTemplate");
			adapter.DropDownItemTemplateId = MvxAttributeHelpers.ReadTemplateId(attrs, "MvxDropDownItemTemplate");
			Adapter = adapter;
		}

		public new IMvxAdapter Adapter
		{
			get { return base.Adapter as IMvxAdapter; }
			set { base.Adapter = value; }
		}

		public IEnumerable ItemsSource
		{
			get { return Adapter == null ? null : Adapter.ItemsSource; }
			set { Adapter.ItemsSource = value; }
		}
	}
}
