/*
 * A compound LinearLayout that inflates a caption and a name TextView and shows EmployeeCaption
 * and EmployeeName in them. Tapping the name opens an AssigneeView, whose save callback writes the
 * chosen item's ID and Name into EmployeeSelection and EmployeeName. Each of the four properties
 * raises its own change event only when its value really changes and IsInitialized is true. Only
 * the attribute-set constructor sets IsInitialized, so values read from XML raise no events, and
 * instances built by the other constructors never raise them. The text views are filled from the
 * properties when the children draw, not in the setters.
 */
using System;

using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;

using Mellatra.Core;
using Mellatra.Core.ViewModels;

namespace Mellatra.Android.Activities.Controller
{
    public class EmployeePickerEvent : EventArgs
    {
        public int SelectedEmployeeId
        {
            get;
            set;
        }
    }

    public class EmployeeNamePickerEvent : EventArgs
    {
        public string SelectedEmployeeName
        {
            get;
            set;
        }
    }

    [global::Android.Runtime.Register("mellatra.android.activities.controller.EmployeePickerButton")]
    public class EmployeePickerButton : LinearLayout
    {
        protected View GroupView;
        protected TextView EmployeeCaptionView;
        protected TextView EmployeeNameView;
        /// <summary>
        /// Gates all four change events. It becomes true only at the end of the attribute-set
        /// constructor.
        /// </summary>
        protected bool IsInitialized;

        private string _employeeCaption;
        private string _employeeName;
        /// <summary>
        /// The selected item's ID, taken from GenericListView.ID. It defaults to 0 when the XML
        /// attribute is absent.
        /// </summary>
        private int _employeeSelection;
        private int _propertyId;

        public event EventHandler EmployeeCaptionChanged;
        public event EventHandler EmployeeNameChanged;
        public event EventHandler EmployeeSelectionChanged;
        public event EventHandler PropertyIdChanged;

        #region Constructors 

        protected EmployeePickerButton(
            global::System.IntPtr javaReference
            , global::Android.Runtime.JniHandleOwnership transfer
            ) : base(javaReference, transfer)
        {
            this.OnCreateView();
        }

        public EmployeePickerButton(Context context)
            : base(context)
        {
            this.OnCreateView();
        }

        public EmployeePickerButton(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            // Attributes are read by their position in the EmployeePickerButton styleable. Index 0
            // is not read here.
            TypedArray a = this.Context.ObtainStyledAttributes(attrs, Resource.Styleable.EmployeePickerButton);

            // These setters run while IsInitialized is still false, so no change events fire for
            // XML values.
            this.EmployeeName = a.GetString(1);
            this.EmployeeSelection = a.GetInteger(2, 0);
            this.PropertyId = a.GetInteger(3, 0);

            this.OnCreateView();

            // Recycle is called only after every attribute has been read, because a recycled
            // TypedArray must not be used again.
            a.Recycle();

            // From here on, changes to the properties raise their events.
            this.IsInitialized = true;
        }
        public void OnCreateView()
        {
            // Passing this as the root adds the inflated children to this LinearLayout, and
            // Inflate returns that root, so GroupView refers to this view.
            this.GroupView = View.Inflate(this.Context, Resource.Layout.EmployeePickerButton_V2, this);

            this.InitControls(this.GroupView);
        }

        #endregion

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
        }


        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            base.OnLayout(changed, l, t, r, b);
        }


        protected override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();

            // The handler is added on attach and removed on detach, so a view that is attached
            // again does not open the dialog twice per tap.
            this.EmployeeNameView.Click += OnClick;

        }

        protected override void OnDetachedFromWindow()
        {
            base.OnDetachedFromWindow();

            this.EmployeeNameView.Click -= OnClick;
        }

        protected void InitControls(View rootView)
        {

            this.EmployeeCaptionView = rootView.FindViewById<TextView>(Resource.Id.Employee_Caption_Textview);
            this.EmployeeNameView = rootView.FindViewById<TextView>(Resource.Id.Employee_Name_Textview);

        }

        public string EmployeeCaption
        {
            get
            {
                return this._employeeCaption;
            }
            set
            {
                if (this._employeeCaption != value)
                {
                    this._employeeCaption = value;

                    // Setting the same value twice raises no event. Captions assigned before
                    // initialization are kept but never announced.
                    if (this.IsInitialized && this.EmployeeCaptionChanged != null)
                        this.EmployeeCaptionChanged(this, EventArgs.Empty);
                }
            }
        }

        public string EmployeeName
        {
            get
            {
                return this._employeeName;
            }
            set
            {
                if (this._employeeName != value)
                {
                    this._employeeName = value;

                    // The args are an EmployeeNamePickerEvent, which subscribers must cast from
                    // EventArgs to read the name.
                    if (this.IsInitialized && this.EmployeeNameChanged != null)
                        this.EmployeeNameChanged(this, new EmployeeNamePickerEvent() { SelectedEmployeeName = this.EmployeeName });

                }
            }
        }

        public int EmployeeSelection
        {
            get
            {
                return this._employeeSelection;
            }
            set
            {
                if (this._employeeSelection != value)
                {
                    this._employeeSelection = value;

                    if (this.IsInitialized && this.EmployeeSelectionChanged != null)
                        this.EmployeeSelectionChanged(this, new EmployeePickerEvent() { SelectedEmployeeId = this.EmployeeSelection });

                }
            }
        }

        public int PropertyId
        {
            get
            {
                return this._propertyId;
            }
            set
            {
                if (this._propertyId != value)
                {
                    this._propertyId = value;

                    if (this.IsInitialized && this.PropertyIdChanged != null)
                        this.PropertyIdChanged(this, EventArgs.Empty);

                }
            }
        }
        public Module Module { get; set; }
        /// <summary>
        /// The ID is set before the name, so EmployeeSelectionChanged fires first and name handlers
        /// already see the new ID.
        /// </summary>
        private void OnSave(GenericListView emp)
        {
            EmployeeSelection = emp.ID;
            EmployeeName = emp.Name;
        }
        private void OnClick(object sender, System.EventArgs eventArgs)
        {
            // The current PropertyId and Module are passed to the dialog, and OnSave is its save
            // callback.
            var dialog = new AssigneeView(base.Context, PropertyId, OnSave, Module, null);

            dialog.Show();

            if (Module == Module.VellevikFieldServices)
                dialog.ShowOnlyEmployee = true;
        }

        /// <summary>
        /// The captions are copied into the text views before each child is drawn, so property
        /// changes appear on the next redraw.
        /// </summary>
        protected override bool DrawChild(Canvas canvas, View child, long drawingTime)
        {
            this.EmployeeCaptionView.Text = EmployeeCaption;
            this.EmployeeNameView.Text = EmployeeName;
            return base.DrawChild(canvas, child, drawingTime);
        }
    }
}
