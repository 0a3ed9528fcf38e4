/*
 * Keeps a local SQLite copy of inspection templates in step with the server and answers read
 * queries over it. ProcessPull hands the shared pull routine a stored hash key, the blocking Sync
 * fetch, and the Insert, Update and Delete handlers. Each handler works on the connection it is
 * given and writes a template row plus its scale definitions and sections, each section carrying
 * its tasks. Update and Delete clear a template's children by TemplateID before any reinsertion,
 * so local rows follow the latest server copy. GetSections, GetScaleDefinitionList and GetList
 * read local tables, while GetTemplatesByPropertyId asks the server directly.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Mellatra.Core.Repositories;
using Mellatra.Core.Sql;
using Mellatra.Core.Services;
using Mellatra.Core.ViewModels;
using Mellatra.Core.Views.Inspections;
using Mellatra.Employees.Api.Client.v2Models.Inspections.SyncModels;
using Mellatra.Employees.Api.Client.v2Models.Inspections.ViewModels;
using Mellatra.Employees.Api.Models;
using Mono.Data.Sqlite;

namespace Mellatra.Core.Repositories.Impl
{
    public class InspectionTemplateRepositoryImpl : AbstractOfflineRepository, IInspectionTemplateRepository
    {
        /// <summary>
        /// Used both for the sync pull in Sync and for the live lookup in GetTemplatesByPropertyId.
        /// </summary>
        IHttpService httpService;

        const string SQL_INSERT_TEMPLATE_SECTION_TASK = @"
INSERT INTO TemplateSectionTask(
    TemplateSectionID,
    TemplateTaskID,
    Sequence,
    Description,
    Weight
) VALUES (
    @TemplateSectionID,
    @TemplateTaskID,
    @Sequence,
    @Description,
    @Weight
)";

        const string SQL_UPDATE_TEMPLATE_SECTION_TASK = @"
UPDATE TemplateSectionTask SET
    TemplateSectionID = @TemplateSectionID,
    TemplateTaskID = @TemplateTaskID,
    Sequence = @Sequence,
    Description = @Description,
    Weight = @Weight
WHERE TemplateSectionTaskID = @TemplateSectionTaskID";

        /// <summary>
        /// Removes every task of one section, keyed by TemplateSectionID, not a single task.
        /// </summary>
        const string SQL_DELETE_TEMPLATE_SECTION_TASK = "DELETE FROM TemplateSectionTask where TemplateSectionID = @TemplateSectionID";

        const string SQL_INSERT_TEMPLATE_SECTION = @"
INSERT INTO TemplateSection(
    TemplateSectionID,
    TemplateID,
    Sequence,
    Title,
    TotalSectionScore,
	DateInactive
) VALUES (
    @TemplateSectionID,
    @TemplateID,
    @Sequence,
    @Title,
    @TotalSectionScore,
	@DateInactive
)";

        const string SQL_UPDATE_TEMPLATE_SECTION = @"
UPDATE TemplateSection SET
    TemplateSectionID = @TemplateSectionID,
    TemplateID = @TemplateID,
    Sequence = @Sequence,
    Title = @Title,
    TotalSectionScore = @TotalSectionScore,
	DateInactive = @DateInactive
WHERE TemplateSectionID = @TemplateSectionID";

        /// <summary>
        /// Removes all sections of a template at once; DeleteSection clears their tasks before
        /// running this.
        /// </summary>
        const string SQL_DELETE_TEMPLATE_SECTION = "DELETE FROM TemplateSection where TemplateID = @TemplateID";


        const string SQL_INSERT_SCALE_DEFINITION = @"
INSERT INTO ScaleDefinition(
    ScaleID,
    TemplateID,
    Value,
    Text,
    IsFailure
) VALUES (
    @ScaleID,
    @TemplateID,
    @Value,
    @Text,
    @IsFailure
)";

        const string SQL_UPDATE_SCALE_DEFINITION = @"
UPDATE ScaleDefinition SET
    ScaleID = @ScaleID,
    TemplateID = @TemplateID,
    Value = @Value,
    Text = @Text,
    IsFailure = @IsFailure
WHERE ScaleID = @ScaleID";

        const string SQL_DELETE_SCALE_DEFINITION = "DELETE FROM ScaleDefinition where TemplateID = @TemplateID";

        /// <summary>
        /// The date columns are commented out inside the SQL text, so this insert writes only the
        /// ID, name and creator.
        /// </summary>
        const string SQL_INSERT_TEMPLATES = @"
INSERT INTO InspectionTemplate(
    TemplateID,
    Name,
--    DateCreated,
--    DateInactive,
--    DateUpdated,
    EmployeeID_Created
    
) VALUES (
    @TemplateID,
    @Name,
--    @DateCreated,
--    @DateInactive,
--    @DateUpdated,
    @EmployeeID_Created    
)";

        /// <summary>
        /// TemplateID appears only in the WHERE clause, so the row's key is never rewritten.
        /// </summary>
        const string SQL_UPDATE_TEMPLATES = @"
UPDATE InspectionTemplate SET
    --TemplateID = @TemplateID,
    Name = @Name,
    --DateCreated = @DateCreated,
    --DateInactive = @DateInactive,
    --DateUpdated = @DateUpdated,
    EmployeeID_Created = @EmployeeID_Created	
WHERE TemplateID = @TemplateID";

        const string SQL_DELETE_TEMPLATES = "DELETE FROM InspectionTemplate where TemplateID = @TemplateID";
        /// <summary>
        /// Despite the name, this returns the template's section IDs, which DeleteSection uses to
        /// find the tasks to remove.
        /// </summary>
        const string SQL_SELECT_TASK_TO_DELETE = "SELECT TemplateSectionId FROM TemplateSection WHERE TemplateID = @TemplateID";

        /// <summary>
        /// DB and ProcessPullResult are not declared here, so they come from the base class, which
        /// gets the app-wide database and settings providers.
        /// </summary>
        public InspectionTemplateRepositoryImpl(IHttpService httpService) : base(AppGlobal.DatabaseProvider, AppGlobal.SettingsProvider)
        {
            this.httpService = httpService;
        }


        /// <summary>
        /// Returns one row per section of the inspection's template, ordered by Sequence, with four
        /// task counts limited to that inspection and the selected area.
        /// </summary>
        public async Task<IEnumerable<SectionList>> GetSections(int inspectionId, int selectedAreaId)
        {
            // TasksCount leaves out tasks whose ScaleID matches a scale entry with a null Value,
            // CompletedTasksCount counts tasks whose ScaleID matches any scale entry,
            // RequiresCorrectionCount counts tasks flagged 1, and TaskCountIncludingNA counts
            // every task; for four tasks, two rated on valued entries, one on a null-valued entry
            // and one unrated, the first, third and fourth counts come to 3, 3 and 4.
            var sql = SqlSelectBuilder.Create("TemplateSection ts")
            .Join(
             "INNER JOIN Inspection i on ts.TemplateID = i.TemplateID")
            .Select(
                "ts.TemplateID as TemplateId",
                "ts.TemplateSectionID as TemplateSectionId",
                "ts.Title",
                "ts.Sequence",
                "ts.TotalSectionScore",
                "(SELECT COUNT(*) FROM TemplateSectionTask tst " +
                "INNER JOIN InspectionTask it ON tst.TemplateTaskID = it.TemplateTaskID " +
                "LEFT OUTER JOIN ScaleDefinition sd ON it.ScaleID = sd.ScaleID " +
                "WHERE ts.TemplateSectionID = tst.TemplateSectionID AND it.AreaID = @AreaID AND it.InspectionID = @p1 AND NOT (sd.ScaleID IS NOT NULL AND sd.Value IS NULL)) AS TasksCount",
                "(SELECT COUNT(*) FROM TemplateSectionTask tst " +
                "INNER JOIN InspectionTask it ON tst.TemplateTaskID = it.TemplateTaskID " +
                "WHERE ts.TemplateSectionID = tst.TemplateSectionID AND it.AreaID = @AreaID AND RequiresCorrection = 1 AND it.InspectionID = @p1) AS RequiresCorrectionCount",
                "(SELECT COUNT(*) FROM InspectionTask it " +
                "INNER JOIN ScaleDefinition sd ON it.ScaleID = sd.ScaleID " +
                "INNER JOIN TemplateSectionTask tst ON tst.TemplateTaskID = it.TemplateTaskID " +
                "WHERE it.InspectionId = @p1 AND ts.TemplateSectionID = tst.TemplateSectionID AND it.AreaID = @AreaID AND sd.ScaleID IS NOT NULL) AS CompletedTasksCount",
                "(SELECT COUNT(*) FROM TemplateSectionTask tst " +
                 "INNER JOIN InspectionTask it ON tst.TemplateTaskID = it.TemplateTaskID " +
                 "LEFT OUTER JOIN ScaleDefinition sd ON it.ScaleID = sd.ScaleID " +
                 "WHERE ts.TemplateSectionID = tst.TemplateSectionID AND it.AreaID = @AreaID AND it.InspectionID = @p1) AS TaskCountIncludingNA"
            )
            .Eq("InspectionID", inspectionId)
            .OrderBy("ts.Sequence");

            // @AreaID is bound by hand because it appears only inside the subquery text; @p1 there
            // has to be the name the builder gives the inspection ID from Eq, since nothing else
            // binds it.
            sql.Parameters.Add(new SqliteParameter("@AreaID", selectedAreaId));

            return await DataHelper.GetListAsync<SectionList>(DB, sql.ToString(), sql.Parameters.ToArray());
        }

        /// <summary>
        /// The inner join means scale entries whose template row is absent locally are not
        /// returned.
        /// </summary>
        public async Task<IEnumerable<ScaleDefinitionVM>> GetScaleDefinitionList(int templateId)
        {
            var sql = SqlSelectBuilder.Create("ScaleDefinition sd")
            .Join(
             "INNER JOIN InspectionTemplate it on sd.TemplateId = it.TemplateId")
            .Select(
                "sd.ScaleId",
                "sd.TemplateId",
                "sd.Value",
                "sd.Text",
                "sd.IsFailure")
            .Eq("it.TemplateId", templateId);

            return await DataHelper.GetListAsync<ScaleDefinitionVM>(DB, sql.ToString(), sql.Parameters.ToArray());
        }

        /// <summary>
        /// A template is listed only if at least one of its sections has no DateInactive, so
        /// templates with no sections or only inactive ones are left out; names sort ignoring case.
        /// </summary>
        public async Task<IEnumerable<GenericListView>> GetList()
        {
            var sql = SqlSelectBuilder.Create("InspectionTemplate it")
            .Select(
                "it.TemplateID AS ID",
                "it.Name"
            )
            .Where("it.TemplateID IN (SELECT TemplateId FROM TemplateSection WHERE DateInactive IS NULL)")
            .OrderBy("it.Name COLLATE NOCASE ASC");

            return await DataHelper.GetListAsync<GenericListView>(DB, sql.ToString(), sql.Parameters.ToArray());
        }

        /// <summary>
        /// Sync handler for a new template: writes the template row, then its scale definitions,
        /// then each section with its tasks, all on the caller's connection.
        /// </summary>
        void Insert(TemplateSM template, System.Data.IDbConnection conn)
        {
            DataHelper.ExecuteNonQuery(conn, SQL_INSERT_TEMPLATES,
                DB.CreateParameter("@TemplateID", template.ID),
                DB.CreateParameter("@Name", template.Name),
                DB.CreateParameter("@EmployeeID_Created", template.EmployeeCreatedId)
            );

            template.ScaleDefinitions.Each(x =>
            {
                InsertScaleDefinition(x, conn);
            });

            template.Sections.Each(x =>
            {
                InsertSection(x, conn);
            });
        }

        /// <summary>
        /// Sync handler for a changed template: rewrites the template row, then drops and reinserts
        /// its children instead of updating them in place.
        /// </summary>
        void Update(TemplateSM template, System.Data.IDbConnection conn)
        {
            DataHelper.ExecuteNonQuery(conn, SQL_UPDATE_TEMPLATES,
                DB.CreateParameter("@TemplateID", template.ID),
                DB.CreateParameter("@Name", template.Name),
                DB.CreateParameter("@EmployeeID_Created", template.EmployeeCreatedId)
            );

            // Deleting first lets the server's sets replace the old ones entirely, so a scale
            // entry, section or task dropped on the server does not linger locally.
            DeleteScaleDefinition(template.ID, conn);
            DeleteSection(template.ID, conn);

            template.ScaleDefinitions.Each(x =>
            {
                InsertScaleDefinition(x, conn);
            });

            template.Sections.Each(x =>
            {
                InsertSection(x, conn);
            });
        }

        /// <summary>
        /// The child deletes key on the ID alone, so they run whether or not a template row was
        /// removed.
        /// </summary>
        void Delete(int id, System.Data.IDbConnection conn)
        {
            DataHelper.ExecuteNonQuery(conn, SQL_DELETE_TEMPLATES,
                DB.CreateParameter("@TemplateID", id)
            );

            DeleteScaleDefinition(id, conn);
            DeleteSection(id, conn);

        }

        /// <summary>
        /// Parameters bind by name, so their order here need not follow the column list.
        /// </summary>
        void InsertScaleDefinition(ScaleDefinitionVM scale, System.Data.IDbConnection conn)
        {
            DataHelper.ExecuteNonQuery(conn, SQL_INSERT_SCALE_DEFINITION,
                DB.CreateParameter("@ScaleID", scale.ScaleId),
                DB.CreateParameter("@TemplateID", scale.TemplateId),
                DB.CreateParameter("@Text", scale.Text),
                DB.CreateParameter("@Value", scale.Value),
                DB.CreateParameter("@IsFailure", scale.IsFailure)
            );
        }

        /// <summary>
        /// Overwrites one scale entry matched by ScaleID with the given values.
        /// </summary>
        void UpdateScaleDefinition(ScaleDefinitionVM scale, System.Data.IDbConnection conn)
        {
            DataHelper.ExecuteNonQuery(conn, SQL_UPDATE_SCALE_DEFINITION,
                DB.CreateParameter("@ScaleID", scale.ScaleId),
                DB.CreateParameter("@TemplateID", scale.TemplateId),
                DB.CreateParameter("@Text", scale.Text),
                DB.CreateParameter("@Value", scale.Value),
                DB.CreateParameter("@IsFailure", scale.IsFailure)
            );
        }

        void DeleteScaleDefinition(int id, System.Data.IDbConnection conn)
        {
            DataHelper.ExecuteNonQuery(conn, SQL_DELETE_SCALE_DEFINITION,
                DB.CreateParameter("@TemplateID", id)
            );
        }

        /// <summary>
        /// DateInactive is stored as round-trip ISO 8601 text, or null when the section has none;
        /// GetList treats a null as an active section.
        /// </summary>
        void InsertSection(TemplateSectionVM section, System.Data.IDbConnection conn)
        {
            DataHelper.ExecuteNonQuery(conn, SQL_INSERT_TEMPLATE_SECTION,
                DB.CreateParameter("@TemplateSectionID", section.TemplateSectionId),
                DB.CreateParameter("@TemplateID", section.TemplateId),
                DB.CreateParameter("@Sequence", section.Sequence),
                DB.CreateParameter("@Title", section.Title),
                DB.CreateParameter("@TotalSectionScore", section.TotalSectionScore),
                DB.CreateParameter("@DateInactive", section.DateInactive.HasValue ? section.DateInactive.Value.ToString("o") : null)
            );

            // Tasks are written after their section row, each under the section ID it carries.
            section.Tasks.Each(x =>
            {
                InsertSectionTask(x, conn);
            });
        }

        void UpdateSection(TemplateSectionVM section, System.Data.IDbConnection conn)
        {
            DataHelper.ExecuteNonQuery(conn, SQL_UPDATE_TEMPLATE_SECTION,
                DB.CreateParameter("@TemplateSectionID", section.TemplateSectionId),
                DB.CreateParameter("@TemplateID", section.TemplateId),
                DB.CreateParameter("@Sequence", section.Sequence),
                DB.CreateParameter("@Title", section.Title),
                DB.CreateParameter("@TotalSectionScore", section.TotalSectionScore),
                DB.CreateParameter("@DateInactive", section.DateInactive.HasValue ? section.DateInactive.Value.ToString("o") : null)
            );

            section.Tasks.Each(x =>
            {
                UpdateSectionTask(x, conn);
            });
        }

        /// <summary>
        /// Reads the template's section IDs first, deletes each section's tasks, then the sections;
        /// the other order would leave no sections through which to find the tasks.
        /// </summary>
        void DeleteSection(int id, System.Data.IDbConnection conn)
        {
            var sections = DataHelper.GetList<TemplateSectionVM>(DB, SQL_SELECT_TASK_TO_DELETE,
                DB.CreateParameter("@TemplateID", id));

            sections.Each(x =>
            {
                DeleteSectionTask(x.TemplateSectionId, conn);
            });

            DataHelper.ExecuteNonQuery(conn, SQL_DELETE_TEMPLATE_SECTION,
                DB.CreateParameter("@TemplateID", id)
            );
        }

        void InsertSectionTask(TemplateSectionTaskVM task, System.Data.IDbConnection conn)
        {
            DataHelper.ExecuteNonQuery(conn, SQL_INSERT_TEMPLATE_SECTION_TASK,
                DB.CreateParameter("@TemplateTaskID", task.TemplateTaskId),
                DB.CreateParameter("@TemplateSectionID", task.TemplateSectionId),
                DB.CreateParameter("@Sequence", task.Sequence),
                DB.CreateParameter("@Description", task.Description),
                DB.CreateParameter("@Weight", task.Weight)
            );
        }

        void UpdateSectionTask(TemplateSectionTaskVM task, System.Data.IDbConnection conn)
        {
            DataHelper.ExecuteNonQuery(conn, SQL_UPDATE_TEMPLATE_SECTION_TASK,
                DB.CreateParameter("@TemplateTaskID", task.TemplateTaskId),
                DB.CreateParameter("@TemplateSectionID", task.TemplateSectionId),
                DB.CreateParameter("@Sequence", task.Sequence),
                DB.CreateParameter("@Description", task.Description),
                DB.CreateParameter("@Weight", task.Weight)
            );
        }

        void DeleteSectionTask(int id, System.Data.IDbConnection conn)
        {
            DataHelper.ExecuteNonQuery(conn, SQL_DELETE_TEMPLATE_SECTION_TASK,
                DB.CreateParameter("@TemplateSectionID", id)
            );
        }

        /// <summary>
        /// Sync interval for this data set, taken from the shared inspection sync constant.
        /// </summary>
        public override TimeSpan SyncFrequency
        {
            get
            {
                return Constants.INSPECTION_SYNC_TIME;
            }
        }


        /// <summary>
        /// Only users with both PI flags set and at least read-only inspection access sync
        /// templates; initialSync does not change the answer.
        /// </summary>
        public override bool CanSync(UserInfo user, bool initialSync)
        {
            return user.ShowPI && user.IsAvailablePI && user.CanViewInspections >= FeatureAccessLevel.ReadOnly;
        }

        /// <summary>
        /// Blocks on the HTTP call so the fetch fits the synchronous delegate ProcessPullResult
        /// takes, passing the stored hash to the templates sync endpoint.
        /// </summary>
        DataSyncResult<TemplateSM> Sync(string hash)
        {
            return httpService.Sync<DataSyncResult<TemplateSM>>("sync/templates", hash).WaitResult();
        }

        public override void ProcessPull(Action<DataSyncEventArgs> callback)
        {
            // HashInspectionTemplate names the stored hash for this data set; the fetched result
            // is applied through the Insert, Update and Delete handlers.
            ProcessPullResult("HashInspectionTemplate", Sync, callback, Insert, Update, Delete);
        }

        /// <summary>
        /// Asks the server, not the local database, for active templates that can be scheduled at
        /// the property, sorted by template name, and maps each one to an ID and name pair.
        /// </summary>
        public async Task<IEnumerable<GenericListView>> GetTemplatesByPropertyId(int propertyId)
        {
            var list = await httpService.Get<IEnumerable<InspectionTemplatesListVM>>(
                $"inspections/templates?IsActive=true&CanSchedule=true&PropertyId={propertyId}&Sorts=TemplateName");

            var result = new List<GenericListView>();
            foreach (var templateVM in list)
            {
                GenericListView glv = new GenericListView();
                glv.ID = templateVM.TemplateId;
                glv.Name = templateVM.TemplateName;
                result.Add(glv);
            }
            return result;
        }

    }
}
