/*
 * A synced piece of equipment. It holds location, warranty, make and model, serial and asset
 * codes, costs, condition assessment and useful life. It also has arrays of references,
 * attachments and work-order history.
 */
using System;

namespace Mellatra.Employees.Api.Models
{
    public class Equipment : ISyncModel
    {
        public int ID { get; set; }

        public int AreaID { get; set; }

        public string Description { get; set; }

        public string Floor { get; set; }

        public string Suite { get; set; }

        /// <summary>
        /// This date is non-nullable, so a missing warranty date is default(DateTime) rather than
        /// null; the install and assessment dates behave the same way.
        /// </summary>
        public DateTime DateWarrantyExpires { get; set; }

        public DateTime DateUpdated { get; set; }

        #region moving from RetrieveServiceWorkOrder
        public int PropertyID { get; set; }

        public bool IsActive { get; set; }

        public int CompanyId { get; set; }

        public string PropertyName { get; set; }

        public string BuildingName { get; set; }

        public int BuildingId { get; set; }

        public string ClassDescription { get; set; }

        public int ClassId { get; set; }

        public string Make { get; set; }

        public string Model { get; set; }

        public string SerialNumber { get; set; }

        public string AssetBarCode { get; set; }

        public string Detail { get; set; }

        public string AssetCode { get; set; }

        public DateTime DateInstall { get; set; }

        /// <summary>
        /// Costs are decimal, so sums of money values stay exact in base ten.
        /// </summary>
        public decimal InstallCost { get; set; }

        public decimal ReplacementCost { get; set; }

        public string EquipmentCondition { get; set; }

        public bool IsConditionValid { get; set; }

        public int EstimatedUsefulLife { get; set; }

        public string LastAssessmentComment { get; set; }

        public DateTime LastAssessmentDate { get; set; }

        /// <summary>
        /// The three arrays are null unless filled, so check them before iterating.
        /// </summary>
        public EquipmentReference[] References { get; set; }

        public EquipmentAttachment[] Attachments { get; set; }

        public EquipmentWorkOrder[] EquipmentHistory { get; set; }
        #endregion
    }
}
