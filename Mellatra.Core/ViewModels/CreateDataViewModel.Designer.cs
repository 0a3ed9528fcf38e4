using System.Collections.Generic;

namespace Mellatra.Core.ViewModels
{
	public class CreateDataView
	{
        public IEnumerable<GenericListView> Buildings { get; set; }
        public IEnumerable<GenericListView> RequestTypes { get; set; }
        public IEnumerable<GenericListView> Tenants { get; set; }
	}
}
