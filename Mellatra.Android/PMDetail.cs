/*
 * Shows a WorkOrderPm in an Android activity. When the base class hands over the work order
 * through BindWorkOrder, the header cell is filled and one of four views is built into the
 * pm_views container, chosen by the shared GlobalHelper.PmDetailType value. The detail view is
 * filled at once with equipment and asset fields. Two asynchronous loads then add equipment
 * references when online and, for impairment work orders, an impairment task whose button starts
 * or stops a timer after a confirmation. Timer results come back through HandleTimerResult, which
 * rebinds the returned task so the button follows its new status.
 */
namespace Mellatra.Android
{
    using System;
    using System.Linq;
    using global::Android.App;
    using global::Android.Content.PM;
    using global::Android.OS;
    using global::Android.Views;
    using global::Android.Widget;
    using Mellatra.Android.Activities.AssetTag;
    using Mellatra.Android.Activities.PM.Adapters;
    using Mellatra.Core;
    using static Mellatra.Core.Data;
    using Mellatra.Core.ViewModels;
    using Mellatra.Employees.Api.Models;
    using Extensions = Mellatra.Core.Extensions;

    [Activity(Label = "PMDetail",
        ScreenOrientation = ScreenOrientation.Portrait,
        WindowSoftInputMode = SoftInput.StateHidden)]
    public class PMDetail : PMMenu
    {
        /// <summary>
        /// Container that receives whichever view LoadViews builds; it is cleared before each build
        /// so only one view is shown at a time.
        /// </summary>
        protected LinearLayout pm_views = null;
        protected LinearLayout headerCell = null;

        /// <summary>
        /// Work order last passed to BindWorkOrder; LoadDetailView, GetImpairmentTask and the timer
        /// code all read it.
        /// </summary>
        protected WorkOrderPm pm;

        /// <summary>
        /// Set once the first view has been built; after that LoadViews returns at once, so later
        /// BindWorkOrder calls refresh the header but keep the existing view.
        /// </summary>
        protected bool viewsLoaded = false;
        private View detailView;

        /// <summary>
        /// Looked up and given its click handler only on the first BindImpairmentTask call, so
        /// rebinding after a timer result does not attach the handler twice.
        /// </summary>
        private Button impairmentTimerButton;
        /// <summary>
        /// Latest impairment task bound to the screen; the tap handler reads its status to decide
        /// whether to start or stop the timer.
        /// </summary>
        private PmImpairmentTaskView impairmentTask;

        protected override void OnCreate(Bundle bundle)
        {
            // The menu type and content layout are assigned before the base OnCreate runs, so they
            // are already in place when it runs.
            type = MenuType.Detail;
            contentLayout = Resource.Layout.PmDetail;
            base.OnCreate(bundle);
            checkSetInvokeFromEquipDetail();

            SetHeaderTitle(AppGlobal.Resources.GetString("Details").ToUpper());
            SetHeaderBackgroundColor(Resource.Color.dt_pm);
            SetDefaultMenuItem(2);

            headerCell = FindViewById<LinearLayout>(Resource.Id.headerCell);
            headerCell.Visibility = ViewStates.Visible;

            pm_views = FindViewById<LinearLayout>(Resource.Id.pm_views);
        }

        /// <summary>
        /// Only sets the shared flag while it is false, so a true value, once recorded, is never
        /// cleared here; a missing intent extra reads as false.
        /// </summary>
        private void checkSetInvokeFromEquipDetail()
        {
            if (!GlobalHelper.InvokedFromEquipmentDetail)
            {
                GlobalHelper.InvokedFromEquipmentDetail = Intent.GetBooleanExtra(EquipmentDetailActivity.INTENT_KEY_INVOKED_FROM_EQUIPMENT_DETAIL, false);
            }
        }

        protected void UpdateViews()
        {
            UpdateHeaderCell();
            LoadViews();
        }

        /// <summary>
        /// Colours the spinner cell, lets GlobalHelper.ShowWODetail attach the work order to the
        /// header cell, then puts back the default spinner drawable as the header's background.
        /// </summary>
        protected void UpdateHeaderCell()
        {
            var btn = headerCell.FindViewById<TextView>(Resource.Id.Cell0Spin);
            btn.SetBackgroundResource(Resource.Color.dt_pm);
            View row0DisclosureArrow = FindViewById(Resource.Id.headerCell);
            GlobalHelper.ShowWODetail(this, row0DisclosureArrow, pm);
            row0DisclosureArrow.SetBackgroundResource(Resource.Drawable.gradient_spinner_default);
        }

        protected override void OnResume()
        {
            // Keeps a screen name a subclass may already have set and only falls back to the
            // default label when none exists.
            ScreenName = ScreenName == null ? "PM Detail" : ScreenName;
            base.OnResume();

            // The menu item and type are reset on every resume, not only in OnCreate.
            SetDefaultMenuItem(2);
            type = MenuType.Detail;

            SetHeaderBackgroundColor(Resource.Color.dt_pm);
        }

        protected override void OnDestroy()
        {
            if (impairmentTimerButton != null)
            {
                // Detaches the handler added in BindImpairmentTask so the button no longer calls
                // into this activity after it is destroyed.
                impairmentTimerButton.Click -= this.ImpairmentTimerButtonTapped;
            }

            base.OnDestroy();
        }

        protected override void BindWorkOrder(WorkOrderPm wo)
        {
            // With no work order there is nothing to show, so the activity closes itself instead
            // of building views.
            if (wo == null)
            {
                Finish();
                return;
            }

            base.BindWorkOrder(wo);

            pm = wo;
            // Stores the property ID on the static PMMenu field, where it is shared beyond this
            // instance.
            PMMenu.PropertyID = pm.PropertyID;
            UpdateViews();
        }

        /// <summary>
        /// Builds the view for the current detail type at most once per activity. If PmDetailType
        /// matches none of the four types, nothing is added, yet viewsLoaded still becomes true.
        /// </summary>
        protected virtual void LoadViews()
        {
            if (viewsLoaded) return;

            RemovePMViews();

            if (GlobalHelper.PmDetailType == Convert.ToInt32(PMDetailType.Detail))
            {
                LoadDetailView();
            }
            else if (GlobalHelper.PmDetailType == Convert.ToInt32(PMDetailType.History))
            {
                LoadHistoryView();
            }
            else if (GlobalHelper.PmDetailType == Convert.ToInt32(PMDetailType.Attachment))
            {
                LoadAttachmentView();
            }
            else if (GlobalHelper.PmDetailType == Convert.ToInt32(PMDetailType.Action))
            {
                LoadActionView();
            }

            viewsLoaded = true;
        }

        protected virtual void RemovePMViews()
        {
            // Skips the call when the container is already empty; SetupViews can clear it again
            // right after LoadViews has.
            if (pm_views.ChildCount <= 0)
            {
                return;
            }

            pm_views.RemoveAllViews();
        }

        protected void LoadDetailView()
        {
            // Records Detail as the current type in GlobalHelper, so a later LoadViews that reads
            // that value builds this same view.
            this.SetupViews(2, MenuType.Detail, AppGlobal.Resources.GetString("Details").ToUpper(), PMDetailType.Detail);

            // Inflated with no parent and attached by hand, so the view is added to pm_views only
            // through the AddView call below.
            detailView = LayoutInflater.Inflate(Resource.Layout.PmDetailDetailView, null, false);

            pm_views.AddView(detailView);

            var eqTxt = detailView.FindViewById<TextView>(Resource.Id.lblEquipmentSection);
            eqTxt.SetTextColor(Resources.GetColor(Resource.Color.dt_pm));

            (detailView.FindViewById<LinearLayout>(Resource.Id.lytComments)).Visibility = ViewStates.Gone;
            (detailView.FindViewById<LinearLayout>(Resource.Id.eqReferencesLayout)).Visibility = ViewStates.Gone;
            (detailView.FindViewById<View>(Resource.Id.eqReferencesDivider)).Visibility = ViewStates.Gone;
            (detailView.FindViewById<View>(Resource.Id.eqReferencesDividerTop)).Visibility = ViewStates.Gone;

            // Without a work order only the empty layout stays, with the comment and reference
            // sections hidden above. The references section is shown again only by GetReferences.
            if (pm != null)
            {
                detailView.FindViewById<TextView>(Resource.Id.lblEquipmentSection).Text = AppGlobal.Resources.GetString("Equipment");
                detailView.FindViewById<TextView>(Resource.Id.lblName).Text = AppGlobal.Resources.GetString("Name");
                detailView.FindViewById<TextView>(Resource.Id.lblSystem).Text = AppGlobal.Resources.GetString("System");
                detailView.FindViewById<TextView>(Resource.Id.lblMake).Text = AppGlobal.Resources.GetString("Make");
                detailView.FindViewById<TextView>(Resource.Id.lblModel).Text = AppGlobal.Resources.GetString("Model");
                detailView.FindViewById<TextView>(Resource.Id.lblAssetTag).Text = AppGlobal.Resources.GetString("Asset_Tag_label");
                detailView.FindViewById<TextView>(Resource.Id.lblSerial).Text = AppGlobal.Resources.GetString("Serial");
                detailView.FindViewById<TextView>(Resource.Id.lblDetails).Text = AppGlobal.Resources.GetString("Details");

                detailView.FindViewById<TextView>(Resource.Id.txtName).Text = pm.EquipmentName;
                detailView.FindViewById<TextView>(Resource.Id.txtSystem).Text = pm.EquipmentSystem;
                detailView.FindViewById<TextView>(Resource.Id.txtMake).Text = pm.EquipmentMake;
                detailView.FindViewById<TextView>(Resource.Id.txtModel).Text = pm.EquipmentModel;
                detailView.FindViewById<TextView>(Resource.Id.txtAssetTag).Text = pm.EquipmentAssetCode;
                detailView.FindViewById<TextView>(Resource.Id.txtSerial).Text = pm.EquipmentSerial;
                detailView.FindViewById<TextView>(Resource.Id.txtDetails).Text = pm.EquipmentDetail;
                detailView.FindViewById<LinearLayout>(Resource.Id.lytEquipmentDetails).Visibility = ViewStates.Visible;

                detailView.FindViewById<TextView>(Resource.Id.lblAssetID).Text = AppGlobal.Resources.GetString("asset_code");
                detailView.FindViewById<TextView>(Resource.Id.lblWarrantyExpiry).Text = AppGlobal.Resources.GetString("WarrantyExpiry");

                detailView.FindViewById<TextView>(Resource.Id.lblInstallDate).Text = AppGlobal.Resources.GetString("Install_Date");
                detailView.FindViewById<TextView>(Resource.Id.lblInstallCost).Text = AppGlobal.Resources.GetString("Install_Cost");
                detailView.FindViewById<TextView>(Resource.Id.txtReplacementCost).Text = AppGlobal.Resources.GetString("Replacement_Cost");
                detailView.FindViewById<TextView>(Resource.Id.lblCondition).Text = AppGlobal.Resources.GetString("Condition");
                detailView.FindViewById<TextView>(Resource.Id.lblUsefullLife).Text = AppGlobal.Resources.GetString("Usefull_Life");
                detailView.FindViewById<TextView>(Resource.Id.lblComments).Text = AppGlobal.Resources.GetString("Comments");
                detailView.FindViewById<TextView>(Resource.Id.lblLastAssessment).Text = AppGlobal.Resources.GetString("Last_Assessment");

                detailView.FindViewById<TextView>(Resource.Id.txtAssetID).Text = pm.AssetCode;

                // A missing date, or either of the two fixed dates compared here, leaves the field
                // blank; any other date is shown with the locale format string.
                if (pm.DateWarrantyExpires == null || pm.DateWarrantyExpires == Convert.ToDateTime("1/1/0001") || pm.DateWarrantyExpires == Convert.ToDateTime("1/1/1900"))
                {
                    detailView.FindViewById<TextView>(Resource.Id.txtWarrantyExpiry).Text = "";
                }
                else
                {
                    var warrantyDate = pm.DateWarrantyExpires;
                    detailView.FindViewById<TextView>(Resource.Id.txtWarrantyExpiry).Text = string.Format(AppGlobal.Resources.GetString("Comppleted_Date_Locale"), warrantyDate.Date);
                }

                if (pm.DateInstall == null || pm.DateInstall == Convert.ToDateTime("1/1/0001") || pm.DateInstall == Convert.ToDateTime("1/1/1900"))
                {
                    detailView.FindViewById<TextView>(Resource.Id.txtInstallDate).Text = "";
                }
                else
                {
                    var installDate = pm.DateInstall;
                    // Despite its name, the result is the install date formatted like the other
                    // dates, not a count of years.
                    var noOfYears = CalculateYears(installDate, DateTime.Now);
                    detailView.FindViewById<TextView>(Resource.Id.txtInstallDate).Text = noOfYears;
                }

                // Zero or negative costs are shown as blank rather than as a currency amount.
                if (pm.InstallCost <= 0)
                {
                    detailView.FindViewById<TextView>(Resource.Id.txtInstallCost).Text = "";
                }
                else
                {
                    detailView.FindViewById<TextView>(Resource.Id.txtInstallCost).Text = ReturnCostValue(pm.InstallCost);
                }

                if (pm.ReplacementCost <= 0)
                {
                    detailView.FindViewById<TextView>(Resource.Id.txtReplacementCost2).Text = "";
                }
                else
                {
                    detailView.FindViewById<TextView>(Resource.Id.txtReplacementCost2).Text = ReturnCostValue(pm.ReplacementCost);
                }

                // ReturnCondition turns the condition code into a label and marks entries flagged
                // invalid.
                detailView.FindViewById<TextView>(Resource.Id.txtCondition).Text = ReturnCondition(pm.EquipmentCondition, pm.IsConditionValid);
                // Shows the useful life together with the year it runs out when the install date
                // is usable.
                detailView.FindViewById<TextView>(Resource.Id.txtUsefullLife).Text = EstimatedUsefulLifeExpiryYear(pm.DateInstall, pm.EstimatedUsefulLife);
                detailView.FindViewById<TextView>(Resource.Id.txtComments).Text = pm.LastAssessmentComment;

                if (pm.LastAssessmentDate == null || pm.LastAssessmentDate == Convert.ToDateTime("1/1/0001") || pm.LastAssessmentDate == Convert.ToDateTime("1/1/1900"))
                {
                    detailView.FindViewById<TextView>(Resource.Id.txtLastAssessment).Text = "";
                }
                else
                {
                    var lastAssessmentDate = pm.LastAssessmentDate;
                    detailView.FindViewById<TextView>(Resource.Id.txtLastAssessment).Text = string.Format(AppGlobal.Resources.GetString("Comppleted_Date_Locale"), lastAssessmentDate.Date);
                }

                // Both loads run after the local fields are filled; each updates detailView when
                // its own data arrives.
                GetReferences();
                GetImpairmentTask();
            }
        }

        private string CalculateYears(DateTime installDate, DateTime now)
        {
            return string.Format(AppGlobal.Resources.GetString("Comppleted_Date_Locale"), installDate);
        }

        /// <summary>
        /// Whole amounts are shown without decimals and others with two, in the current culture's
        /// currency format. For example, 1500m % 1 is 0, so the value is formatted with C0, while
        /// 12.5m % 1 is 0.5, so it is formatted with C2.
        /// </summary>
        private string ReturnCostValue(decimal cost)
        {
            var tempCost = cost;
            if ((tempCost % 1) == 0)
            {
                return string.Format("{0:C0}", (int)tempCost);
            }
            else
            {
                return string.Format("{0:C2}", tempCost);
            }
        }

        /// <summary>
        /// Codes "1" to "5" become localized condition words, and any other value passes through as
        /// it is. A non-empty value gets the invalid-entry suffix when valid is false, so "3" with
        /// false yields the Fair word followed by the suffix in parentheses. A null code skips the
        /// switch but still passes the empty-string check; with valid true, null plus ""
        /// concatenates to an empty string.
        /// </summary>
        private string ReturnCondition(string cond, bool valid)
        {
            var eqCondition = cond;
            switch (cond)
            {
                case "1":
                    eqCondition = AppGlobal.Resources.GetString("Excellent");
                    break;
                case "2":
                    eqCondition = AppGlobal.Resources.GetString("Good");
                    break;
                case "3":
                    eqCondition = AppGlobal.Resources.GetString("Fair");
                    break;
                case "4":
                    eqCondition = AppGlobal.Resources.GetString("Poor");
                    break;
                case "5":
                    eqCondition = AppGlobal.Resources.GetString("Failing");
                    break;
            }

            if (cond != "")
            {
                eqCondition = eqCondition + (valid ? "" : " (" + AppGlobal.Resources.GetString("Invalid_Entry") + ")");
            }

            return eqCondition;
        }

        /// <summary>
        /// A useful life of 0 gives an empty string. Otherwise the number is followed by the
        /// singular or plural word, and the expiry year is added in parentheses when the install
        /// date is usable. For example, a life of 10 with an install year Y gives "10 years
        /// (Y+10)", and a life of 1 with an unusable date gives "1 year".
        /// </summary>
        private string EstimatedUsefulLifeExpiryYear(DateTime instalDate, int usefulLife)
        {
            var estimatedLife = usefulLife.ToString();

            if (usefulLife != 0)
            {
                if (instalDate != null && instalDate != Convert.ToDateTime("1/1/0001") && instalDate != Convert.ToDateTime("1/1/1900"))
                {
                    var yr = instalDate.AddYears(usefulLife);

                    if (usefulLife == 1)
                    {
                        estimatedLife = estimatedLife + " " + AppGlobal.Resources.GetString("year") + " (" + yr.Year.ToString() + ")";
                    }
                    else
                    {
                        estimatedLife = estimatedLife + " " + AppGlobal.Resources.GetString("years") + " (" + yr.Year.ToString() + ")";
                    }
                }
                else
                {
                    if (usefulLife == 1)
                    {
                        estimatedLife = usefulLife.ToString() + " " + AppGlobal.Resources.GetString("year");
                    }
                    else
                    {
                        estimatedLife = usefulLife.ToString() + " " + AppGlobal.Resources.GetString("years");
                    }
                }
            }
            else
            {
                estimatedLife = "";
            }
            return estimatedLife;
        }

        private void GetReferences()
        {
            // Offline, no request is made and the references section stays hidden.
            if (AppGlobal.IsOnline())
            {
                UiHelper.DataBindAsync(
                    this,
                    PmWorkOrders.GetReferences(WorkOrderID),
                    references =>
                    {
                        // A null or empty result leaves the section hidden. Otherwise the
                        // references are stored on the work order before the adapter reads them.
                        if (references != null && references.Any())
                        {
                            this.pm.References = references.ToArray();
                            var detailViewLayout = (detailView.FindViewById<LinearLayout>(Resource.Id.eqReferencesLayout));
                            detailViewLayout.Visibility = ViewStates.Visible;

                            var detailViewLabel = (detailView.FindViewById<TextView>(Resource.Id.eqReferencesLabel));
                            detailViewLabel.Text = AppGlobal.Resources.GetString("References");

                            ListView mlistView = (detailView.FindViewById<ListView>(Resource.Id.lstReferences));
                            mlistView.Adapter = new EquipmentReferencesListAdapter(this, pm.References);
                            // Sizes the list from its rows, so every reference is laid out inside
                            // the detail view.
                            UiHelper.BaseHeightOnChildren(mlistView);
                        }
                    });
            }
        }

        private void GetImpairmentTask()
        {
            // Work orders that are not impairments never show the impairment section or the timer
            // button.
            if (pm.IsImpairment)
            {
                UiHelper.DataBindAsync(
                    this,
                    PmTasks.GetImpairmentTaskByWorkOrder(pm.ID),
                    BindImpairmentTask);
            }
        }

        private void BindImpairmentTask(PmImpairmentTaskView task)
        {
            // Stored first so the tap handler always sees the task from the most recent bind,
            // including one returned by a timer call.
            this.impairmentTask = task;

            var status = task.Status;

            detailView.FindViewById<LinearLayout>(Resource.Id.lytImpairmentDetails).Visibility = ViewStates.Visible;
            detailView.FindViewById<TextView>(Resource.Id.lblImpairmentTitle).Text = AppGlobal.Resources.GetString("Impairment");
            detailView.FindViewById<TextView>(Resource.Id.txtImpairmentDesc).Text = task.Desc;
            detailView.FindViewById<TextView>(Resource.Id.txtImpairmentDate).Text = task.CompletionDateString;
            detailView.FindViewById<TextView>(Resource.Id.txtImpairmentReason).Text = task.Reason;

            if (this.impairmentTimerButton == null)
            {
                this.impairmentTimerButton = detailView.FindViewById<Button>(Resource.Id.btnImpairmentTimer);
                this.impairmentTimerButton.Click += this.ImpairmentTimerButtonTapped;
            }

            // disable timer button and timer actions if task is assigned to pool
            if (pm.IsAssignedToPool)
            {
                this.impairmentTimerButton.Visibility = ViewStates.Gone;
                return;
            }
            else
            {
                this.impairmentTimerButton.Visibility = ViewStates.Visible;
            }


            // Default offers Start and Started offers Stop, each with a fixed background colour.
            // Completed hides the button, and any other status leaves the text as set before.
            switch (status)
            {
                case ImpairmentStatus.Default:
                    {
                        this.impairmentTimerButton.Text = AppGlobal.Resources.GetString("Start");
                        this.impairmentTimerButton.SetBackgroundColor(global::Android.Graphics.Color.ParseColor("#01D301"));
                        break;
                    }
                case ImpairmentStatus.Started:
                    {
                        this.impairmentTimerButton.Text = AppGlobal.Resources.GetString("Stop");
                        this.impairmentTimerButton.SetBackgroundColor(global::Android.Graphics.Color.ParseColor("#FF2600"));
                        break;
                    }
                case ImpairmentStatus.Completed:
                    {
                        this.impairmentTimerButton.Visibility = ViewStates.Gone;
                        break;
                    }
            }
        }

        /// <summary>
        /// Taps before a task has been bound are ignored. Only Default and Started start a request,
        /// and each asks for confirmation before the asynchronous start or stop call. Both calls
        /// report to HandleTimerResult.
        /// </summary>
        private void ImpairmentTimerButtonTapped(object sender, EventArgs e)
        {
            if (this.impairmentTask == null)
            {
                return;
            }

            var status = this.impairmentTask.Status;

            switch (status)
            {
                case ImpairmentStatus.Default:
                    {
                        string message = string.Format(AppGlobal.Resources.GetString("Impairment_timer_confirm"), AppGlobal.Resources.GetString("Start").ToLower());

                        UiHelper.Confirm(this, message, () => UiHelper.DataBindAsync(this, PmTasks.StartImpairmentTimer(this.impairmentTask), this.HandleTimerResult, true));

                        break;
                    }
                case ImpairmentStatus.Started:
                    {
                        string message = string.Format(AppGlobal.Resources.GetString("Impairment_timer_confirm"), AppGlobal.Resources.GetString("Stop").ToLower());

                        UiHelper.Confirm(this, message, () => UiHelper.DataBindAsync(this, PmTasks.StopImpairmentTimer(this.impairmentTask), this.HandleTimerResult, true));

                        break;
                    }
            }
        }

        /// <summary>
        /// Error values are joined one per line and shown in a single notice. The returned entity
        /// is rebound whether or not the save was valid, so the button reflects whatever task the
        /// call sent back.
        /// </summary>
        private void HandleTimerResult(Core.SaveResult result)
        {
            if (!result.IsValid)
            {
                var msg = string.Empty;

                result.Errors.Each(x => { msg += x.Value + System.Environment.NewLine; });
                UiHelper.NotifyError(this, msg);
            }

            BindImpairmentTask(result.Entity as PmImpairmentTaskView);
        }

        /// <summary>
        /// These three views have no version in this class. A subclass must override any view that
        /// PmDetailType can select, or LoadViews throws.
        /// </summary>
        protected virtual void LoadHistoryView()
        {
            throw new NotImplementedException("LoadHistoryView must be implemented by subclass");
        }

        protected virtual void LoadAttachmentView()
        {
            throw new NotImplementedException("LoadAttachmentView must be implemented by subclass");
        }

        protected virtual void LoadActionView()
        {
            throw new NotImplementedException("LoadActionView must be implemented by subclass");
        }

        /// <summary>
        /// Clears the container, updates the menu and header, and writes the detail type to the
        /// shared GlobalHelper value that LoadViews uses to choose which view to build.
        /// </summary>
        protected virtual void SetupViews(int defaultMenuItem, MenuType type, string headerTitle, PMDetailType detailType)
        {
            RemovePMViews();
            SetDefaultMenuItem(defaultMenuItem);
            this.type = type;
            SetHeaderTitle(headerTitle);
            GlobalHelper.PmDetailType = Convert.ToInt32(detailType);
        }
    }
}
