/*
 * ID and name pair; ToString returns Name, which may be null.
 */
namespace Mellatra.Core.ViewModels
{
	public class GenericListView
	{
		public int ID { get; set; }
		public string Name { get; set; }

		public override string ToString()
		{
			return Name;
		}


	}
}
