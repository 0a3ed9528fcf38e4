/*
 * Builds a scrolling list of numbers. The range and step in TimePickerAttr become an int array
 * with two -1 padding slots at each end, and each slot is drawn as a bold text row, with padding
 * rows left blank.
 */
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;
using Java.Lang;
using System;
using Color = Android.Graphics.Color;

namespace Mellatra.Android
{
    public class TimePickerAttr
    {
        public TimePickerAdapterType datatype;
        public int min;
        public int max = 99;
        public int step = 1;
        public int defaultValue;
    }

    public class TimePickerAdapter : BaseAdapter
    {
        global::Android.App.Activity context;
        int[] data;

        /// <summary>
        /// Position 2 is the first real value, just after the two leading padding slots.
        /// </summary>
        public int SelectedPos = 2;

        public TimePickerAdapter(global::Android.App.Activity act, TimePickerAttr attr)
        {
            context = act;
            // A step of 0 leaves data null, so Count reports 0.
            if (attr.step == 0) return;
            // For example, min 0, max 59, step 5 gives 60 / 5 = 12 values and a data length of 16.
            // Slots 2 to 13 hold 0, 5, …, 55, and slots 0, 1, 14 and 15 hold -1. The division is
            // integer division done before Floor, so any remainder is dropped.
            int num = (int)System.Math.Floor((decimal)((attr.max - attr.min + 1) / attr.step));
            data = new int[num + 4];
            int value = attr.min;
            for (int i = 0; i < data.Length; i++)
            {
                if (i >= 2 && i <= num + 1)
                {
                    data[i] = value;
                    value += attr.step;
                }
                else
                {
                    data[i] = -1;
                }
            }
        }

        /// <summary>
        /// Returns the first slot holding the value, or -1 when it is absent.
        /// </summary>
        public int GetPosition(int value)
        {
            for (int i = 0; i < data.Length; i++)
            {
                if (data[i] == value) return i;
            }
            return -1;
        }

        public override bool AreAllItemsEnabled()
        {
            return false;
        }
        /// <summary>
        /// Every row reports itself disabled, so no row can be selected or tapped as a list item.
        /// </summary>
        public override bool IsEnabled(int pos)
        {
            return false;
        }

        public override int Count => data == null ? 0 : data.Length;

        public override Java.Lang.Object GetItem(int position)
        {
            return null;
        }

        public override long GetItemId(int position)
        {
            return data[position];
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view;
            TextView tv;
            // A new row is a 31.5 dp tall LinearLayout holding one text view indented by 45 dp. A
            // recycled row reuses its first child as the text view.
            if (convertView == null)
            {
                view = new LinearLayout(context);
                AbsListView.LayoutParams laParams = new AbsListView.LayoutParams(ViewGroup.LayoutParams.MatchParent, GlobalHelper.DipToPixel(context, 31.5f));
                view.LayoutParameters = laParams;

                tv = new TextView(context);
                LinearLayout.LayoutParams llParams = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
                llParams.SetMargins(GlobalHelper.DipToPixel(context, 45), 0, 0, 0);
                tv.LayoutParameters = llParams;
                tv.SetBackgroundColor(Color.ParseColor("#00FFFFFF"));
                tv.SetTextColor(Color.Black);
                tv.SetTextSize(global::Android.Util.ComplexUnitType.Sp, 16);
                tv.SetTypeface(null, global::Android.Graphics.TypefaceStyle.Bold);
                tv.Gravity = GravityFlags.CenterVertical;
                ((LinearLayout)view).AddView(tv);
            }
            else
            {
                view = convertView;
                tv = ((ViewGroup)view).GetChildAt(0) as TextView;
            }
            // Padding slots show empty text.
            tv.Text = data[position] < 0 ? "" : data[position].ToString();
            return view;
        }
    }
}
