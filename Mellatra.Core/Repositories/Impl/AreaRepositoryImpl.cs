/*
 * Keeps the local copy of areas, buildings and properties and answers lookups against it. Read
 * methods run SQL on DB through DataHelper. They return picker lists of ID/Name pairs, single
 * scalars, or a TaskLocation joined across all three tables. ProcessPull refreshes the tables from
 * their remote services in the order areas, buildings, properties. For each table it hands the
 * base class's ProcessPullResult a key name, the service's Sync method and the insert, update and
 * delete handlers for that row type. An area with empty Floor and Suite stands for a whole
 * building, and one with only an empty Suite stands for a floor.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Mellatra.Core.Sql;
using Mellatra.Core.ViewModels;
using Mellatra.Core.Views.Inspections;
using Mellatra.Employees.Api.Client;
using Mellatra.Employees.Api.Models;
using Serilog;

using Mellatra.Core.Infrastructure;

namespace Mellatra.Core.Repositories.Impl
{

    /// <summary>
    /// Area, Building and Property rows each get an Insert, Update and Delete that write through
    /// the connection they are given, while the public reads pass DB to DataHelper.
    /// </summary>
    public class AreaRepositoryImpl : AbstractOfflineRepository, IAreaRepository
    {
        #region queries
        /// <summary>
        /// Parameter names match the column names, and Insert(Area) and Update(Area) each supply
        /// all seven.
        /// </summary>
        private const string SQL_INSERT_AREAS = @"INSERT INTO Areas(AreaID, BuildingID, Floor, Suite, IsTr, IsPm, IsCommon) VALUES (@AreaID, @BuildingID, @Floor, @Suite, @IsTr, @IsPm, @IsCommon)";

        private const string SQL_UPDATE_AREAS = @"UPDATE Areas SET BuildingID = @BuildingID, Floor = @Floor, Suite = @Suite, IsTr = @IsTr, IsPm = @IsPm, IsCommon = @IsCommon WHERE AreaID = @AreaID";

        /// <summary>
        /// Removes only the row with this key; buildings or areas that refer to it are not touched
        /// by this statement.
        /// </summary>
        private const string SQL_DELETE_AREAS = @"DELETE FROM Areas WHERE AreaID = @AreaID";

        /// <summary>
        /// Insert(Building) and Update(Building) create their parameters in a different order from
        /// this column list, so these statements depend on parameters binding by name rather than
        /// by position.
        /// </summary>
        private const string SQL_INSERT_BUILDINGS = @"INSERT INTO Buildings(BuildingID, BuildingName, PropertyID) VALUES (@BuildingID, @BuildingName, @PropertyID)";

        private const string SQL_UPDATE_BUILDINGS = @"UPDATE Buildings SET BuildingName = @BuildingName, PropertyID = @PropertyID WHERE BuildingID = @BuildingID";

        private const string SQL_DELETE_BUILDINGS = @"DELETE FROM Buildings WHERE BuildingID = @BuildingID";

        /// <summary>
        /// Twelve columns; the Property insert and update create HasVS before HasVendorCOI, the
        /// reverse of this list, which works only because binding is by name.
        /// </summary>
        private const string SQL_INSERT_PROPERTIES = @"
INSERT INTO Properties(
    PropertyID,
    PropertyName,
    HasCommunication,
    HasEmergency,
    HasPM,
    HasSurvey,
    HasTR,
    HasTenantCOI,
    HasVendorCOI,
    HasVS,
	HasInspections,
	ShowServicesOnMobile
) VALUES (
    @PropertyID,
    @PropertyName,
    @HasCommunication,
    @HasEmergency,
    @HasPM,
    @HasSurvey,
    @HasTR,
    @HasTenantCOI,
    @HasVendorCOI,
    @HasVS,
	@HasInspections,
	@ShowServicesOnMobile
)";

        /// <summary>
        /// PropertyID is set to the same value it is matched on, so an update never changes a row's
        /// key.
        /// </summary>
        private const string SQL_UPDATE_PROPERTIES = @"
UPDATE Properties SET
    PropertyID = @PropertyID,
    PropertyName = @PropertyName,
    HasCommunication = @HasCommunication,
    HasEmergency = @HasEmergency,
    HasPM = @HasPM,
    HasSurvey = @HasSurvey,
    HasTR = @HasTR,
    HasTenantCOI = @HasTenantCOI,
    HasVendorCOI = @HasVendorCOI,
    HasVS = @HasVS,
	HasInspections = @HasInspections,
	ShowServicesOnMobile = @ShowServicesOnMobile
WHERE PropertyID = @PropertyID";

        private const string SQL_DELETE_PROPERTIES = @"DELETE FROM Properties where PropertyID = @PropertyID";
        #endregion

        /// <summary>
        /// Uses the app-wide providers held in AppGlobal; the second constructor takes them
        /// explicitly, so other providers can be passed in.
        /// </summary>
        public AreaRepositoryImpl() : this(AppGlobal.DatabaseProvider, AppGlobal.SettingsProvider)
        {
        }

        public AreaRepositoryImpl(IDatabaseProvider databaseProvider, ISettingsProvider settingsProvider) : base(databaseProvider, settingsProvider)
        {
        }

        /// <summary>
        /// A building's default area is the row with both Floor and Suite empty. If the scalar
        /// comes back null, Convert.ToInt32 turns it into 0.
        /// </summary>
        public int GetDefaultAreaIdByBuilding(int buildingID)
        {
            const string sql = @"SELECT AreaID FROM Areas WHERE Floor = '' AND Suite = '' AND BuildingID = @BuildingID";
            return Convert.ToInt32(DataHelper.ExecuteScalar(DB, sql, DB.CreateParameter("@BuildingID", buildingID)));
        }

        /// <summary>
        /// Convert.ToString turns a null scalar into an empty string, the same value a
        /// building-level area stores as its floor.
        /// </summary>
        public string GetFloorName(int areaId)
        {
            const string sql = @"SELECT Floor FROM Areas WHERE AreaID = @areaID";
            return Convert.ToString(DataHelper.ExecuteScalar(DB, sql, DB.CreateParameter("@areaID", areaId)));
        }

        /// <summary>
        /// Each listed module narrows the result to properties with its flag set to 1, and
        /// Emergency needs HasCommunication as well. Any other module value adds no filter and
        /// returns every property, sorted by the Name alias.
        /// </summary>
        public Task<IEnumerable<GenericListView>> GetPropertyList(Module module)
        {
            var qb = SqlSelectBuilder.Create("Properties")
                .Select("PropertyID AS ID", "PropertyName AS Name")
                .OrderBy("Name");

            switch (module)
            {
                case Module.TR:
                    qb.Where("HasTR = 1");
                    break;
                case Module.PM:
                    qb.Where("HasPM = 1");
                    break;
                case Module.Communication:
                    qb.Where("HasCommunication = 1");
                    break;
                case Module.Emergency:
                    qb.Where("HasCommunication = 1 AND HasEmergency = 1");
                    break;
                case Module.PI:
                    qb.Where("HasInspections = 1");
                    break;
            }

            return DataHelper.GetListAsync<GenericListView>(DB, qb.ToString());
        }

        /// <summary>
        /// True only when HasTR converts to exactly 1; a null scalar converts to 0 and so gives
        /// false.
        /// </summary>
        public bool GetHasTR(int propertyId)
        {
            const string query = @"Select HasTR from Properties where PropertyID = @PropertyID";

            return Convert.ToInt32(DataHelper.ExecuteScalar(DB, query, DB.CreateParameter("@PropertyID", propertyId))) == 1;
        }

        public Task<IEnumerable<GenericListView>> GetBuildingList(int propertyID)
        {
            const string sql = @"SELECT BuildingID as ID, BuildingName as Name FROM Buildings WHERE PropertyID = @PropertyID ORDER BY Name";
            return DataHelper.GetListAsync<GenericListView>(DB, sql, DB.CreateParameter("@PropertyID", propertyID));
        }

        /// <summary>
        /// Floor rows are areas with an empty Suite, so the building's default area, whose Floor is
        /// empty too, also appears when its flag is set.
        /// </summary>
        public Task<IEnumerable<GenericListView>> GetFloorList(int buildingID, Module module = Module.TR)
        {
            // The column name is interpolated into the SQL, but it can only be one of two fixed
            // literals. PM selects IsPm, while TR or any other module selects IsTr. For example,
            // GetFloorList(12, Module.PM) filters on BuildingID = 12 AND IsPm = 1.
            var flag = "";
            if (module == Module.PM)
            {
                flag = "IsPm";
            }
            else
            {
                flag = "IsTr";
            }

            var sql = $@"SELECT AreaID as ID, Floor as Name FROM Areas WHERE Suite = '' AND BuildingID = @BuildingID AND {flag} = 1 ORDER BY Name";
            return DataHelper.GetListAsync<GenericListView>(DB, sql, DB.CreateParameter("@BuildingID", buildingID));
        }

        /// <summary>
        /// Lists every area on the given floor, including the floor's own empty-suite row when its
        /// flag is set, with floor matched exactly as stored. The module-to-column choice is the
        /// same as in GetFloorList.
        /// </summary>
        public Task<IEnumerable<GenericListView>> GetSuiteList(int buildingID, string floor, Module module = Module.TR)
        {
            var flag = "";
            if (module == Module.PM)
            {
                flag = "IsPm";
            }
            else
            {
                flag = "IsTr";
            }
            var sql = $@"SELECT AreaID as ID, Suite as Name FROM Areas WHERE Floor = @Floor AND BuildingID = @BuildingID AND {flag} = 1 ORDER BY Name";
            return DataHelper.GetListAsync<GenericListView>(DB, sql, DB.CreateParameter("@BuildingID", buildingID), DB.CreateParameter("@Floor", floor));
        }

        /// <summary>
        /// Walks from area to building to property with inner joins, so an area whose building or
        /// property is missing locally returns no row. Eq carries areaId as a parameter in
        /// qry.Parameters, which must be passed along with the SQL text. HasTR is aliased to
        /// PropertyHasTR to match TaskLocation.
        /// </summary>
        public TaskLocation GetTaskLocation(int areaId)
        {
            var qry = SqlSelectBuilder.Create("Areas a")
                .Join("INNER JOIN Buildings b ON a.BuildingId = b.BuildingId")
                .Join("INNER JOIN Properties p ON b.PropertyId = p.PropertyId")
                .Select("b.BuildingId", "b.BuildingName", "p.PropertyId", "p.PropertyName", "p.HasTR AS PropertyHasTR", "a.Floor")
                .Eq("a.AreaId", areaId);

            return DataHelper.GetObject<TaskLocation>(DB, qry.ToString(), qry.Parameters.ToArray());
        }

        /// <summary>
        /// The write handlers run on the connection passed in rather than on DB, so they share
        /// whatever connection the pull supplies; DB is used only to build parameters.
        /// </summary>
        private void Insert(Area area, IDbConnection conn)
        {
            DataHelper.ExecuteNonQuery(conn, SQL_INSERT_AREAS,
                DB.CreateParameter("@AreaID", area.ID),
                DB.CreateParameter("@BuildingID", area.BuildingID),
                DB.CreateParameter("@Floor", area.Floor),
                DB.CreateParameter("@Suite", area.Suite),
                DB.CreateParameter("@IsTr", area.IsTr),
                DB.CreateParameter("@IsPm", area.IsPm),
                DB.CreateParameter("@IsCommon", area.IsCommon));
        }

        private void Insert(Building building, IDbConnection conn)
        {
            DataHelper.ExecuteNonQuery(conn, SQL_INSERT_BUILDINGS,
                 DB.CreateParameter("@BuildingName", building.Name),
                 DB.CreateParameter("@PropertyID", building.PropertyID),
                 DB.CreateParameter("@BuildingID", building.ID));
        }



        private void Insert(Property property, IDbConnection conn)
        {
            DataHelper.ExecuteNonQuery(conn, SQL_INSERT_PROPERTIES,
                 DB.CreateParameter("@PropertyID", property.ID),
                 DB.CreateParameter("@PropertyName", property.Name),
                 DB.CreateParameter("@HasCommunication", property.HasCommunication),
                 DB.CreateParameter("@HasEmergency", property.HasEmergency),
                 DB.CreateParameter("@HasPM", property.HasPM),
                 DB.CreateParameter("@HasSurvey", property.HasSurvey),
                 DB.CreateParameter("@HasTR", property.HasTR),
                 DB.CreateParameter("@HasTenantCOI", property.HasTenantCOI),
                 DB.CreateParameter("@HasVS", property.HasVS),
                 DB.CreateParameter("@HasVendorCOI", property.HasVendorCOI),
                 DB.CreateParameter("@HasInspections", property.HasInspections),
                 DB.CreateParameter("@ShowServicesOnMobile", property.ShowServicesOnMobile));
        }

        private void Update(Area area, IDbConnection conn)
        {
            DataHelper.ExecuteNonQuery(conn, SQL_UPDATE_AREAS,
                DB.CreateParameter("@AreaID", area.ID),
                DB.CreateParameter("@BuildingID", area.BuildingID),
                DB.CreateParameter("@Floor", area.Floor),
                DB.CreateParameter("@Suite", area.Suite),
                DB.CreateParameter("@IsTr", area.IsTr),
                DB.CreateParameter("@IsPm", area.IsPm),
                DB.CreateParameter("@IsCommon", area.IsCommon));
        }

        private void Update(Building building, IDbConnection conn)
        {
            DataHelper.ExecuteNonQuery(conn, SQL_UPDATE_BUILDINGS,
                 DB.CreateParameter("@BuildingName", building.Name),
                 DB.CreateParameter("@PropertyID", building.PropertyID),
                 DB.CreateParameter("@BuildingID", building.ID));
        }

        private void Update(Property property, IDbConnection conn)
        {
            DataHelper.ExecuteNonQuery(conn, SQL_UPDATE_PROPERTIES,
                 DB.CreateParameter("@PropertyID", property.ID),
                 DB.CreateParameter("@PropertyName", property.Name),
                 DB.CreateParameter("@HasCommunication", property.HasCommunication),
                 DB.CreateParameter("@HasEmergency", property.HasEmergency),
                 DB.CreateParameter("@HasPM", property.HasPM),
                 DB.CreateParameter("@HasSurvey", property.HasSurvey),
                 DB.CreateParameter("@HasTR", property.HasTR),
                 DB.CreateParameter("@HasTenantCOI", property.HasTenantCOI),
                 DB.CreateParameter("@HasVS", property.HasVS),
                 DB.CreateParameter("@HasVendorCOI", property.HasVendorCOI),
                 DB.CreateParameter("@HasInspections", property.HasInspections),
                 DB.CreateParameter("@ShowServicesOnMobile", property.ShowServicesOnMobile));
        }

        private void DeleteArea(int id, IDbConnection conn)
        {
            DataHelper.ExecuteNonQuery(conn, SQL_DELETE_AREAS, DB.CreateParameter("@AreaID", id));
        }

        private void DeleteBuilding(int id, IDbConnection conn)
        {
            DataHelper.ExecuteNonQuery(conn, SQL_DELETE_BUILDINGS, DB.CreateParameter("@BuildingID", id));
        }

        private void DeleteProperty(int id, IDbConnection conn)
        {
            DataHelper.ExecuteNonQuery(conn, SQL_DELETE_PROPERTIES, DB.CreateParameter("@PropertyID", id));
        }

        /// <summary>
        /// Pulls areas, then buildings, then properties, each call returning before the next
        /// starts, and passes the same callback to all three.
        /// </summary>
        public override void ProcessPull(Action<DataSyncEventArgs> callback)
        {
            SyncAreas(callback);
            SyncBuildings(callback);
            SyncProperties(callback);
        }

        private void SyncAreas(Action<DataSyncEventArgs> callback)
        {
            // Because the type argument is Area, the Insert and Update method groups bind to the
            // Area overloads; the other two sync methods pick their overloads the same way.
            ProcessPullResult<Area>("HashAreas", RemoteFactory.Create<AreaService>().Sync, callback,
                Insert,
                Update,
                DeleteArea);
        }

        private void SyncBuildings(Action<DataSyncEventArgs> callback)
        {
            ProcessPullResult<Building>("HashBuildings", RemoteFactory.Create<BuildingService>().Sync, callback,
                 Insert,
                 Update,
                 DeleteBuilding);
        }

        private void SyncProperties(Action<DataSyncEventArgs> callback)
        {
            ProcessPullResult<Property>("HashProperties", RemoteFactory.Create<PropertyService>().Sync, callback,
                 Insert,
                 Update,
                 DeleteProperty);
        }
    }
}
