/*
 * Keeps widget and binding members alive for a linker that strips code nothing references. Each
 * Include overload touches the properties, events or methods of one type, such as RatingView,
 * standard widgets, INotifyCollectionChanged or ICommand. It mostly assigns a property to itself
 * or subscribes a lambda, so those members count as used in the built app and remain reachable
 * through reflection, as MvvmCross data binding does.
 */
using System;
using Android.Widget;
using Android.Graphics;
using Android.Views;
using Android.Telephony;
using System.Windows.Input;
using System.Collections.Specialized;
using Android.Media;
using Mellatra.Android.Views;

namespace Mellatra.Android
{
    public class LinkerPleaseInclude
    {
        public void Include(RatingView ratingView)
        {
            // Self-assignment references both getter and setter of each property without changing
            // its value.
            ratingView.Scale = ratingView.Scale;
            ratingView.Rating = ratingView.Rating;
            ratingView.RequiresCorrection = ratingView.RequiresCorrection;
            // Subscribing keeps the Click event's add accessor, and the handler body references
            // the Rating setter.
            ratingView.Click += (s, e) => ratingView.Rating = ratingView.Rating;
        }

        public void Include(Button button)
        {
            // Appending an empty string references Text get and set while leaving the text
            // unchanged.
            button.Click += (s, e) => button.Text = button.Text + "";
            button.Enabled = button.Enabled;
        }

        public void Include(CheckBox checkBox)
        {
            checkBox.CheckedChange += (sender, args) =>
                                          {
                                              checkBox.Checked = !checkBox.Checked;
                                          };
            checkBox.Enabled = checkBox.Enabled;
            checkBox.Checked = checkBox.Checked;
            checkBox.Text = checkBox.Text + "";
        }

        public void Include(View view)
        {
            // Keeps the base View Click event and ContentDescription for every view type.
            view.Click += (s, e) => view.ContentDescription = view.ContentDescription + "";
        }

        public void Include(TextView text)
        {
            text.TextChanged += (sender, args) => text.Text = text.Text + "";
            // Hint and both focus properties are kept in the same way.
            text.Hint = text.Hint + "";
            text.Focusable = text.Focusable;
            text.FocusableInTouchMode = text.FocusableInTouchMode;
        }

        public void Include(CompoundButton cb)
        {
            cb.CheckedChange += (sender, args) =>
                                    {
                                        cb.Checked = !cb.Checked;
                                    };
        }

        public void Include(SeekBar sb)
        {
            sb.ProgressChanged += (sender, args) =>
                                      {
                                          sb.Progress = sb.Progress + 1;
                                      };
        }

        public void Include(INotifyCollectionChanged changed)
        {
            changed.CollectionChanged +=
                (s, e) =>
                    {
                        // The formatted string is discarded; the call only references each
                        // property of the event arguments.
                        string.Format("{0}{1}{2}{3}{4}", e.Action, e.NewItems, e.NewStartingIndex, e.OldItems, e.OldStartingIndex);
                    };
        }

        public void Include(ICommand command)
        {
            // One handler references CanExecuteChanged, CanExecute and Execute together.
            command.CanExecuteChanged += (s, e) => { if (command.CanExecute(null)) command.Execute(null); };
        }
    }
}
