/*
 * Fills an equipment detail screen whose widgets already sit in the host Activity's layout. The
 * constructor stores the context and equipment, then calls initViews, then SetValues. initViews
 * finds the widgets, sets localized labels, wires the three footer clicks to the host's
 * IListenFooterSelection and fills the bottom fields once. SetValues shows or hides each top row
 * and its border from the value and the matching public flag. RefreshValues repeats only
 * SetValues. References become underlined TextViews that open their link through a view intent.
 */
namespace Mellatra.Android.Activities.AssetTag.Views
{
    using System;
    using AndroidX.Core.Content;
    using global::Android.App;
    using global::Android.Content;
    using global::Android.Graphics;
    using global::Android.Text;
    using global::Android.Text.Method;
    using global::Android.Util;
    using global::Android.Views;
    using global::Android.Widget;
    using Mellatra.Core;
    using Mellatra.Employees.Api.Models;

    /// <summary>
    /// The host context must be an Activity that also implements IListenFooterSelection, and its
    /// layout must already contain every id looked up here.
    /// </summary>
    public class EquipmentDetailView
    {
        /// <summary>
        /// Cast to Activity for every view lookup and used directly to build TextViews, read
        /// display metrics and start activities.
        /// </summary>
        private global::Android.Content.Context mContext;

        /// <summary>
        /// The host context itself, cast once in the constructor, so footer taps reach the
        /// Activity.
        /// </summary>
        private IListenFooterSelection listenFooterSelection;

        private TextView systemTv;

        private TextView makeTv;

        private TextView modelTv;

        private TextView assetCodeTv;

        private TextView serialTv;

        private TextView assetBarcodeTv;

        private TextView detailTv;

        private TextView woAttachmentsSelectionTv;

        private TextView woGaugeReadingsSelectionTv;

        private TextView woHistorySelectionTv;

        private LinearLayout referencesLl;

        /// <summary>
        /// Read by initViews and by every SetValues call; RefreshValues rereads this same
        /// reference, so edits made to the object show up on refresh.
        /// </summary>
        private Equipment mEquipment;

        // Line Border Views
        private View systemBorder, makeBorder, modelBorder, assetCodeBorder, serialBorder, assetBarcodeBorder, detailBorder;

        /// <summary>
        /// Row containers whose visibility SetValues switches through showFields; referenceLayout
        /// wraps the references block, referencesLl holds its generated rows.
        /// </summary>
        private LinearLayout systemLayout, makeLayout, modelLayout, assetCodeLayout, serialLayout, assetBarcodeLayout, detailLayout, referenceLayout;

        private TextView systemLabel, makeLabel, modelLabel, assetCodeLabel, serialLabel, assetBarcodeLabel, detailLabel, referencesLabel;

        /// <summary>
        /// Footer rows whose Click events are subscribed once in initViews.
        /// </summary>
        private LinearLayout attachmentSelection, historySelection, gaugeReadingSelection;

        // Property Values
        public bool systemValidateInfo = true;

        /// <summary>
        /// When a flag is true, an empty value hides its row; when false, the row stays visible
        /// even if empty. Change a flag, then call RefreshValues for it to take effect.
        /// </summary>
        public bool makeValidateInfo = true;

        public bool modelValidateInfo = true;

        public bool assetCodeValidateInfo = true;

        public bool serialValidateInfo = true;

        public bool assetBarcodeValidateInfo = true;

        public bool detailsValidateInfo = true;

        /// <summary>
        /// Unlike the other flags, false always hides the references block, and true shows it only
        /// when there is at least one reference.
        /// </summary>
        public bool referencesValidateInfo = true;

        /// <summary>
        /// initViews must run before SetValues because SetValues writes into the views initViews
        /// finds. If the context does not implement IListenFooterSelection, the cast throws
        /// InvalidCastException and nothing is set up.
        /// </summary>
        public EquipmentDetailView(Context context, Equipment equipment)
        {
            this.mContext = context;
            this.mEquipment = equipment;
            this.listenFooterSelection = (IListenFooterSelection)this.mContext;
            this.initViews();
            this.SetValues();
        }

        /// <summary>
        /// Initviewses this instance.
        /// </summary>
        private void initViews()
        {
            // Every lookup searches the Activity's content view. If an id is absent, FindViewById
            // returns null, and the Text assignment or event subscription that follows throws
            // NullReferenceException.
            systemTv = ((Activity)mContext).FindViewById<TextView>(Resource.Id.systemTv);
            systemBorder = ((Activity)mContext).FindViewById<View>(Resource.Id.systemBorder);
            this.systemLayout = ((Activity)mContext).FindViewById<LinearLayout>(Resource.Id.systemLayout);
            this.systemLabel = ((Activity)mContext).FindViewById<TextView>(Resource.Id.systemLabel);
            this.systemLabel.Text = AppGlobal.Resources.GetString("System");
            makeTv = ((Activity)mContext).FindViewById<TextView>(Resource.Id.makeTv);
            makeBorder = ((Activity)mContext).FindViewById<View>(Resource.Id.makeBorder);
            this.makeLayout = ((Activity)mContext).FindViewById<LinearLayout>(Resource.Id.makeLayout);
            this.makeLabel = ((Activity)mContext).FindViewById<TextView>(Resource.Id.makeLabel);
            this.makeLabel.Text = AppGlobal.Resources.GetString("Make");
            modelTv = ((Activity)mContext).FindViewById<TextView>(Resource.Id.modelTv);
            modelBorder = ((Activity)mContext).FindViewById<View>(Resource.Id.modelBorder);
            this.modelLayout = ((Activity)mContext).FindViewById<LinearLayout>(Resource.Id.modelLayout);
            this.modelLabel = ((Activity)mContext).FindViewById<TextView>(Resource.Id.modelLabel);
            this.modelLabel.Text = AppGlobal.Resources.GetString("Model");
            assetCodeTv = ((Activity)mContext).FindViewById<TextView>(Resource.Id.assetCodeTv);
            assetCodeBorder = ((Activity)mContext).FindViewById<View>(Resource.Id.assetCodeBorder);
            this.assetCodeLayout = ((Activity)mContext).FindViewById<LinearLayout>(Resource.Id.assetCodeLayout);
            this.assetCodeLabel = ((Activity)mContext).FindViewById<TextView>(Resource.Id.assetCodeLabel);
            this.assetCodeLabel.Text = AppGlobal.Resources.GetString("Asset_Tag_label");
            serialTv = ((Activity)mContext).FindViewById<TextView>(Resource.Id.serialTv);
            serialBorder = ((Activity)mContext).FindViewById<View>(Resource.Id.serialBorder);
            this.serialLayout = ((Activity)mContext).FindViewById<LinearLayout>(Resource.Id.serialLayout);
            this.serialLabel = ((Activity)mContext).FindViewById<TextView>(Resource.Id.serialLabel);
            this.serialLabel.Text = AppGlobal.Resources.GetString("Serial");
            assetBarcodeTv = ((Activity)mContext).FindViewById<TextView>(Resource.Id.assetBarcodeTv);
            assetBarcodeBorder = ((Activity)mContext).FindViewById<View>(Resource.Id.assetBarcodeBorder);
            this.assetBarcodeLayout = ((Activity)mContext).FindViewById<LinearLayout>(Resource.Id.assetBarcodeLayout);
            this.assetBarcodeLabel = ((Activity)mContext).FindViewById<TextView>(Resource.Id.assetBarcodeLabel);
            this.assetBarcodeLabel.Text = AppGlobal.Resources.GetString("asset_code");
            detailTv = ((Activity)mContext).FindViewById<TextView>(Resource.Id.detailTv);
            detailBorder = ((Activity)mContext).FindViewById<View>(Resource.Id.detailBorder);
            this.detailLayout = ((Activity)mContext).FindViewById<LinearLayout>(Resource.Id.detailLayout);
            this.detailLabel = ((Activity)mContext).FindViewById<TextView>(Resource.Id.detailLabel);
            this.detailLabel.Text = AppGlobal.Resources.GetString("Details");
            referencesLl = ((Activity)mContext).FindViewById<LinearLayout>(Resource.Id.referencesLl);
            this.referenceLayout = ((Activity)mContext).FindViewById<LinearLayout>(Resource.Id.referenceLayout);
            this.referencesLabel = ((Activity)mContext).FindViewById<TextView>(Resource.Id.referencesLabel);
            this.referencesLabel.Text = AppGlobal.Resources.GetString("References");
            // Selections
            this.attachmentSelection = ((Activity)mContext).FindViewById<LinearLayout>(Resource.Id.attachmentSelection);
            // initViews runs only from the constructor, so each handler is attached once;
            // subscribing again would fire the listener twice per tap.
            this.attachmentSelection.Click += OnAttachmentOptionSelected;
            this.historySelection = ((Activity)mContext).FindViewById<LinearLayout>(Resource.Id.historySelection);
            this.historySelection.Click += OnHistoryOptionSelected;
            this.gaugeReadingSelection = ((Activity)mContext).FindViewById<LinearLayout>(Resource.Id.gaugeReadingSelection);
            this.gaugeReadingSelection.Click += OnGaugeReadingOptionSelected;
            this.woHistorySelectionTv = ((Activity)mContext).FindViewById<TextView>(Resource.Id.woHistorySelectionTv);
            this.woHistorySelectionTv.Text = AppGlobal.Resources.GetString("WO_History");
            this.woAttachmentsSelectionTv = ((Activity)mContext).FindViewById<TextView>(Resource.Id.woAttachmentsSelectionTv);
            this.woAttachmentsSelectionTv.Text = AppGlobal.Resources.GetString("Attachments");
            this.woGaugeReadingsSelectionTv = ((Activity)mContext).FindViewById<TextView>(Resource.Id.woGaugeReadingsSelectionTv);
            this.woGaugeReadingsSelectionTv.Text = AppGlobal.Resources.GetString("Gauge_Reading");

            //Bottom Fields
            TextView contentTextView = ((Activity)this.mContext).FindViewById<TextView>(Resource.Id.warrantyExpiryTextView);
            contentTextView.Text = AppGlobal.Resources.GetString("WarrantyExpiry");
            // One variable is reused for the eight bottom labels. Their values are filled below
            // and are not refreshed by RefreshValues.
            contentTextView = ((Activity)this.mContext).FindViewById<TextView>(Resource.Id.installDateTextView);
            contentTextView.Text = AppGlobal.Resources.GetString("Install_Date");
            contentTextView = ((Activity)this.mContext).FindViewById<TextView>(Resource.Id.installCostTextView);
            contentTextView.Text = AppGlobal.Resources.GetString("Install_Cost");
            contentTextView = ((Activity)this.mContext).FindViewById<TextView>(Resource.Id.replacementCostTextView);
            contentTextView.Text = AppGlobal.Resources.GetString("Replacement_Cost");
            contentTextView = ((Activity)this.mContext).FindViewById<TextView>(Resource.Id.conditionTextView);
            contentTextView.Text = AppGlobal.Resources.GetString("Condition");
            contentTextView = ((Activity)this.mContext).FindViewById<TextView>(Resource.Id.usefulLifeTextView);
            contentTextView.Text = AppGlobal.Resources.GetString("Usefull_Life");
            contentTextView = ((Activity)this.mContext).FindViewById<TextView>(Resource.Id.commentsTextView);
            contentTextView.Text = AppGlobal.Resources.GetString("Comments");
            contentTextView = ((Activity)this.mContext).FindViewById<TextView>(Resource.Id.lastAssessmentTextView);
            contentTextView.Text = AppGlobal.Resources.GetString("Last_Assessment");

            // A date equal to 1/1/0001 (DateTime.MinValue) or 1/1/1900 means no date, and the
            // field is blanked. The comparison is exact, so 1900-01-01 08:00 differs from the
            // parsed midnight value and would still be shown. Both sentinel strings read the same
            // in month-first and day-first cultures.
            if (mEquipment.DateWarrantyExpires != null && DateTime.Compare(mEquipment.DateWarrantyExpires, Convert.ToDateTime("1/1/0001")) != 0 && DateTime.Compare(mEquipment.DateWarrantyExpires, Convert.ToDateTime("1/1/1900")) != 0)
            {
                DateTime date = (DateTime)mEquipment.DateWarrantyExpires;
                TextView warrantyExpiryValueTextView = ((Activity)this.mContext).FindViewById<TextView>(Resource.Id.warrantyExpiryValueTextView);
                // date.Date drops the time of day before the shared date format string is applied.
                warrantyExpiryValueTextView.Text = String.Format(AppGlobal.Resources.GetString("Comppleted_Date_Locale"), date.Date);
            }
            else
            {
                TextView warrantyExpiryValueTextView = ((Activity)this.mContext).FindViewById<TextView>(Resource.Id.warrantyExpiryValueTextView);
                warrantyExpiryValueTextView.Text = "";
            }

            if (mEquipment.DateInstall != null && DateTime.Compare(mEquipment.DateInstall, Convert.ToDateTime("1/1/0001")) != 0 && DateTime.Compare(mEquipment.DateInstall, Convert.ToDateTime("1/1/1900")) != 0)
            {
                DateTime installDate = (DateTime)mEquipment.DateInstall;
                TextView installDateValueTextView = ((Activity)this.mContext).FindViewById<TextView>(Resource.Id.installDateValueTextView);
                // The install date row shows CalculateYears' result, which is the install date
                // itself rendered with the same date format string as the other date fields.
                installDateValueTextView.Text = CalculateYears((DateTime)mEquipment.DateInstall, DateTime.Now);
            }
            else
            {
                TextView installDateValueTextView = ((Activity)this.mContext).FindViewById<TextView>(Resource.Id.installDateValueTextView);
                installDateValueTextView.Text = "";
            }

            // Only positive amounts are shown; zero or a negative cost leaves the field empty.
            if (mEquipment.InstallCost != null && mEquipment.InstallCost > 0)
            {
                TextView installCostValueTextView = ((Activity)this.mContext).FindViewById<TextView>(Resource.Id.installCostValueTextView);
                installCostValueTextView.Text = ReturnCostValue(mEquipment.InstallCost);
            }
            else
            {
                TextView installCostValueTextView = ((Activity)this.mContext).FindViewById<TextView>(Resource.Id.installCostValueTextView);
                installCostValueTextView.Text = "";
            }

            if (mEquipment.ReplacementCost != null && mEquipment.ReplacementCost > 0)
            {
                TextView replacementCostValueTextView = ((Activity)this.mContext).FindViewById<TextView>(Resource.Id.replacementCostValueTextView);
                replacementCostValueTextView.Text = ReturnCostValue(mEquipment.ReplacementCost);
            }
            else
            {
                TextView replacementCostValueTextView = ((Activity)this.mContext).FindViewById<TextView>(Resource.Id.replacementCostValueTextView);
                replacementCostValueTextView.Text = "";
            }
            TextView conditionValueTextView = ((Activity)this.mContext).FindViewById<TextView>(Resource.Id.conditionValueTextView);
            // Codes 1 to 5 become condition words, and an invalid entry gets a marker; see
            // ReturnCondition.
            conditionValueTextView.Text = ReturnCondition(mEquipment.EquipmentCondition, mEquipment.IsConditionValid);
            TextView usefulLifeValueTextView = ((Activity)this.mContext).FindViewById<TextView>(Resource.Id.usefulLifeValueTextView);
            // Combines the install date and the useful life in years into text such as "10 years
            // (2025)"; zero gives an empty field.
            usefulLifeValueTextView.Text = EstimatedUsefulLifeExpiryYear(mEquipment.DateInstall, mEquipment.EstimatedUsefulLife);
            TextView commentsValueTextView = ((Activity)this.mContext).FindViewById<TextView>(Resource.Id.commentsValueTextView);
            commentsValueTextView.Text = mEquipment.LastAssessmentComment;

            // Same sentinel rule as the warranty date: MinValue or 1/1/1900 shows nothing.
            if (mEquipment.LastAssessmentDate != null && DateTime.Compare(mEquipment.LastAssessmentDate, Convert.ToDateTime("1/1/0001")) != 0 && DateTime.Compare(mEquipment.LastAssessmentDate, Convert.ToDateTime("1/1/1900")) != 0)
            {
                DateTime date = (DateTime)mEquipment.LastAssessmentDate;
                TextView lastAssessmentValueTextView = ((Activity)this.mContext).FindViewById<TextView>(Resource.Id.lastAssessmentValueTextView);
                lastAssessmentValueTextView.Text = String.Format(AppGlobal.Resources.GetString("Comppleted_Date_Locale"), date.Date);
            }
            else
            {
                TextView lastAssessmentValueTextView = ((Activity)this.mContext).FindViewById<TextView>(Resource.Id.lastAssessmentValueTextView);
                lastAssessmentValueTextView.Text = "";
            }
        }

        /// <summary>
        /// Returns installDate formatted with the shared date format string. Unlike the other date
        /// fields, Date is not applied here, so any time component reaches the format.
        /// </summary>
        private string CalculateYears(DateTime installDate, DateTime now)
        {
            int age = now.Year - installDate.Year;

            if (installDate > now.AddYears(-age))
            {
                age--;
            }

            return String.Format(AppGlobal.Resources.GetString("Comppleted_Date_Locale"), installDate);
        }

        /// <summary>
        /// Uses the current culture's currency format. Whole amounts drop the decimals, so 1500.00
        /// gives "$1,500" under en-US; 1499.5 gives "$1,499.50". A whole amount beyond int range
        /// makes the (int) cast throw OverflowException.
        /// </summary>
        private string ReturnCostValue(decimal cost)
        {
            decimal monto = (decimal)cost;
            
            if ((monto % 1) == 0)
            {
                return String.Format("{0:C0}", (int)monto);
            }
            
            return String.Format("{0:C2}", monto);
        }

        /// <summary>
        /// Maps codes "1" to "5" to localized words from Excellent to Failing; any other code is
        /// shown as it is. When valid is false, a non-empty code gets " (…)" with the invalid-entry
        /// text appended, e.g. ("3", false) gives the Fair text followed by that marker. An empty
        /// string returns empty. A null code matches no case, then passes the != "" test, so it
        /// returns "" when valid and only the marker when not.
        /// </summary>
        private string ReturnCondition(string cond, bool valid)
        {
            string strCond = cond;

            switch (cond)
            {
                case "1":
                    strCond = AppGlobal.Resources.GetString("Excellent");
                    break;
                case "2":
                    strCond = AppGlobal.Resources.GetString("Good");
                    break;
                case "3":
                    strCond = AppGlobal.Resources.GetString("Fair");
                    break;
                case "4":
                    strCond = AppGlobal.Resources.GetString("Poor");
                    break;
                case "5":
                    strCond = AppGlobal.Resources.GetString("Failing");
                    break;
            }

            if (cond != "")
            {
                strCond = strCond + (valid ? "" : " (" + AppGlobal.Resources.GetString("Invalid_Entry") + ")");
            }

            return strCond;
        }

        /// <summary>
        /// For zero life, returns "". For life 10 and an install date in 2015, returns "10 years
        /// (2025)", and a life of 1 uses the singular word. When the install date is a sentinel
        /// (MinValue or 1/1/1900), the expiry year is left out, giving "10 years". AddYears throws
        /// ArgumentOutOfRangeException if the result passes year 9999.
        /// </summary>
        private string EstimatedUsefulLifeExpiryYear(DateTime instalDate, int usefulLife)
        {
            string strUsefullife = usefulLife.ToString();
            if (usefulLife != 0)
            {
                if (instalDate != null && DateTime.Compare(instalDate, Convert.ToDateTime("1/1/0001")) != 0 && DateTime.Compare(instalDate, Convert.ToDateTime("1/1/1900")) != 0)
                {
                    int expiryYear = instalDate.AddYears(usefulLife).Year;    
                    strUsefullife = usefulLife == 1 ? strUsefullife + " " + AppGlobal.Resources.GetString("year") + " (" + expiryYear.ToString() + ")" : strUsefullife + " " + AppGlobal.Resources.GetString("years") + " (" + expiryYear.ToString() + ")";
                }
                else
                {
                    strUsefullife = usefulLife == 1 ? usefulLife.ToString() + " " + AppGlobal.Resources.GetString("year") : usefulLife.ToString() + " " + AppGlobal.Resources.GetString("years");
                }
            }
            else
            {
                strUsefullife = "";
            }

            return strUsefullife;
        }

        /// <summary>
        /// These three handlers forward each footer tap to the host Activity, which decides what to
        /// open.
        /// </summary>
        private void OnGaugeReadingOptionSelected(object sender, EventArgs e)
        {
            this.listenFooterSelection.OnGaugeReadingOptionSelected();
        }
        private void OnHistoryOptionSelected(object sender, EventArgs e)
        {
            this.listenFooterSelection.OnWoHistoryOptionSelected();
        }
        private void OnAttachmentOptionSelected(object sender, EventArgs e)
        {
            this.listenFooterSelection.OnAttachmentOptionSelected();
        }

        /// <summary>
        /// One member per top row; showFields maps each member to its layout and, except for
        /// REFERENCES, its separator border.
        /// </summary>
        private enum Fields
        {
            SYSTEM, MAKE, MODEL, ASSETCODE, SERIAL, ASSETBARCODE, DETAIL, REFERENCES
        }

        /// <summary>
        /// A row and its border are switched together, so a hidden row leaves no stray separator
        /// line. The references block has no border. An unlisted value changes nothing.
        /// </summary>
        private void showFields(bool show, Fields fields)
        {
            switch (fields)
            {
                case Fields.SYSTEM:
                    this.showHideView(show, systemLayout);
                    this.showHideView(show, systemBorder);
                    break;
                case Fields.MAKE:
                    this.showHideView(show, makeLayout);
                    this.showHideView(show, makeBorder);
                    break;
                case Fields.MODEL:
                    this.showHideView(show, modelLayout);
                    this.showHideView(show, modelBorder);
                    break;
                case Fields.ASSETCODE:
                    this.showHideView(show, assetCodeLayout);
                    this.showHideView(show, assetCodeBorder);
                    break;
                case Fields.SERIAL:
                    this.showHideView(show, serialLayout);
                    this.showHideView(show, serialBorder);
                    break;
                case Fields.ASSETBARCODE:
                    this.showHideView(show, assetBarcodeLayout);
                    this.showHideView(show, assetBarcodeBorder);
                    break;
                case Fields.DETAIL:
                    this.showHideView(show, detailLayout);
                    this.showHideView(show, detailBorder);
                    break;
                case Fields.REFERENCES:
                    this.showHideView(show, referenceLayout);
                    break;
            }
        }

        /// <summary>
        /// Gone removes the view from layout, so following rows move up; Invisible would keep the
        /// gap.
        /// </summary>
        private void showHideView(bool show, View view)
        {
            if (show)
            {
                view.Visibility = ViewStates.Visible;
            }
            else
            {
                view.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Reapplies only the top-row visibility and values from the current mEquipment and flags.
        /// The bottom fields set in initViews keep their first values.
        /// </summary>
        public void RefreshValues()
        {
            this.SetValues();
        }

        /// <summary>
        /// Each top row is hidden only when its value is null or empty and its flag is true. For
        /// example, an empty Make with makeValidateInfo false shows the Make row with blank text. A
        /// shown row gets its text written after it is made visible.
        /// </summary>
        private void SetValues()
        {
            if (string.IsNullOrEmpty(mEquipment.ClassDescription) && systemValidateInfo)
            {
                showFields(false, Fields.SYSTEM);
            }
            else
            {
                showFields(true, Fields.SYSTEM);
                this.SetSystem(mEquipment.ClassDescription);
            }

            if (string.IsNullOrEmpty(mEquipment.Make) && makeValidateInfo)
            {
                showFields(false, Fields.MAKE);
            }
            else
            {
                showFields(true, Fields.MAKE);
                this.SetMake(mEquipment.Make);
            }

            if (string.IsNullOrEmpty(mEquipment.Model) && modelValidateInfo)
            {
                showFields(false, Fields.MODEL);
            }
            else
            {
                showFields(true, Fields.MODEL);
                this.SetModel(mEquipment.Model);
            }

            if (string.IsNullOrEmpty(mEquipment.AssetCode) && assetCodeValidateInfo)
            {
                showFields(false, Fields.ASSETCODE);
            }
            else
            {
                showFields(true, Fields.ASSETCODE);
                this.SetAssetCode(mEquipment.AssetCode);
            }

            if (string.IsNullOrEmpty(mEquipment.SerialNumber) && serialValidateInfo)
            {
                showFields(false, Fields.SERIAL);
            }
            else
            {
                showFields(true, Fields.SERIAL);
                this.SetSerial(mEquipment.SerialNumber);
            }

            if (string.IsNullOrEmpty(mEquipment.AssetBarCode) && assetBarcodeValidateInfo)
            {
                showFields(false, Fields.ASSETBARCODE);
            }
            else
            {
                showFields(true, Fields.ASSETBARCODE);
                this.SetAssetBarode(mEquipment.AssetBarCode);
            }

            if (string.IsNullOrEmpty(mEquipment.Detail) && detailsValidateInfo)
            {
                showFields(false, Fields.DETAIL);
            }
            else
            {
                showFields(true, Fields.DETAIL);
                this.SetDetail(mEquipment.Detail);
            }

            // The test is inverted from the rows above: references are shown only when the array
            // is non-empty and the flag is true.
            if (mEquipment.References != null && mEquipment.References.Length > 0 && referencesValidateInfo)
            {
                showFields(true, Fields.REFERENCES);
                this.SetReferences(mEquipment.References);
            }
            else
            {
                showFields(false, Fields.REFERENCES);
            }
        }

        /// <summary>
        /// Set Values
        /// </summary>

        public void SetSystem(string system)
        {
            // These setters only write text and never change visibility, so a value set directly
            // on a hidden row stays unseen until SetValues shows the row.
            this.systemTv.Text = system;
        }

        public void SetMake(string make)
        {
            this.makeTv.Text = make;
        }

        public void SetModel(string model)
        {
            this.modelTv.Text = model;
        }

        public void SetAssetCode(string code)
        {
            this.assetCodeTv.Text = code;
        }

        public void SetSerial(string serial)
        {
            this.serialTv.Text = serial;
        }

        public void SetAssetBarode(string code)
        {
            this.assetBarcodeTv.Text = code;
        }

        public void SetDetail(string detail)
        {
            this.detailTv.Text = detail;
        }

        /// <summary>
        /// The container is cleared before rebuilding, so repeated calls do not duplicate rows. A
        /// null or empty array returns early and leaves the earlier rows in place.
        /// </summary>
        public void SetReferences(EquipmentReference[] references)
        {
            if (references != null && references.Length > 0)
            {
                this.referencesLl.RemoveAllViews();
                foreach (EquipmentReference reference in references)
                {
                    // Null description or link fields become empty strings, so a reference with no
                    // description still adds an empty, tappable row.
                    string description = reference.Description ?? "";
                    string refe = reference.Reference ?? "";

                    TextView tv = new TextView(this.mContext);
                    tv.Typeface = Typeface.DefaultBold;
                    tv.Ellipsize = TextUtils.TruncateAt.End;
                    tv.SetSingleLine(true);
                    // Converting 18 in Px units returns 18 unchanged, and the TextSize setter
                    // treats the number as scaled pixels, so the text is 18sp.
                    tv.TextSize = (int)TypedValue.ApplyDimension(ComplexUnitType.Px, 18, this.mContext.Resources.DisplayMetrics);
                    tv.Clickable = true;
                    tv.SetTextColor(new Color(ContextCompat.GetColor(this.mContext, Resource.Color.colorPrimary)));
                    tv.PaintFlags = PaintFlags.UnderlineText;
                    // Width wraps the text; height is 30dp converted to pixels for the device
                    // density.
                    tv.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.WrapContent, (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 30, this.mContext.Resources.DisplayMetrics));
                    tv.Text = description;
                    // A C# foreach creates a fresh loop variable on each pass, so each row's
                    // lambda opens its own reference rather than the last one.
                    tv.Click += (sender2, e2) => OnUrlClicked(sender2, e2, reference);
                    tv.MovementMethod = LinkMovementMethod.Instance;

                    this.referencesLl.AddView(tv);
                }
            }
        }

        /// <summary>
        /// Opens the reference string as a URI with a view intent. When no installed app can handle
        /// it, ActivityNotFoundException is caught and the tap does nothing.
        /// </summary>
        private void OnUrlClicked(object sender, EventArgs e, EquipmentReference reference)
        {
            global::Android.Net.Uri uri = global::Android.Net.Uri.Parse(reference.Reference);
            Intent intent = new Intent(Intent.ActionView, uri);
            try
            {
                this.mContext.StartActivity(intent);
            }
            catch (ActivityNotFoundException)
            {
            }
        }
    }
}
