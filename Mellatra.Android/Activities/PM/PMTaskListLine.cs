/*
 * Defines a ListView for a PM task's lines that sets up its own layout and appearance in code. It
 * fills its parent above the startPmInfo view, uses dp-based padding and a one-dp dark grey
 * divider. GenerateList gives it a TaskLineAdapter built from the task id, instructions and work
 * order.
 */
using Mellatra.Android.Controls;
using Android.App;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using Mellatra.Android.Activities.Model;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.Graphics;
using Mellatra.Employees.Api.Models;
using Mellatra.Core;
using Java.Util;

namespace Mellatra.Android.Activities.PM
{
    public class TaskLineList : ListView
    {
        public TaskLineList(Context context) : this(context, null, 0)
        {
        }

        public TaskLineList(Context context, IAttributeSet attrs) : this(context, attrs, 0)
        {
            
        }

        public TaskLineList(Context context, IAttributeSet attrs, int defStyle)
            : base(context, attrs, defStyle)
        {
            RelativeLayout.LayoutParams layoutParam = new RelativeLayout.LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent);
            layoutParam.AddRule(LayoutRules.Above, Resource.Id.startPmInfo);
            // Context is cast to Activity for the dp conversions, so the list must be created with
            // an Activity context.
            this.SetPadding(GlobalHelper.DipToPixel((Activity)context, 15), GlobalHelper.DipToPixel((Activity)context, 1), GlobalHelper.DipToPixel((Activity)context, 5), GlobalHelper.DipToPixel((Activity)context, 1));
            this.LayoutParameters = layoutParam;
            // AfterDescendants lets focusable controls inside rows, such as text fields, take
            // focus before the list itself.
            this.DescendantFocusability = DescendantFocusability.AfterDescendants;
            this.Divider = new ColorDrawable(Color.DarkGray);
            this.DividerHeight = GlobalHelper.DipToPixel((Activity)context, 1);
            base.SetFooterDividersEnabled(false);
        }

        public void GenerateList(int taskId, string taskInstructions, WorkOrderPm pm)
        {
            this.Adapter = new TaskLineAdapter(Context, taskId, taskInstructions, pm);
        }
    }
}
