/*
 * Declares area lookups: a building's default area, plus the floor name and task location of an
 * area ID. It also returns property, building, floor and suite lists asynchronously, filtered by
 * module, with TR as the default module.
 */
using Mellatra.Core.ViewModels;
using Mellatra.Core.Views.Inspections;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Mellatra.Core.Repositories
{
    public interface IAreaRepository
    {
        int GetDefaultAreaIdByBuilding(int buildingID);
        string GetFloorName(int areaId);
        TaskLocation GetTaskLocation(int areaId);
        Task<IEnumerable<GenericListView>> GetPropertyList(Module module);
        Task<IEnumerable<GenericListView>> GetBuildingList(int propertyID);
        Task<IEnumerable<GenericListView>> GetFloorList(int buildingID, Module module = Module.TR);
        Task<IEnumerable<GenericListView>> GetSuiteList(int buildingID, string floor, Module module = Module.TR);
        bool GetHasTR(int propertyId);
    }
}
