// Stand-in for MvvmCross 3 (Cirrious) MvvmCross.ViewModels: commands and the view-model loader.
using System;
using System.Windows.Input;
using Cirrious.CrossCore;
using Cirrious.CrossCore.Exceptions;
using Cirrious.CrossCore.ExtensionMethods;

namespace Cirrious.MvvmCross.ViewModels
{
	public interface IMvxCommand : ICommand
	{
	}

	public class MvxCommand : IMvxCommand
	{
		private readonly Action _execute;
		private readonly Func<bool> _canExecute;

		public MvxCommand(Action execute)
			: this(execute, null)
		{
		}

		public MvxCommand(Action execute, Func<bool> canExecute)
		{
			if (execute == null)
				throw new ArgumentNullException("execute");
			_execute = execute;
			_canExecute = canExecute;
		}

		/// <summary>
		/// Nothing in this stub ever raises CanExecuteChanged, and there is no
		/// RaiseCanExecuteChanged method, which MvvmCross's MvxCommand provides, so bound controls
		/// never re-query CanExecute here.
		/// </summary>
		public event EventHandler CanExecuteChanged;

		public bool CanExecute(object parameter)
		{
			return _canExecute == null || _canExecute();
		}

		public void Execute(object parameter)
		{
			if (CanExecute(parameter))
				_execute();
		}
	}

	/// <summary>A command with a parameter; the parameter is coerced to T (null gives default(T)).</summary>
	public class MvxCommand<T> : IMvxCommand
	{
		private readonly Action<T> _execute;
		private readonly Func<T, bool> _canExecute;

		public MvxCommand(Action<T> execute)
			: this(execute, null)
		{
		}

		public MvxCommand(Action<T> execute, Func<T, bool> canExecute)
		{
			if (execute == null)
				throw new ArgumentNullException("execute");
			_execute = execute;
			_canExecute = canExecute;
		}

		/// <summary>
		/// This event is never raised here either, unlike MvvmCross, whose MvxCommand&lt;T&gt;
		/// raises it through RaiseCanExecuteChanged.
		/// </summary>
		public event EventHandler CanExecuteChanged;

		public bool CanExecute(object parameter)
		{
			return _canExecute == null || _canExecute(ToParameter(parameter));
		}

		public void Execute(object parameter)
		{
			if (CanExecute(parameter))
				_execute(ToParameter(parameter));
		}

		private static T ToParameter(object parameter)
		{
			if (parameter is T)
				return (T)parameter;
			return (T)typeof(T).MakeSafeValue(parameter);
		}
	}

	public interface IMvxViewModelLoader
	{
		IMvxViewModel LoadViewModel(MvxViewModelRequest request, IMvxBundle savedState);
	}

	/// <summary>
	/// Builds the requested view model by constructor injection, then runs Init (request parameters),
	/// ReloadState (saved state, when given) and Start.
	/// </summary>
	public class MvxViewModelLoader : IMvxViewModelLoader
	{
		public IMvxViewModel LoadViewModel(MvxViewModelRequest request, IMvxBundle savedState)
		{
			if (request == null || request.ViewModelType == null)
				throw new MvxException("A view model request needs a ViewModelType");
			IMvxViewModel viewModel;
			try
			{
				viewModel = (IMvxViewModel)Mvx.IocConstruct(request.ViewModelType);
			}
			catch (Exception e)
			{
				throw new MvxException(e, "Failed to construct view model {0}", request.ViewModelType.FullName);
			}
			if (request.RequestedBy != null)
				viewModel.RequestedBy = request.RequestedBy;
			viewModel.Init(new MvxBundle(request.ParameterValues));
			if (savedState != null)
				viewModel.ReloadState(savedState);
			viewModel.Start();
			return viewModel;
		}
	}
}
