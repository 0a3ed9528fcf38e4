using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;
using Android.Views;
using Android.Widget;
using Mellatra.Core;
using Mellatra.Core.ViewModels;

namespace Mellatra.Android.Activities.PropertyManager
{
	/// <summary>
	/// The employees, vendors or pools that work of a module at a property can be assigned to, one list at a
	/// time (ViewMode). A row's id is its position, so GetItemAt(GetSelectedID()) is the chosen assignee.
	/// </summary>
	public class AssigneeAdapter : GeneralAdapter<GenericListView>
	{
		private readonly Module module;
		/// <summary>
		/// Stays false until this constructor's body runs, so any GenerateList call made before
		/// module is set is ignored. The constructor then builds the list itself.
		/// </summary>
		private readonly bool constructed;
		private Task<AssignableList> assignable;
		private AssigneeAdapterDataType viewMode = AssigneeAdapterDataType.Employees;

		public AssigneeAdapter(Context act, int propertyID, Module module)
			: base(act, propertyID, global::Android.Resource.Layout.SimpleListItem1)
		{
			this.module = module;
			this.constructed = true;
			GenerateList();
		}

		public AssigneeAdapterDataType ViewMode
		{
			get { return viewMode; }
			set
			{
				viewMode = value;
				GenerateList();
			}
		}

		protected override void GenerateList()
		{
			if (constructed)
				base.GenerateList();
		}

		protected override async Task<IEnumerable<GenericListView>> GetDataTask()
		{
			// The request runs once per adapter. Switching ViewMode re-reads the same cached
			// result without fetching again.
			assignable = assignable ?? Data.Employees.GetAssignableForModule(wID, module);
			var lists = await assignable;
			IEnumerable<GenericListView> list;
			switch (viewMode)
			{
				case AssigneeAdapterDataType.Vendor:
					list = lists.Vendors;
					break;
				case AssigneeAdapterDataType.Pool:
					list = lists.Pools;
					break;
				default:
					list = lists.Employees;
					break;
			}
			// A null list from the server shows as an empty list.
			return list ?? Enumerable.Empty<GenericListView>();
		}

		protected override View LoadView(View item, GenericListView dt, int pos)
		{
			item.Id = pos;
			// the row is simple_list_item_1's TextView itself, whose id (text1) was just replaced by the position
			((TextView)item).Text = dt.Name;
			return item;
		}
	}
}
