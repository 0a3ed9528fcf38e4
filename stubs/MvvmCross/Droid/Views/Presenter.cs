// Stand-in for MvvmCross 3 (Cirrious) Droid: presenter, view dispatcher and the view-model-to-activity container.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Cirrious.CrossCore;
using Cirrious.CrossCore.Droid;
using Cirrious.CrossCore.Droid.Platform;
using Cirrious.CrossCore.Exceptions;
using Cirrious.MvvmCross.Droid.Platform;
using Cirrious.MvvmCross.ViewModels;
using Cirrious.MvvmCross.Views;
using Newtonsoft.Json;

namespace Cirrious.MvvmCross.Droid.Views
{
	public interface IMvxAndroidViewPresenter : IMvxViewPresenter
	{
	}

	/// <summary>Turns a view-model request into the intent that starts its activity.</summary>
	public interface IMvxAndroidViewModelRequestTranslator
	{
		Intent GetIntentFor(MvxViewModelRequest request);
	}

	/// <summary>Loads the view model an activity was started for.</summary>
	public interface IMvxAndroidViewModelLoader
	{
		IMvxViewModel Load(Intent intent, IMvxBundle savedState, Type viewModelTypeHint);
	}

	public interface IMvxAndroidViewsContainer : IMvxViewsContainer, IMvxAndroidViewModelRequestTranslator, IMvxAndroidViewModelLoader
	{
		/// <summary>The view-model type an activity type shows, or null.</summary>
		Type GetViewModelType(Type viewType);
	}

	/// <summary>
	/// Shows a request by starting its activity (the intent carries the request) from the top activity;
	/// Close finishes the activity showing the view model.
	/// </summary>
	public class MvxAndroidViewPresenter : IMvxAndroidViewPresenter
	{
		protected Activity Activity
		{
			get
			{
				IMvxAndroidCurrentTopActivity top;
				return Mvx.TryResolve(out top) ? top.Activity : StandInHost.TopActivity;
			}
		}

		public virtual void Show(MvxViewModelRequest request)
		{
			var intent = Mvx.Resolve<IMvxAndroidViewModelRequestTranslator>().GetIntentFor(request);
			Show(intent);
		}

		protected virtual void Show(Intent intent)
		{
			var activity = Activity;
			if (activity == null)
			{
				// With no known top activity, this stub starts the intent from the application
				// context with NewTask. MvvmCross's presenter calls StartActivity on the current
				// activity, without this fallback.
				intent.AddFlags(ActivityFlags.NewTask);
				global::Android.App.Application.Context.StartActivity(intent);
				return;
			}
			activity.StartActivity(intent);
		}

		public virtual void ChangePresentation(MvxPresentationHint hint)
		{
			var close = hint as MvxClosePresentationHint;
			if (close != null)
			{
				Close(close.ViewModelToClose);
				return;
			}
			Mvx.Warning("Presentation hint {0} not handled", hint == null ? "null" : hint.GetType().Name);
		}

		public virtual void Close(IMvxViewModel viewModel)
		{
			// This stub searches the whole activity stack, newest first, and finishes the first
			// live activity showing the view model. MvvmCross's presenter checks only the top
			// activity; when that activity shows a different view model, it logs a warning and
			// closes nothing.
			var activity = StandInHost.Activities
				.Reverse()
				.FirstOrDefault(a => !a.IsFinishing && a is IMvxAndroidView && ReferenceEquals(((IMvxAndroidView)a).ViewModel, viewModel));
			if (activity == null)
			{
				Mvx.Warning("No activity shows {0}; nothing closed", viewModel == null ? "null" : viewModel.GetType().Name);
				return;
			}
			activity.Finish();
		}
	}

	/// <summary>Runs navigation and property-change work on the UI thread (inline when already on it).</summary>
	public class MvxAndroidViewDispatcher : IMvxViewDispatcher
	{
		private readonly IMvxAndroidViewPresenter _presenter;
		private readonly Handler _handler = new Handler(Looper.MainLooper);

		public MvxAndroidViewDispatcher(IMvxAndroidViewPresenter presenter)
		{
			_presenter = presenter;
		}

		public bool RequestMainThreadAction(Action action)
		{
			if (Looper.MyLooper() == Looper.MainLooper)
				action();
			else
				_handler.Post(action);
			return true;
		}

		public bool ShowViewModel(MvxViewModelRequest request)
		{
			return RequestMainThreadAction(() => _presenter.Show(request));
		}

		public bool ChangePresentation(MvxPresentationHint hint)
		{
			return RequestMainThreadAction(() => _presenter.ChangePresentation(hint));
		}
	}

	/// <summary>
	/// Maps view-model types to the activities that show them: an activity's typed ViewModel property,
	/// else the name convention (Xxx or XxxView or XxxActivity shows XxxViewModel). The intent for a
	/// request carries it, serialized, in the "MvxLaunchData" extra.
	/// </summary>
	public class MvxAndroidViewsContainer : IMvxAndroidViewsContainer
	{
		public const string ExtrasKey = "MvxLaunchData";

		private readonly Dictionary<Type, Type> _viewByViewModel = new Dictionary<Type, Type>();
		private readonly Dictionary<Type, Type> _viewModelByView = new Dictionary<Type, Type>();

		public void Add(Type viewModelType, Type viewType)
		{
			lock (_viewByViewModel)
			{
				_viewByViewModel[viewModelType] = viewType;
				_viewModelByView[viewType] = viewModelType;
			}
		}

		public Type GetViewType(Type viewModelType)
		{
			lock (_viewByViewModel)
			{
				Type viewType;
				if (viewModelType != null && _viewByViewModel.TryGetValue(viewModelType, out viewType))
					return viewType;
			}
			throw new MvxException("No activity is known for view model {0}", viewModelType == null ? "null" : viewModelType.FullName);
		}

		public Type GetViewModelType(Type viewType)
		{
			lock (_viewByViewModel)
			{
				for (var type = viewType; type != null; type = type.BaseType)
				{
					Type viewModelType;
					if (_viewModelByView.TryGetValue(type, out viewModelType))
						return viewModelType;
				}
			}
			return TypedViewModel(viewType);
		}

		/// <summary>Adds every activity of the view assemblies that shows a view model of the view-model assemblies.</summary>
		public void AddViews(IEnumerable<Assembly> viewAssemblies, IEnumerable<Assembly> viewModelAssemblies)
		{
			var viewModelsByName = viewModelAssemblies.Distinct()
				.SelectMany(MvxTypeScanning.TypesOf)
				.Where(t => typeof(IMvxViewModel).IsAssignableFrom(t) && !t.IsAbstract && !t.IsInterface)
				.GroupBy(t => t.Name)
				.ToDictionary(g => g.Key, g => g.First());
			var views = viewAssemblies.Distinct()
				.SelectMany(MvxTypeScanning.TypesOf)
				.Where(t => typeof(Activity).IsAssignableFrom(t) && typeof(IMvxAndroidView).IsAssignableFrom(t) && !t.IsAbstract && !t.ContainsGenericParameters);
			foreach (var view in views)
			{
				var viewModel = TypedViewModel(view) ?? ByConvention(view.Name, viewModelsByName);
				if (viewModel == null)
					continue;
				Type existing;
				lock (_viewByViewModel)
				{
					if (_viewByViewModel.TryGetValue(viewModel, out existing) && existing != view)
					{
						Mvx.Warning("View model {0} is shown by both {1} and {2}; using {1}", viewModel.Name, existing.Name, view.Name);
						_viewModelByView[view] = viewModel;
						continue;
					}
				}
				Add(viewModel, view);
			}
		}

		/// <summary>The type of the most derived public ViewModel property, when it is a concrete view model.</summary>
		private static Type TypedViewModel(Type viewType)
		{
			for (var type = viewType; type != null; type = type.BaseType)
			{
				var property = type.GetProperty("ViewModel", BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
				if (property == null)
					continue;
				var candidate = property.PropertyType;
				if (typeof(IMvxViewModel).IsAssignableFrom(candidate) && !candidate.IsAbstract && !candidate.IsInterface)
					return candidate;
				return null;
			}
			return null;
		}

		private static Type ByConvention(string viewName, IDictionary<string, Type> viewModelsByName)
		{
			var names = new List<string> { viewName + "ViewModel" };
			foreach (var suffix in new[] { "View", "Activity" })
			{
				if (viewName.EndsWith(suffix, StringComparison.Ordinal) && viewName.Length > suffix.Length)
					names.Add(viewName.Substring(0, viewName.Length - suffix.Length) + "ViewModel");
			}
			foreach (var name in names)
			{
				Type found;
				if (viewModelsByName.TryGetValue(name, out found))
					return found;
			}
			return null;
		}

		public Intent GetIntentFor(MvxViewModelRequest request)
		{
			if (request == null || request.ViewModelType == null)
				throw new MvxException("A view-model request needs a ViewModelType");
			var viewType = GetViewType(request.ViewModelType);
			IMvxAndroidGlobals globals;
			var context = Mvx.TryResolve(out globals) ? globals.ApplicationContext : global::Android.App.Application.Context;
			var intent = new Intent(context, viewType);
			// This stub writes the request with Json.NET directly. MvvmCross serializes it through
			// the registered IMvxNavigationSerializer.
			intent.PutExtra(ExtrasKey, LaunchData.Serialize(request));
			return intent;
		}

		public IMvxViewModel Load(Intent intent, IMvxBundle savedState, Type viewModelTypeHint)
		{
			MvxViewModelRequest request = null;
			var text = intent == null ? null : intent.GetStringExtra(ExtrasKey);
			if (text != null)
				request = LaunchData.Deserialize(text);
			if (request == null)
			{
				if (viewModelTypeHint == null)
					return null;
				request = MvxViewModelRequest.GetDefaultRequest(viewModelTypeHint);
			}
			return Mvx.Resolve<IMvxViewModelLoader>().LoadViewModel(request, savedState);
		}

		/// <summary>The request as it travels in an intent extra.</summary>
		private sealed class LaunchData
		{
			public string ViewModelType { get; set; }
			public IDictionary<string, string> ParameterValues { get; set; }
			public IDictionary<string, string> PresentationValues { get; set; }
			public MvxRequestedByType RequestedByType { get; set; }
			public string RequestedByInfo { get; set; }

			public static string Serialize(MvxViewModelRequest request)
			{
				return JsonConvert.SerializeObject(new LaunchData
				{
					ViewModelType = request.ViewModelType.AssemblyQualifiedName,
					ParameterValues = request.ParameterValues,
					PresentationValues = request.PresentationValues,
					RequestedByType = request.RequestedBy == null ? MvxRequestedByType.Unknown : request.RequestedBy.Type,
					RequestedByInfo = request.RequestedBy == null ? null : request.RequestedBy.AdditionalInfo
				});
			}

			public static MvxViewModelRequest Deserialize(string text)
			{
				var data = JsonConvert.DeserializeObject<LaunchData>(text);
				var type = Type.GetType(data.ViewModelType, false);
				if (type == null)
					throw new MvxException("Unknown view-model type in launch data: {0}", data.ViewModelType);
				return new MvxViewModelRequest
				{
					ViewModelType = type,
					ParameterValues = data.ParameterValues == null ? null : new Dictionary<string, string>(data.ParameterValues),
					PresentationValues = data.PresentationValues == null ? null : new Dictionary<string, string>(data.PresentationValues),
					RequestedBy = new MvxRequestedBy(data.RequestedByType, data.RequestedByInfo)
				};
			}
		}
	}
}
