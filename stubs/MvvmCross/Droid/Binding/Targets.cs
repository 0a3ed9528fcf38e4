// Stand-in for MvvmCross 3 (Cirrious) Droid: target bindings (MvxAndroidTargetBinding and the built-in Android targets).
using System;
using System.Reflection;
using System.Windows.Input;
using Android.Views;
using Android.Widget;
using Cirrious.CrossCore;
using Cirrious.CrossCore.Droid;
using Cirrious.MvvmCross.Binding.Bindings.Target;
using Cirrious.MvvmCross.Binding.Bindings.Target.Construction;
using Cirrious.MvvmCross.Binding.Droid.Views;

namespace Cirrious.MvvmCross.Binding.Droid.Target
{
	/// <summary>Base of the Android target bindings: a converting target binding with the Android globals at hand.</summary>
	public abstract class MvxAndroidTargetBinding : MvxConvertingTargetBinding
	{
		private IMvxAndroidGlobals _androidGlobals;

		protected MvxAndroidTargetBinding(object target)
			: base(target)
		{
		}

		protected IMvxAndroidGlobals AndroidGlobals
		{
			get { return _androidGlobals ?? (_androidGlobals = Mvx.Resolve<IMvxAndroidGlobals>()); }
		}
	}

	/// <summary>The targets every Android view understands (after the app's registered factories).</summary>
	public static class MvxAndroidTargetBindings
	{
		public static readonly IMvxTargetBindingFactoryRegistry BuiltIn = CreateBuiltIn();

		private static IMvxTargetBindingFactoryRegistry CreateBuiltIn()
		{
			// Only seven targets are registered in this stub, while MvvmCross's Android binding
			// builder registers more, such as LongClick and SeekBar Progress.
			var registry = new MvxTargetBindingFactoryRegistry();
			registry.RegisterFactory(new MvxCustomBindingFactory<TextView>("Text", view => new MvxTextViewTextTargetBinding(view)));
			registry.RegisterFactory(new MvxCustomBindingFactory<View>("Visibility", view => new MvxViewVisibilityTargetBinding(view, MvxVisibilityKind.Visibility)));
			registry.RegisterFactory(new MvxCustomBindingFactory<View>("Visible", view => new MvxViewVisibilityTargetBinding(view, MvxVisibilityKind.Visible)));
			registry.RegisterFactory(new MvxCustomBindingFactory<View>("Hidden", view => new MvxViewVisibilityTargetBinding(view, MvxVisibilityKind.Hidden)));
			registry.RegisterFactory(new MvxCustomBindingFactory<CompoundButton>("Checked", view => new MvxCompoundButtonCheckedTargetBinding(view)));
			registry.RegisterFactory(new MvxCustomBindingFactory<View>("Click", view => new MvxViewClickTargetBinding(view)));
			registry.RegisterFactory(new MvxCustomBindingFactory<MvxSpinner>("SelectedItem", view => new MvxSpinnerSelectedItemTargetBinding(view)));
			return registry;
		}
	}

	/// <summary>Any public settable property of the target (one-way).</summary>
	public class MvxPropertyInfoTargetBinding : MvxConvertingTargetBinding
	{
		private readonly PropertyInfo _property;

		public MvxPropertyInfoTargetBinding(object target, PropertyInfo property)
			: base(target)
		{
			_property = property;
		}

		public override Type TargetType
		{
			get { return _property.PropertyType; }
		}

		protected override void SetValueImpl(object target, object value)
		{
			_property.SetValue(target, value);
		}
	}

	/// <summary>
	/// A public property with a "{Name}Changed" event beside it (a custom view's own property): two-way, the
	/// event reports the property's new value back to the source.
	/// </summary>
	public class MvxWithEventPropertyInfoTargetBinding : MvxPropertyInfoTargetBinding
	{
		private readonly PropertyInfo _property;
		private readonly EventInfo _event;
		private readonly EventHandler _handler;
		private bool _subscribed;

		public MvxWithEventPropertyInfoTargetBinding(object target, PropertyInfo property, EventInfo changedEvent)
			: base(target, property)
		{
			_property = property;
			_event = changedEvent;
			_handler = OnTargetChanged;
		}

		public override MvxBindingMode DefaultMode
		{
			get { return MvxBindingMode.TwoWay; }
		}

		/// <summary>The "{Name}Changed" event of the property, when it is a plain EventHandler.</summary>
		public static EventInfo ChangedEventOf(Type type, PropertyInfo property)
		{
			var changed = type.GetEvent(property.Name + "Changed", BindingFlags.Public | BindingFlags.Instance);
			return changed != null && changed.EventHandlerType == typeof(EventHandler) ? changed : null;
		}

		public override void SubscribeToEvents()
		{
			if (_subscribed || Target == null)
				return;
			_event.AddEventHandler(Target, _handler);
			_subscribed = true;
		}

		private void OnTargetChanged(object sender, EventArgs e)
		{
			FireValueChanged(_property.GetValue(Target));
		}

		protected override void Dispose(bool isDisposing)
		{
			if (isDisposing && _subscribed && Target != null)
			{
				_event.RemoveEventHandler(Target, _handler);
				_subscribed = false;
			}
			base.Dispose(isDisposing);
		}
	}

	/// <summary>TextView.Text; two-way for an EditText (its text changes go back to the source).</summary>
	public class MvxTextViewTextTargetBinding : MvxAndroidTargetBinding
	{
		private bool _subscribed;

		public MvxTextViewTextTargetBinding(TextView target)
			: base(target)
		{
		}

		protected TextView TextView
		{
			get { return (TextView)Target; }
		}

		public override Type TargetType
		{
			get { return typeof(string); }
		}

		public override MvxBindingMode DefaultMode
		{
			get { return Target is EditText ? MvxBindingMode.TwoWay : MvxBindingMode.OneWay; }
		}

		protected override void SetValueImpl(object target, object value)
		{
			var text = (string)value ?? string.Empty;
			var view = (TextView)target;
			if (view.Text != text)
				view.Text = text;
		}

		public override void SubscribeToEvents()
		{
			var view = TextView;
			if (view == null || _subscribed)
				return;
			view.AfterTextChanged += OnAfterTextChanged;
			_subscribed = true;
		}

		private void OnAfterTextChanged(object sender, global::Android.Text.AfterTextChangedEventArgs e)
		{
			FireValueChanged(TextView.Text);
		}

		protected override void Dispose(bool isDisposing)
		{
			if (isDisposing && _subscribed && TextView != null)
			{
				TextView.AfterTextChanged -= OnAfterTextChanged;
				_subscribed = false;
			}
			base.Dispose(isDisposing);
		}
	}

	public enum MvxVisibilityKind
	{
		Visibility,
		Visible,
		Hidden
	}

	/// <summary>
	/// View.Visibility from a ViewStates or a bool: Visibility and Visible show the view for true and make it
	/// Gone for false (or null); Hidden the other way round.
	/// </summary>
	public class MvxViewVisibilityTargetBinding : MvxAndroidTargetBinding
	{
		private readonly MvxVisibilityKind _kind;

		public MvxViewVisibilityTargetBinding(View target, MvxVisibilityKind kind)
			: base(target)
		{
			_kind = kind;
		}

		public override Type TargetType
		{
			get { return typeof(object); }
		}

		protected override void SetValueImpl(object target, object value)
		{
			var view = (View)target;
			if (value is ViewStates && _kind == MvxVisibilityKind.Visibility)
			{
				view.Visibility = (ViewStates)value;
				return;
			}
			var show = ToBool(value);
			if (_kind == MvxVisibilityKind.Hidden)
				show = !show;
			view.Visibility = show ? ViewStates.Visible : ViewStates.Gone;
		}

		private static bool ToBool(object value)
		{
			if (value == null)
				return false;
			if (value is bool)
				return (bool)value;
			if (value is ViewStates)
				return (ViewStates)value == ViewStates.Visible;
			var text = value as string;
			if (text != null)
			{
				bool parsed;
				ViewStates state;
				if (bool.TryParse(text, out parsed))
					return parsed;
				if (Enum.TryParse(text, true, out state))
					return state == ViewStates.Visible;
				return text.Length > 0;
			}
			if (value is IConvertible)
			{
				try
				{
					return Convert.ToDouble(value) != 0;
				}
				catch (Exception e) when (e is FormatException || e is InvalidCastException)
				{
				}
			}
			return true;
		}
	}

	/// <summary>CompoundButton.Checked, two-way.</summary>
	public class MvxCompoundButtonCheckedTargetBinding : MvxAndroidTargetBinding
	{
		private bool _subscribed;

		public MvxCompoundButtonCheckedTargetBinding(CompoundButton target)
			: base(target)
		{
		}

		protected CompoundButton Button
		{
			get { return (CompoundButton)Target; }
		}

		public override Type TargetType
		{
			get { return typeof(bool); }
		}

		public override MvxBindingMode DefaultMode
		{
			get { return MvxBindingMode.TwoWay; }
		}

		protected override void SetValueImpl(object target, object value)
		{
			((CompoundButton)target).Checked = (bool)value;
		}

		public override void SubscribeToEvents()
		{
			if (Button == null || _subscribed)
				return;
			Button.CheckedChange += OnCheckedChange;
			_subscribed = true;
		}

		private void OnCheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
		{
			FireValueChanged(e.IsChecked);
		}

		protected override void Dispose(bool isDisposing)
		{
			if (isDisposing && _subscribed && Button != null)
			{
				Button.CheckedChange -= OnCheckedChange;
				_subscribed = false;
			}
			base.Dispose(isDisposing);
		}
	}

	/// <summary>A click runs the bound command; the view is enabled while the command can execute.</summary>
	public class MvxViewClickTargetBinding : MvxAndroidTargetBinding
	{
		private ICommand _command;

		public MvxViewClickTargetBinding(View target)
			: base(target)
		{
			target.Click += OnClick;
		}

		protected View View
		{
			get { return (View)Target; }
		}

		public override Type TargetType
		{
			get { return typeof(ICommand); }
		}

		protected override void SetValueImpl(object target, object value)
		{
			if (_command != null)
				_command.CanExecuteChanged -= OnCanExecuteChanged;
			_command = value as ICommand;
			if (_command != null)
				_command.CanExecuteChanged += OnCanExecuteChanged;
			RefreshEnabled();
		}

		private void OnClick(object sender, EventArgs e)
		{
			var command = _command;
			if (command != null && command.CanExecute(null))
				command.Execute(null);
		}

		private void OnCanExecuteChanged(object sender, EventArgs e)
		{
			RefreshEnabled();
		}

		private void RefreshEnabled()
		{
			var view = View;
			if (view != null)
				view.Enabled = _command == null || _command.CanExecute(null);
		}

		protected override void Dispose(bool isDisposing)
		{
			if (isDisposing)
			{
				if (View != null)
					View.Click -= OnClick;
				if (_command != null)
					_command.CanExecuteChanged -= OnCanExecuteChanged;
				_command = null;
			}
			base.Dispose(isDisposing);
		}
	}

	/// <summary>MvxSpinner.SelectedItem, two-way: the selected row's item.</summary>
	public class MvxSpinnerSelectedItemTargetBinding : MvxAndroidTargetBinding
	{
		private bool _subscribed;

		public MvxSpinnerSelectedItemTargetBinding(MvxSpinner target)
			: base(target)
		{
		}

		protected MvxSpinner Spinner
		{
			get { return (MvxSpinner)Target; }
		}

		public override Type TargetType
		{
			get { return typeof(object); }
		}

		public override MvxBindingMode DefaultMode
		{
			get { return MvxBindingMode.TwoWay; }
		}

		protected override void SetValueImpl(object target, object value)
		{
			var spinner = (MvxSpinner)target;
			var position = spinner.Adapter.GetPosition(value);
			if (position >= 0 && position != spinner.SelectedItemPosition)
				spinner.SetSelection(position);
		}

		public override void SubscribeToEvents()
		{
			if (Spinner == null || _subscribed)
				return;
			Spinner.ItemSelected += OnItemSelected;
			_subscribed = true;
		}

		private void OnItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
		{
			FireValueChanged(Spinner.Adapter.GetRawItem(e.Position));
		}

		protected override void Dispose(bool isDisposing)
		{
			if (isDisposing && _subscribed && Spinner != null)
			{
				Spinner.ItemSelected -= OnItemSelected;
				_subscribed = false;
			}
			base.Dispose(isDisposing);
		}
	}
}
