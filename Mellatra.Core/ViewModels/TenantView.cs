/*
 * Flat tenant record with ID, name, phone, notes and property name; no behaviour.
 */
namespace Mellatra.Core.ViewModels
{
	public class TenantView
	{
		public int ID { get; set; }
		public string Name { get; set; }
        public string Phone { get; set; }
        public string Notes { get; set; }
        public string PropertyName { get; set; }
	}
}
