/*
 * Three permission flags for one property, each false until set.
 */
using System;
namespace Mellatra.Core.ViewModels
{
	public class PropertyPermissionSet
	{
		public PropertyPermissionSet()
		{
		}
		public Boolean HasTR { get; set; }
		public Boolean HasPM { get; set; }
		public Boolean HasInspections { get; set; }
	}
}
