/*
 * Edits one work-order service entry through eight money fields (labour, markup, material and
 * admin amounts, each with its tax), a quantity field and an external checkbox. OnViewModelSet
 * finds these views, limits their keys with DigitsKeyListener and attaches a DecimalTextWatcher
 * that drops a trailing character which breaks the decimal pattern. While the activity is resumed,
 * losing focus, the Done key and checking the checkbox all call TriggerChanges; a new work order
 * does too. TriggerChanges rewrites the eight money fields to two decimals in the current culture.
 * Quantity is filtered but never reformatted. The handlers are added in OnResume and removed in
 * OnPause in matching pairs.
 */
namespace Mellatra.Android.Activities.TR.Service
{
    using System;
    using System.Globalization;
    using System.Text.RegularExpressions;

    using Mellatra.Core.Message;
    using Mellatra.Core.ViewModels.Tr.Service;

    using Cirrious.MvvmCross.Binding.Droid.BindingContext;
    using Cirrious.MvvmCross.ViewModels;

    using global::Android.App;
    using global::Android.Content.PM;
    using global::Android.Text;
    using global::Android.Views;
    using global::Android.Widget;

    using Java.Interop;

    [Activity(Label = "Work Order Service", ScreenOrientation = ScreenOrientation.Portrait)]
    public class WoService : BaseWoFragmentActivity
    {
        private EditText labourAmount;
        private EditText labourTaxAmount;
        private EditText markupAmount;
        private EditText markupTaxAmount;
        private EditText materialAmount;
        private EditText materialTaxAmount;
        private EditText adminAmount;
        private EditText adminTaxAmount;
        private EditText quantity;
        private CheckBox external;

        public new WorkOrderServiceEntryViewModel ViewModel
        {
            get { return (WorkOrderServiceEntryViewModel)base.ViewModel; }
            set { base.ViewModel = value; }
        }

        protected override int TitleBarColor
        {
            get
            {
                return Resource.Color.wo_service;
            }
        }

        protected override string Title
        {
            get { return ViewModel.Title; }
        }

        protected override int LayoutResourceID
        {
            get
            {
                return Resource.Layout.activity_wo_service;
            }
        }

        protected override void OnViewModelSet()
        {
            base.OnViewModelSet();

            this.external = FindViewById<CheckBox>(Resource.Id.woservice_external);
            this.quantity = FindViewById<EditText>(Resource.Id.quantity);
            this.labourAmount = FindViewById<EditText>(Resource.Id.woservice_labour);
            this.labourTaxAmount = FindViewById<EditText>(Resource.Id.woservice_labour_tax);
            this.markupAmount = FindViewById<EditText>(Resource.Id.woservice_markup);
            this.markupTaxAmount = FindViewById<EditText>(Resource.Id.woservice_markup_tax);
            this.materialAmount = FindViewById<EditText>(Resource.Id.woservice_material);
            this.materialTaxAmount = FindViewById<EditText>(Resource.Id.woservice_material_tax);
            this.adminAmount = FindViewById<EditText>(Resource.Id.woservice_admin);
            this.adminTaxAmount = FindViewById<EditText>(Resource.Id.woservice_admin_tax);

            // Quantity accepts no minus sign, while every money field may be negative. Both sets
            // accept '.' and ',', so either key can serve as the decimal point.
            string accept = "0123456789.,";
            string acceptNeg = "0123456789-.,";
            quantity.KeyListener = global::Android.Text.Method.DigitsKeyListener.GetInstance(accept);
            labourAmount.KeyListener = global::Android.Text.Method.DigitsKeyListener.GetInstance(acceptNeg);
            labourTaxAmount.KeyListener = global::Android.Text.Method.DigitsKeyListener.GetInstance(acceptNeg);
            markupAmount.KeyListener = global::Android.Text.Method.DigitsKeyListener.GetInstance(acceptNeg);
            markupTaxAmount.KeyListener = global::Android.Text.Method.DigitsKeyListener.GetInstance(acceptNeg);
            materialAmount.KeyListener = global::Android.Text.Method.DigitsKeyListener.GetInstance(acceptNeg);
            materialTaxAmount.KeyListener = global::Android.Text.Method.DigitsKeyListener.GetInstance(acceptNeg);
            adminAmount.KeyListener = global::Android.Text.Method.DigitsKeyListener.GetInstance(acceptNeg);
            adminTaxAmount.KeyListener = global::Android.Text.Method.DigitsKeyListener.GetInstance(acceptNeg);

            quantity.AddTextChangedListener(new DecimalTextWatcher(quantity));
            labourAmount.AddTextChangedListener(new DecimalTextWatcher(labourAmount));
            labourTaxAmount.AddTextChangedListener(new DecimalTextWatcher(labourTaxAmount));
            markupAmount.AddTextChangedListener(new DecimalTextWatcher(markupAmount));
            markupTaxAmount.AddTextChangedListener(new DecimalTextWatcher(markupTaxAmount));
            materialAmount.AddTextChangedListener(new DecimalTextWatcher(materialAmount));
            materialTaxAmount.AddTextChangedListener(new DecimalTextWatcher(materialTaxAmount));
            adminAmount.AddTextChangedListener(new DecimalTextWatcher(adminAmount));
            adminTaxAmount.AddTextChangedListener(new DecimalTextWatcher(adminTaxAmount));
        }

        protected override void OnResume()
        {
            base.OnResume();
            // The money fields are reformatted on each resume, so values that were already there
            // are shown with two decimals.
            LoadActivitySlidingMenu();
            this.TriggerChanges();

            // Every handler added here is removed in OnPause; adding a field here without removing
            // it there would stack handlers across resumes.
            labourAmount.FocusChange += OnFocusChange;
            labourTaxAmount.FocusChange += OnFocusChange;
            markupAmount.FocusChange += OnFocusChange;
            markupTaxAmount.FocusChange += OnFocusChange;
            materialAmount.FocusChange += OnFocusChange;
            materialTaxAmount.FocusChange += OnFocusChange;
            adminAmount.FocusChange += OnFocusChange;
            adminTaxAmount.FocusChange += OnFocusChange;
            quantity.FocusChange += OnFocusChange;
            external.CheckedChange += OnCheckedChange;

            labourAmount.EditorAction += OnEditorAction;
            labourTaxAmount.EditorAction += OnEditorAction;
            markupAmount.EditorAction += OnEditorAction;
            markupTaxAmount.EditorAction += OnEditorAction;
            materialAmount.EditorAction += OnEditorAction;
            materialTaxAmount.EditorAction += OnEditorAction;
            adminAmount.EditorAction += OnEditorAction;
            adminTaxAmount.EditorAction += OnEditorAction;
            quantity.EditorAction += OnEditorAction;
        }

        protected override void OnPause()
        {
            base.OnPause();

            labourAmount.FocusChange -= OnFocusChange;
            labourTaxAmount.FocusChange -= OnFocusChange;
            markupAmount.FocusChange -= OnFocusChange;
            markupTaxAmount.FocusChange -= OnFocusChange;
            materialAmount.FocusChange -= OnFocusChange;
            materialTaxAmount.FocusChange -= OnFocusChange;
            adminAmount.FocusChange -= OnFocusChange;
            adminTaxAmount.FocusChange -= OnFocusChange;
            quantity.FocusChange -= OnFocusChange;
            external.CheckedChange -= OnCheckedChange;

            labourAmount.EditorAction -= OnEditorAction;
            labourTaxAmount.EditorAction -= OnEditorAction;
            markupAmount.EditorAction -= OnEditorAction;
            markupTaxAmount.EditorAction -= OnEditorAction;
            materialAmount.EditorAction -= OnEditorAction;
            materialTaxAmount.EditorAction -= OnEditorAction;
            adminAmount.EditorAction -= OnEditorAction;
            adminTaxAmount.EditorAction -= OnEditorAction;
            quantity.EditorAction -= OnEditorAction;
        }

        /// <summary>
        /// Formatting runs only when a field loses focus, not when it gains it.
        /// </summary>
        private void OnFocusChange(object sender, View.FocusChangeEventArgs focusChangeEventArgs)
        {
            if (!focusChangeEventArgs.HasFocus)
            {
                this.TriggerChanges();
            }
        }

        /// <summary>
        /// Only checking the box triggers formatting; unchecking does nothing, and the checked
        /// value itself is not read here.
        /// </summary>
        private void OnCheckedChange(object sender, CompoundButton.CheckedChangeEventArgs checkedChangeEventArgs)
        {
            if (checkedChangeEventArgs.IsChecked)
            {
                this.TriggerChanges();
            }
        }

        /// <summary>
        /// Only the Done action formats the fields and hides the keyboard; other editor actions are
        /// ignored.
        /// </summary>
        private void OnEditorAction(object sender, TextView.EditorActionEventArgs editorActionEventArgs)
        {
            if (editorActionEventArgs.ActionId == global::Android.Views.InputMethods.ImeAction.Done)
            {
                this.TriggerChanges();
                GlobalHelper.HideKeyboard(this);
            }
        }

        /// <summary>
        /// An empty or unparsable field is left unchanged. Assigning the formatted text fires the
        /// field's DecimalTextWatcher again, but the result matches its pattern, so the watcher
        /// leaves the text alone.
        /// </summary>
        private void ApplyCurrencyFormat(EditText editText)
        {
            double amount;
            // Both ',' and '.' become '.', and then the culture's decimal separator. Example:
            // "1,5" becomes "1.5" in a culture using '.', and "1,5" again in a culture using ',';
            // both parse to 1.5.
            string text = editText.Text.Replace(",", ".").Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
            if (text.Length > 0 && double.TryParse(text, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.CurrentCulture, out amount))
            {
                // The value is written with exactly two decimals in the current culture. For
                // example, 1.5 becomes "1.50" and -3 becomes "-3.00".
                editText.Text = string.Format(CultureInfo.CurrentCulture, "{0:f2}", amount);
			}
        }

        private void TriggerChanges()
        {
            this.ApplyCurrencyFormat(this.labourAmount);
            this.ApplyCurrencyFormat(this.labourTaxAmount);
            this.ApplyCurrencyFormat(this.materialAmount);
            this.ApplyCurrencyFormat(this.materialTaxAmount);
            this.ApplyCurrencyFormat(this.markupAmount);
            this.ApplyCurrencyFormat(this.markupTaxAmount);
            this.ApplyCurrencyFormat(this.adminAmount);
            this.ApplyCurrencyFormat(this.adminTaxAmount);
        }

        /// <summary>
        /// Derives from Java.Lang.Object so that it can implement the Java ITextWatcher interface
        /// and be passed to AddTextChangedListener.
        /// </summary>
        public class DecimalTextWatcher : Java.Lang.Object, global::Android.Text.ITextWatcher
        {
            private EditText eText;

            public DecimalTextWatcher(EditText text)
            {
                this.eText = text;
            }

            public void AfterTextChanged(IEditable s)
            {
            }

            public void BeforeTextChanged(Java.Lang.ICharSequence s, int start, int count, int after)
            {
            }

            /// <summary>
            /// The text may have an optional leading minus, digits, and at most one separator that
            /// is all '.' or all ','. Example: "12.5" and "12,5" pass, while "12.5." loses its last
            /// character and becomes "12.5". An empty field and a lone "-" both match. The last
            /// character is removed even if the edit happened earlier in the text. Assigning Text
            /// raises this callback again, so the check repeats until the text matches.
            /// </summary>
            public void OnTextChanged(Java.Lang.ICharSequence s, int start, int before, int count)
            {
                string exp = @"^[-]?[0-9]*(?:\.[0-9]*)?$";
                string exp2 = @"^[-]?[0-9]*(?:\,[0-9]*)?$";
                Regex r = new Regex(exp);
                Regex r2 = new Regex(exp2);
                if (!r.IsMatch(eText.Text) && !r2.IsMatch(eText.Text))
                {
                    // After trimming, the cursor is moved to the end, because replacing the text
                    // would otherwise leave it somewhere else.
                    eText.Text = eText.Text.Remove(eText.Text.Length - 1, 1);
                    eText.SetSelection(eText.Text.Length);
                }
            }
        }

        /// <summary>
        /// Loading is skipped when the action bar already has actions, so a resume does not load
        /// the sliding menu a second time.
        /// </summary>
        protected override void LoadActivitySlidingMenu()
        {
            if (actionBar.ActionCount <= 0)
            {
                LoadSlidingMenu(ViewModel);
            }
        }

        /// <summary>
        /// The base class handles the new work order first, then the money fields are reformatted.
        /// </summary>
        protected override void OnWorkOrderSet(WoMessage woMessage)
        {
            base.OnWorkOrderSet(woMessage);
            this.TriggerChanges();
        }
    }
}
