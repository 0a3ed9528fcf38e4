// Stand-in for MvvmCross 3 (Cirrious) MvvmCross.Binding: binding contexts, the binder contract and fluent binding sets.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Cirrious.CrossCore;
using Cirrious.CrossCore.ExtensionMethods;
using Cirrious.CrossCore.Platform;
using Cirrious.MvvmCross.Binding.Binders;
using Cirrious.MvvmCross.Binding.Bindings;

namespace Cirrious.MvvmCross.Binding.Binders
{
	/// <summary>Turns binding descriptions into live bindings between a source and a target (the platform's binding engine).</summary>
	public interface IMvxBinder
	{
		IEnumerable<IMvxUpdateableBinding> Bind(object source, object target, IEnumerable<MvxBindingDescription> bindingDescriptions);
	}
}

namespace Cirrious.MvvmCross.Binding.BindingContext
{
	/// <summary>
	/// Has fewer members than the MvvmCross interface: no DataContextChanged event, no DelayBind
	/// and no ClearBindings for a single target.
	/// </summary>
	public interface IMvxBindingContext
	{
		object DataContext { get; set; }
		void RegisterBinding(object target, IMvxUpdateableBinding binding);
		void ClearAllBindings();
	}

	public interface IMvxBindingContextOwner
	{
		IMvxBindingContext BindingContext { get; set; }
	}

	/// <summary>
	/// Holds the bindings of one view. Setting DataContext passes it to every binding.
	/// </summary>
	public class MvxBindingContext : IMvxBindingContext
	{
		private readonly List<KeyValuePair<object, IMvxUpdateableBinding>> _bindings = new List<KeyValuePair<object, IMvxUpdateableBinding>>();
		private object _dataContext;

		public MvxBindingContext()
		{
		}

		public MvxBindingContext(object dataContext)
		{
			_dataContext = dataContext;
		}

		public object DataContext
		{
			get { return _dataContext; }
			set
			{
				_dataContext = value;
				foreach (var binding in AllBindings())
					binding.DataContext = value;
			}
		}

		public void RegisterBinding(object target, IMvxUpdateableBinding binding)
		{
			_bindings.Add(new KeyValuePair<object, IMvxUpdateableBinding>(target, binding));
		}

		public void ClearAllBindings()
		{
			var all = AllBindings().ToList();
			_bindings.Clear();
			foreach (var binding in all)
				binding.Dispose();
		}

		private IEnumerable<IMvxUpdateableBinding> AllBindings()
		{
			return _bindings.Select(pair => pair.Value).ToList();
		}
	}

	public static class MvxBindingContextOwnerExtensions
	{
		public static MvxFluentBindingDescriptionSet<TTarget, TSource> CreateBindingSet<TTarget, TSource>(this TTarget self)
			where TTarget : class, IMvxBindingContextOwner
		{
			return new MvxFluentBindingDescriptionSet<TTarget, TSource>(self);
		}
	}

	/// <summary>Bindings declared in code; Apply() hands them to the registered IMvxBinder against the owner's DataContext.</summary>
	public class MvxFluentBindingDescriptionSet<TOwningTarget, TSource> : IDisposable
		where TOwningTarget : class, IMvxBindingContextOwner
	{
		private readonly TOwningTarget _owner;
		private readonly List<IMvxFluentBindingDescription> _descriptions = new List<IMvxFluentBindingDescription>();

		public MvxFluentBindingDescriptionSet(TOwningTarget bindingContextOwner)
		{
			_owner = bindingContextOwner;
		}

		public MvxFluentBindingDescription<TOwningTarget, TSource> Bind()
		{
			return Bind(_owner);
		}

		public MvxFluentBindingDescription<TChildTarget, TSource> Bind<TChildTarget>(TChildTarget childTarget)
			where TChildTarget : class
		{
			var description = new MvxFluentBindingDescription<TChildTarget, TSource>(childTarget);
			_descriptions.Add(description);
			return description;
		}

		public void Apply()
		{
			IMvxBinder binder;
			if (!Mvx.TryResolve(out binder))
			{
				MvxBindingTrace.Trace(MvxTraceLevel.Error, "No IMvxBinder registered; {0} fluent bindings not applied", _descriptions.Count);
				return;
			}
			var context = _owner.BindingContext;
			if (context == null)
			{
				MvxBindingTrace.Trace(MvxTraceLevel.Error, "{0} has no binding context; fluent bindings not applied", _owner.GetType().Name);
				return;
			}
			foreach (var description in _descriptions)
			{
				foreach (var binding in binder.Bind(context.DataContext, description.Target, new[] { description.CreateDescription() }))
					context.RegisterBinding(description.Target, binding);
			}
			_descriptions.Clear();
		}

		public void Dispose()
		{
			Apply();
		}
	}

	public interface IMvxFluentBindingDescription
	{
		object Target { get; }
		MvxBindingDescription CreateDescription();
	}

	public class MvxFluentBindingDescription<TTarget, TSource> : IMvxFluentBindingDescription
		where TTarget : class
	{
		private readonly TTarget _target;
		private string _targetName;
		private string _sourcePath;

		public MvxFluentBindingDescription(TTarget target)
		{
			_target = target;
		}

		public object Target
		{
			get { return _target; }
		}

		public MvxFluentBindingDescription<TTarget, TSource> For(string targetPropertyName)
		{
			_targetName = targetPropertyName;
			return this;
		}

		public MvxFluentBindingDescription<TTarget, TSource> For(Expression<Func<TTarget, object>> targetPropertyPath)
		{
			return For(MvxPropertyNameExtensionMethods.GetMemberPath(targetPropertyPath.Body));
		}

		public MvxFluentBindingDescription<TTarget, TSource> To(string sourcePropertyPath)
		{
			_sourcePath = sourcePropertyPath;
			return this;
		}

		public MvxFluentBindingDescription<TTarget, TSource> To(Expression<Func<TSource, object>> sourceProperty)
		{
			return To(MvxPropertyNameExtensionMethods.GetMemberPath(sourceProperty.Body));
		}

		public MvxBindingDescription CreateDescription()
		{
			// Mode is always Default and no converter is set, because this stub's fluent
			// description has no WithConversion or binding-mode methods, unlike MvvmCross's.
			return new MvxBindingDescription
			{
				TargetName = _targetName,
				SourcePath = _sourcePath,
				Mode = MvxBindingMode.Default
			};
		}
	}
}
