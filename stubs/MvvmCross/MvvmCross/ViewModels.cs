// Stand-in for MvvmCross 3 (Cirrious) MvvmCross.ViewModels: property-change base, navigation, view models and requests.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using Cirrious.CrossCore;
using Cirrious.CrossCore.Core;
using Cirrious.CrossCore.ExtensionMethods;
using Cirrious.CrossCore.Platform;
using Cirrious.CrossCore.Plugins;
using Cirrious.MvvmCross.Views;

namespace Cirrious.MvvmCross.ViewModels
{
	/// <summary>INotifyPropertyChanged raised on the main thread when a dispatcher is registered, else inline.</summary>
	public abstract class MvxNotifyPropertyChanged : MvxMainThreadDispatchingObject, INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		public void RaisePropertyChanged<T>(Expression<Func<T>> property)
		{
			RaisePropertyChanged(property.GetPropertyNameFromExpression());
		}

		public void RaisePropertyChanged(string whichProperty)
		{
			RaisePropertyChanged(new PropertyChangedEventArgs(whichProperty));
		}

		public virtual void RaisePropertyChanged(PropertyChangedEventArgs changedArgs)
		{
			InvokeOnMainThread(() =>
			{
				var handler = PropertyChanged;
				if (handler != null)
					handler(this, changedArgs);
			});
		}

		public void RaiseAllPropertiesChanged()
		{
			RaisePropertyChanged(new PropertyChangedEventArgs(string.Empty));
		}
	}

	/// <summary>Navigation through the registered IMvxViewDispatcher (resolved at call time).</summary>
	public abstract class MvxNavigatingObject : MvxNotifyPropertyChanged
	{
		protected IMvxViewDispatcher ViewDispatcher
		{
			get
			{
				IMvxViewDispatcher dispatcher;
				return Mvx.TryResolve(out dispatcher) ? dispatcher : null;
			}
		}

		/// <summary>
		/// Only the Type-based overloads exist here; MvvmCross also offers generic
		/// ShowViewModel&lt;TViewModel&gt; overloads that take an anonymous object of parameter
		/// values.
		/// </summary>
		protected bool ShowViewModel(Type viewModelType, IDictionary<string, string> parameterValues, IMvxBundle presentationBundle = null, MvxRequestedBy requestedBy = null)
		{
			return ShowViewModel(viewModelType, new MvxBundle(parameterValues), presentationBundle, requestedBy);
		}

		protected bool ShowViewModel(Type viewModelType, IMvxBundle parameterBundle, IMvxBundle presentationBundle = null, MvxRequestedBy requestedBy = null)
		{
			var dispatcher = ViewDispatcher;
			if (dispatcher == null)
			{
				MvxTrace.Warning("No IMvxViewDispatcher registered; cannot show {0}", viewModelType.Name);
				return false;
			}
			var request = new MvxViewModelRequest(viewModelType, parameterBundle, presentationBundle, requestedBy ?? MvxRequestedBy.UserAction);
			return dispatcher.ShowViewModel(request);
		}

		protected bool ChangePresentation(MvxPresentationHint hint)
		{
			var dispatcher = ViewDispatcher;
			if (dispatcher == null)
			{
				MvxTrace.Warning("No IMvxViewDispatcher registered; cannot change presentation ({0})", hint.GetType().Name);
				return false;
			}
			return dispatcher.ChangePresentation(hint);
		}

		protected bool Close(IMvxViewModel viewModel)
		{
			return ChangePresentation(new MvxClosePresentationHint(viewModel));
		}
	}

	public interface IMvxViewModel
	{
		MvxRequestedBy RequestedBy { get; set; }
		void Init(IMvxBundle parameters);
		void ReloadState(IMvxBundle state);
		void Start();
		void SaveState(IMvxBundle state);
	}

	/// <summary>
	/// Life cycle: Init(parameters) calls every public Init method, with its
	/// arguments read from the parameters; ReloadState(state) likewise with ReloadFromBundle and public
	/// ReloadState methods; SaveState(state) calls SaveStateToBundle and writes what public
	/// SaveState() methods return.
	/// </summary>
	public abstract class MvxViewModel : MvxNavigatingObject, IMvxViewModel
	{
		protected MvxViewModel()
		{
			RequestedBy = MvxRequestedBy.Unknown;
		}

		public MvxRequestedBy RequestedBy { get; set; }

		void IMvxViewModel.Init(IMvxBundle parameters)
		{
			parameters = parameters ?? new MvxBundle();
			this.CallBundleMethods("Init", parameters);
		}

		void IMvxViewModel.ReloadState(IMvxBundle state)
		{
			state = state ?? new MvxBundle();
			ReloadFromBundle(state);
			this.CallBundleMethods("ReloadState", state);
		}

		public virtual void Start()
		{
		}

		void IMvxViewModel.SaveState(IMvxBundle state)
		{
			foreach (var saved in this.CallSaveStateMethods())
				state.Write(saved);
			SaveStateToBundle(state);
		}

		protected virtual void ReloadFromBundle(IMvxBundle state)
		{
		}

		protected virtual void SaveStateToBundle(IMvxBundle bundle)
		{
		}
	}

	/// <summary>
	/// This enum holds only Unknown and UserAction, while MvvmCross's has more members, such as
	/// Bookmark, so numeric values need not match it.
	/// </summary>
	public enum MvxRequestedByType
	{
		Unknown,
		UserAction,
	}

	public class MvxRequestedBy
	{
		public static MvxRequestedBy Unknown { get { return new MvxRequestedBy(MvxRequestedByType.Unknown); } }
		public static MvxRequestedBy UserAction { get { return new MvxRequestedBy(MvxRequestedByType.UserAction); } }

		public MvxRequestedBy()
			: this(MvxRequestedByType.Unknown)
		{
		}

		public MvxRequestedBy(MvxRequestedByType requestedByType, string additionalInfo = null)
		{
			Type = requestedByType;
			AdditionalInfo = additionalInfo;
		}

		public MvxRequestedByType Type { get; set; }
		public string AdditionalInfo { get; set; }
	}

	public class MvxViewModelRequest
	{
		public MvxViewModelRequest()
		{
		}

		public MvxViewModelRequest(Type viewModelType, IMvxBundle parameterBundle, IMvxBundle presentationBundle, MvxRequestedBy requestedBy)
		{
			ViewModelType = viewModelType;
			ParameterValues = parameterBundle == null ? null : parameterBundle.Data;
			PresentationValues = presentationBundle == null ? null : presentationBundle.Data;
			RequestedBy = requestedBy;
		}

		public Type ViewModelType { get; set; }
		public IDictionary<string, string> ParameterValues { get; set; }
		public IDictionary<string, string> PresentationValues { get; set; }
		public MvxRequestedBy RequestedBy { get; set; }

		public static MvxViewModelRequest GetDefaultRequest(Type viewModelType)
		{
			return new MvxViewModelRequest(viewModelType, null, null, MvxRequestedBy.Unknown);
		}
	}

	public abstract class MvxPresentationHint
	{
	}

	/// <summary>The hint Close(viewModel) sends; presenters close the view of ViewModelToClose.</summary>
	public class MvxClosePresentationHint : MvxPresentationHint
	{
		public MvxClosePresentationHint(IMvxViewModel viewModelToClose)
		{
			ViewModelToClose = viewModelToClose;
		}

		public IMvxViewModel ViewModelToClose { get; private set; }
	}

	/// <summary>
	/// Only LoadPlugins is declared here; MvvmCross's IMvxApplication also declares Initialize,
	/// which this stub leaves out.
	/// </summary>
	public interface IMvxApplication
	{
		void LoadPlugins(IMvxPluginManager pluginManager);
	}

	public class MvxApplication : IMvxApplication
	{
		public virtual void LoadPlugins(IMvxPluginManager pluginManager)
		{
		}
	}
}
