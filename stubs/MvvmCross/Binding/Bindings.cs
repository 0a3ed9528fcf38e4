// Stand-in for MvvmCross 3 (Cirrious) MvvmCross.Binding: modes, trace, binding descriptions, target bindings and their factory registry.
using System;
using System.Collections.Generic;
using Cirrious.CrossCore.Converters;
using Cirrious.CrossCore.ExtensionMethods;
using Cirrious.CrossCore.Platform;
using Cirrious.MvvmCross.Binding.Bindings;
using Cirrious.MvvmCross.Binding.Bindings.Target;

namespace Cirrious.MvvmCross.Binding
{
	/// <summary>
	/// Has no OneTime member, unlike MvvmCross's MvxBindingMode, which has one; "Mode=OneTime" in
	/// binding text therefore fails Enum.TryParse in the parser, is traced as an unknown mode and
	/// leaves the binding at Default.
	/// </summary>
	public enum MvxBindingMode
	{
		Default,
		TwoWay,
		OneWay,
		OneWayToSource
	}

	public static class MvxBindingTrace
	{
		public const string Tag = "MvxBind";

		public static void Trace(MvxTraceLevel level, string message, params object[] args)
		{
			MvxTrace.TaggedTrace(level, Tag, message, args);
		}
	}
}

namespace Cirrious.MvvmCross.Binding.Bindings
{
	public interface IMvxBinding : IDisposable
	{
	}

	/// <summary>A binding whose source can be swapped by setting DataContext.</summary>
	public interface IMvxUpdateableBinding : IMvxBinding
	{
		object DataContext { get; set; }
	}

	public abstract class MvxBinding : IMvxBinding
	{
		public void Dispose()
		{
			Dispose(true);
		}

		protected virtual void Dispose(bool isDisposing)
		{
		}
	}

	/// <summary>One binding: target property (or custom target name), dotted source path, converter, mode.</summary>
	public class MvxBindingDescription
	{
		public string TargetName { get; set; }
		public string SourcePath { get; set; }
		public IMvxValueConverter Converter { get; set; }
		public object ConverterParameter { get; set; }
		public object FallbackValue { get; set; }
		public MvxBindingMode Mode { get; set; }

		public override string ToString()
		{
			return string.Format("{0} {1} ({2})", TargetName, SourcePath, Mode);
		}
	}
}

namespace Cirrious.MvvmCross.Binding.Bindings.Target
{
	public class MvxTargetChangedEventArgs : EventArgs
	{
		public MvxTargetChangedEventArgs(object value)
		{
			Value = value;
		}

		public object Value { get; private set; }
	}

	public interface IMvxTargetBinding : IMvxBinding
	{
		Type TargetType { get; }
		MvxBindingMode DefaultMode { get; }
		void SetValue(object value);
		void SubscribeToEvents();
		event EventHandler<MvxTargetChangedEventArgs> ValueChanged;
	}

	public abstract class MvxTargetBinding : MvxBinding, IMvxTargetBinding
	{
		protected MvxTargetBinding(object target)
		{
			Target = target;
		}

		protected object Target { get; private set; }

		public abstract Type TargetType { get; }

		public virtual MvxBindingMode DefaultMode
		{
			get { return MvxBindingMode.OneWay; }
		}

		public abstract void SetValue(object value);

		public virtual void SubscribeToEvents()
		{
		}

		public event EventHandler<MvxTargetChangedEventArgs> ValueChanged;

		protected virtual void FireValueChanged(object newValue)
		{
			var handler = ValueChanged;
			if (handler != null)
				handler(this, new MvxTargetChangedEventArgs(newValue));
		}
	}

	/// <summary>
	/// Coerces the value to TargetType and hands it to SetValueImpl. Changes the target reports while
	/// it is being set are not echoed back to the source.
	/// </summary>
	public abstract class MvxConvertingTargetBinding : MvxTargetBinding
	{
		private bool _isUpdatingTarget;

		protected MvxConvertingTargetBinding(object target)
			: base(target)
		{
		}

		public override void SetValue(object value)
		{
			if (value == MvxBindingConstant.DoNothing)
				return;
			if (value == MvxBindingConstant.UnsetValue)
				value = null;
			var target = Target;
			if (target == null)
				return;
			var safeValue = MakeSafeValue(value);
			_isUpdatingTarget = true;
			try
			{
				SetValueImpl(target, safeValue);
			}
			finally
			{
				_isUpdatingTarget = false;
			}
		}

		protected abstract void SetValueImpl(object target, object value);

		protected virtual object MakeSafeValue(object value)
		{
			return TargetType.MakeSafeValue(value);
		}

		protected override void FireValueChanged(object newValue)
		{
			if (_isUpdatingTarget)
				return;
			base.FireValueChanged(newValue);
		}
	}
}

namespace Cirrious.MvvmCross.Binding.Bindings.Target.Construction
{
	public class MvxTypeAndNamePair
	{
		public MvxTypeAndNamePair(Type type, string name)
		{
			Type = type;
			Name = name;
		}

		public Type Type { get; private set; }
		public string Name { get; private set; }
	}

	public interface IMvxTargetBindingFactory
	{
		IEnumerable<MvxTypeAndNamePair> SupportedTypes { get; }
		IMvxTargetBinding CreateBinding(object target, string targetName);
	}

	public interface IMvxTargetBindingFactoryRegistry
	{
		void RegisterFactory(IMvxTargetBindingFactory factory);
		bool TryCreateBinding(object target, string targetName, out IMvxTargetBinding binding);
	}

	/// <summary>Factories by (target type, target name); lookup walks the target's base types, then its interfaces.</summary>
	public class MvxTargetBindingFactoryRegistry : IMvxTargetBindingFactoryRegistry
	{
		private readonly Dictionary<Tuple<Type, string>, IMvxTargetBindingFactory> _factories =
			new Dictionary<Tuple<Type, string>, IMvxTargetBindingFactory>();

		public void RegisterFactory(IMvxTargetBindingFactory factory)
		{
			lock (_factories)
			{
				foreach (var supported in factory.SupportedTypes)
					_factories[Tuple.Create(supported.Type, supported.Name)] = factory;
			}
		}

		public bool TryCreateBinding(object target, string targetName, out IMvxTargetBinding binding)
		{
			binding = null;
			if (target == null || targetName == null)
				return false;
			var factory = FindFactory(target.GetType(), targetName);
			// With no matching factory this gives false; MvvmCross's registry instead goes on to
			// build a reflection-based binding on a property or event of that name, which here
			// only the Android binder attempts, and only for properties.
			if (factory == null)
				return false;
			binding = factory.CreateBinding(target, targetName);
			return binding != null;
		}

		private IMvxTargetBindingFactory FindFactory(Type targetType, string targetName)
		{
			lock (_factories)
			{
				IMvxTargetBindingFactory factory;
				for (var type = targetType; type != null; type = type.BaseType)
				{
					if (_factories.TryGetValue(Tuple.Create(type, targetName), out factory))
						return factory;
				}
				foreach (var type in targetType.GetInterfaces())
				{
					if (_factories.TryGetValue(Tuple.Create(type, targetName), out factory))
						return factory;
				}
				return null;
			}
		}
	}

	/// <summary>Creates a custom target binding for targets of type TTarget under a made-up property name.</summary>
	public class MvxCustomBindingFactory<TTarget> : IMvxTargetBindingFactory
		where TTarget : class
	{
		private readonly string _targetFakePropertyName;
		private readonly Func<TTarget, IMvxTargetBinding> _targetBindingCreator;

		public MvxCustomBindingFactory(string targetFakePropertyName, Func<TTarget, IMvxTargetBinding> targetBindingCreator)
		{
			_targetFakePropertyName = targetFakePropertyName;
			_targetBindingCreator = targetBindingCreator;
		}

		public IEnumerable<MvxTypeAndNamePair> SupportedTypes
		{
			get { return new[] { new MvxTypeAndNamePair(typeof(TTarget), _targetFakePropertyName) }; }
		}

		public IMvxTargetBinding CreateBinding(object target, string targetName)
		{
			var castTarget = target as TTarget;
			if (castTarget == null)
			{
				MvxBindingTrace.Trace(MvxTraceLevel.Error, "Passed an invalid target for MvxCustomBindingFactory: {0}", target == null ? "null" : target.GetType().Name);
				return null;
			}
			return _targetBindingCreator(castTarget);
		}
	}
}
