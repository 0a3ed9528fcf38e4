// Stand-in for MvvmCross 3 (Cirrious) MvvmCross.Views: view dispatcher, presenter and the view-model-to-view map.
using System;
using System.Collections.Generic;
using Cirrious.CrossCore.Core;
using Cirrious.CrossCore.Exceptions;
using Cirrious.MvvmCross.ViewModels;

namespace Cirrious.MvvmCross.Views
{
	/// <summary>What view models navigate through; a platform registers one in Mvx.</summary>
	public interface IMvxViewDispatcher : IMvxMainThreadDispatcher
	{
		bool ShowViewModel(MvxViewModelRequest request);
		bool ChangePresentation(MvxPresentationHint hint);
	}

	public interface IMvxViewPresenter
	{
		void Show(MvxViewModelRequest request);
		void ChangePresentation(MvxPresentationHint hint);
	}

	public interface IMvxViewsContainer
	{
		void Add(Type viewModelType, Type viewType);
		void AddAll(IDictionary<Type, Type> viewModelToViewLookup);
		Type GetViewType(Type viewModelType);
	}

	public class MvxViewsContainer : IMvxViewsContainer
	{
		private readonly Dictionary<Type, Type> _bindingMap = new Dictionary<Type, Type>();

		public void Add(Type viewModelType, Type viewType)
		{
			lock (_bindingMap)
			{
				_bindingMap[viewModelType] = viewType;
			}
		}

		public void AddAll(IDictionary<Type, Type> viewModelToViewLookup)
		{
			foreach (var pair in viewModelToViewLookup)
				Add(pair.Key, pair.Value);
		}

		public Type GetViewType(Type viewModelType)
		{
			Type viewType;
			lock (_bindingMap)
			{
				if (viewModelType != null && _bindingMap.TryGetValue(viewModelType, out viewType))
					return viewType;
			}
			throw new MvxException("No view is known for view model {0}", viewModelType == null ? "null" : viewModelType.FullName);
		}
	}
}
