/*
 * Static extension helpers shared by the Android screens. They wrap shared preferences through the
 * static prefEdit field, show and hide the soft keyboard, bind work order rows, build "no data"
 * views, convert dp to pixels, show error dialogs and tint drawables. The static properties carry
 * state between screens. prefEdit must be assigned before the preference helpers do anything.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Android.Graphics;
using Android.Graphics.Drawables;
using AndroidX.Core.Graphics.Drawable;
using System.Linq;
using AndroidX.ViewPager.Widget;

using Mellatra.Android.Activities.TR.Adapters;
using Mellatra.Core;
using Mellatra.Core.ViewModels.Tr;
using Mellatra.Employees.Api.Models;
using Android.Content.Res;
using System;

namespace Mellatra.Android
{
    public static class GlobalHelper
    {
        public const string userNameKey = "Mellatra.Android.username";

        public static int WOId { get; set; }
        public static int PmDetailType { get; set; }
        public static bool InvokedFromEquipmentDetail { get; set; }
        public static WoSearchView SearchView { get; set; }

        /// <summary>
        /// While this is null, SetSharedPreference silently does nothing and GetSharedPreference
        /// returns an empty string.
        /// </summary>
        public static ISharedPreferences prefEdit;


        /// <summary>
        /// Asks for confirmation first. On confirm, it clears the stored user name, signs out and
        /// resets the SSO verification flag.
        /// </summary>
        public static void Logout(this Activity act)
        {
            UiHelper.Confirm(act, AppGlobal.Resources.GetString("logout_alert")
                , () =>
                {
                    SetSharedPreference(GlobalHelper.userNameKey, string.Empty);
                    AppGlobal.SignOut(SignOutReason.UserChoice);
                    SharedpreferenceHelper.ClearSSOVerificationFlag(); //Reset SSO Verification flag, so new user will get verified when login
                }
            );
        }


        /// <summary>
        /// Null data leaves the view untouched. Otherwise the row is bound through WoViewHolder and
        /// made non-clickable, so it works as a read-only detail display.
        /// </summary>
        public static View ShowWODetail(this Context context, View item, WorkOrderTr data)
        {
            if (data == null)
            {
                return item;
            }
            WoViewHolder viewHolder = new WoViewHolder(item);
            viewHolder.SetContextData(data);
            item.Clickable = false;

            return item;
        }

        public static View ShowWODetail(this Context context, View item, WorkOrderPm data)
        {
            if (data == null)
            {
                return item;
            }
            WoViewHolder viewHolder = new WoViewHolder(item);
            viewHolder.SetContextData(data);
            item.Clickable = false;

            return item;
        }

        public static void ShowKeyboard(this Activity context, View pView)
        {
            // Focus is requested before showing the keyboard so that input goes to this view.
            // Forced shows the keyboard even without an explicit user request.
            pView.RequestFocus();
            var imm = context.GetSystemService(Context.InputMethodService) as InputMethodManager;
            imm.ShowSoftInput(pView, ShowFlags.Forced);
        }

        /// <summary>
        /// Uses the currently focused view. With nothing focused, no keyboard is shown.
        /// </summary>
        public static void ShowKeyboard(this Activity context)
        {
            var pView = (View)context.CurrentFocus;
            if (pView != null)
                ShowKeyboard(context, pView);
        }

        public static void HideKeyboard(this Activity context)
        {
            var pView = (View)context.CurrentFocus;
            if (pView != null)
            {
                var imm = context.GetSystemService(Context.InputMethodService) as InputMethodManager;
                // Hiding needs a window token, which is taken from the focused view. With nothing
                // focused, the keyboard is left as is.
                imm.HideSoftInputFromWindow(pView.WindowToken, HideSoftInputFlags.None);
            }
        }



        public static void SetSharedPreference(string key, string value)
        {
            if (prefEdit == null)
            {
                return;
            }

            ISharedPreferencesEditor editor = prefEdit.Edit();

            // A null or empty value removes the key instead of storing an empty string, so a later
            // read returns "" in both cases.
            if (value == "" || value == null)
            {
                editor.Remove(key);
            }
            else
            {
                editor.PutString(key, value);
            }

            // Commit writes synchronously and blocks until the preference is saved.
            editor.Commit();
        }

        public static string GetSharedPreference(string key)
        {
            if (prefEdit == null)
            {
                return "";
            }

            // A key that was never set, or was removed, yields "".
            return prefEdit.GetString(key, "");
        }

        public static View GetNoDataView(Activity context, string txt = "")
        {
            var v = context.LayoutInflater.Inflate(Resource.Layout.nodata, null, false);
            // An empty text keeps the layout's own default message.
            if (txt != "")
            {
                v.FindViewById<TextView>(Resource.Id.txtNoData).Text = txt;
            }
            return v;
        }

        public static View GetNoDataView(Activity context, int txtID)
        {
            // A txtID of 0 is treated as "no custom text" and falls back to the layout default.
            string t = txtID == 0 ? "" : context.Resources.GetString(txtID);

            return GetNoDataView(context, t);
        }


        public static int DipToPixel(this Activity act, int dip)
        {
            return DipToPixel(act, (float)dip);
        }
        public static int DipToPixel(this Activity act, float dip)
        {
            // The result is truncated, not rounded. For example, 10 dp at density 2.625 gives
            // 26.25, which becomes 26 px.
            return (int)(dip * act.Resources.DisplayMetrics.Density);
        }

        /// <summary>
        /// Converts both screen sides to dp and returns the smaller one, so the result does not
        /// depend on orientation. For example, 1080x2340 px at density 2.75 gives 392.7 and 850.9
        /// dp, and the method returns 392.
        /// </summary>
        public static int SmallestWidthDp(this Context ctx)
        {
            var metrics = ctx.Resources.DisplayMetrics;
            float widthDpi = metrics.WidthPixels;
            float heightDpi = metrics.HeightPixels;
            float dens = metrics.Density;

            float dpiWidth = widthDpi / dens;
            float dpiHeight = heightDpi / dens;

            return (int)Math.Min(dpiWidth, dpiHeight);
        }


        public static void NotifyGeneralError(this Activity activity, string message, string title = "", System.Action onClose = null)
        {
            var builder = new AlertDialog.Builder(activity);
            // The single neutral button dismisses the dialog and then runs onClose if one was
            // given.
            var alert = builder.SetMessage(message)
                    .SetNeutralButton(AppGlobal.Resources.GetString("OK"), (sender, args) =>
                    {
                        var dialog = sender as AlertDialog;
                        dialog.Dismiss();
                        if (onClose != null)
                        {
                            onClose();
                        }
                    }).Create();

            // An empty title, which is the default, is replaced by the localized "Error" title.
            if (title == string.Empty)
            {
                alert.SetTitle(AppGlobal.Resources.GetString("Error"));
            }
            else
            {
                alert.SetTitle(title);
            }
            alert.Show();
        }

        public static void NotifyGeneralError(this Activity activity, Core.SaveResult saved, System.Action onClose = null)
        {
            // Puts each error value of the SaveResult on its own line. The title is left empty, so
            // "Error" is used.
            var message = string.Join(System.Environment.NewLine, saved.Errors.Select(er => er.Value).ToArray());
            activity.NotifyGeneralError(message, "", onClose);
        }
        public static void NotifyGeneralError(this Activity activity, int msgID, int titleID = 0)
        {
            // A titleID of 0 means no custom title, so the dialog shows the default "Error" title.
            var title = titleID == 0 ? string.Empty : activity.Resources.GetString(titleID);
            activity.NotifyGeneralError(activity.Resources.GetString(msgID), title);
        }

        public static BitmapDrawable GetTintedBitmapDrawable(this Drawable original, Resources res, Color tintColor)
        {
            // The drawable is copied from its constant state and mutated, so the tint does not
            // affect other drawables that share the same state.
            var wrappedDrawable = DrawableCompat.Wrap(original.GetConstantState().NewDrawable().Mutate());
            DrawableCompat.SetTint(wrappedDrawable, tintColor);

            // Drawables without an intrinsic size, such as plain colors, report zero or less. They
            // get a 1x1 bitmap, because CreateBitmap needs positive dimensions.
            var bitmap = (wrappedDrawable.IntrinsicWidth <= 0 || wrappedDrawable.IntrinsicHeight <= 0)
                ? Bitmap.CreateBitmap(1, 1, Bitmap.Config.Argb8888)
                : Bitmap.CreateBitmap(wrappedDrawable.IntrinsicWidth, wrappedDrawable.IntrinsicHeight, Bitmap.Config.Argb8888);

            var canvas = new Canvas(bitmap);
            // Setting the bounds to the canvas size makes the drawable fill the whole bitmap when
            // it is drawn.
            wrappedDrawable.SetBounds(0, 0, canvas.Width, canvas.Height);
            wrappedDrawable.Draw(canvas);

            return new BitmapDrawable(res, bitmap);
        }
    }
}
