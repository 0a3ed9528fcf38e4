/*
 * Plain data holder that pairs property and building IDs with their names, plus a floor string and
 * a PropertyHasTR flag.
 */
namespace Mellatra.Core.Views.Inspections
{
    public class TaskLocation
    {
        public int PropertyId { get; set; }
        public string PropertyName { get; set; }
        public bool PropertyHasTR { get; set; }
        public int BuildingId { get; set; }
        public string BuildingName { get; set; }
        public string Floor { get; set; }
    }
}
