/*
 * Defines one rating scale entry: display text, numeric value, and whether that value counts as a
 * failure.
 */
namespace Mellatra.Employees.Api.Client.v2Models.Inspections.Args
{
	public class ScaleDefinitionCreateArgs
	{
		public virtual string Text { get; set; }

		public virtual int Value { get; set; }

		public virtual bool IsFailure { get; set; }
	}
}
