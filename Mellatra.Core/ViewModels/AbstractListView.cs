/*
 * Base class for paged list view models. A subclass supplies the fetch for one page (DataBindCall)
 * and where its rows go (SetResultList). DataBind runs that fetch and, when it finishes, derives
 * the page count, the page caption, paging-bar visibility and NoData from the result, then clears
 * IsLoading. The paging commands move the zero-based currentPage and fetch again, and a search
 * starts over at page 0. DataAvailable is computed from IsLoading and NoData, so the setters of
 * both raise its change notification.
 */
using Cirrious.MvvmCross.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Mellatra.Core.Repositories;
using Mellatra.Employees.Api.Models;
using Mellatra.Core.Infrastructure;
using Cirrious.CrossCore;

namespace Mellatra.Core.ViewModels
{
    public abstract class AbstractListView<T>
        : BaseViewModel
        where T: class, new()
    {
        private string searchText;
        /// <summary>
        /// Read from AppGlobal once, when the instance is created; later changes to the global
        /// selection reach it only through SetProperty.
        /// </summary>
        private int propertyId = AppGlobal.SelectedPropertyID;
        private bool pagingBarVisible = true;
        private bool noData = true;
        /// <summary>
        /// Shows the single-page caption until the first DataBind completes and replaces it.
        /// </summary>
        protected string pageNumber = AppGlobal.Resources.GetString("Page_1_of_1");
        protected List<T> list;
        /// <summary>
        /// currentPage is zero-based; maxPage is a page count set only by DataBind, so before the
        /// first successful load it is 0 and NextPage does nothing (0 &lt; -1 fails).
        /// </summary>
        protected int currentPage = 0, maxPage;
        /// <summary>
        /// Page size used when turning the result's Total into a page count.
        /// </summary>
        protected const int MAX_RECORDS = 20;
        protected IAreaRepository AreaRepository;

        protected AbstractListView(ISystemServices systemServices, IAreaRepository areaRepository)
            : base(systemServices)
        {
            AreaRepository = areaRepository;

        }

        /// <summary>
        /// Subclasses run the query for the current page and return its rows together with the
        /// overall Total.
        /// </summary>
        protected abstract Task<QueryResult<T>> DataBindCall();

        /// <summary>
        /// Receives the rows of the page just loaded; it may be given null when the result has
        /// none.
        /// </summary>
        protected abstract void SetResultList(T[] resultList);

        public int PropertyID
        {
            get { return propertyId; }
            set
            {
                propertyId = value;
                RaisePropertyChanged(() => PropertyID);
            }
        }

        public bool NoData
        {
            get { return noData; }
            set
            {
                noData = value;
                RaisePropertyChanged(() => NoData);
                RaisePropertyChanged(() => DataAvailable);
            }
        }

        /// <summary>
        /// Overridden only so that DataAvailable, which depends on loading state, is re-raised.
        /// </summary>
        public override bool IsLoading
        {
            get
            {
                return base.IsLoading;
            }
            set
            {
                base.IsLoading = value;
                RaisePropertyChanged(() => DataAvailable);
            }
        }

        /// <summary>
        /// True whenever a load is in progress, whatever NoData says; otherwise it is the inverse
        /// of NoData.
        /// </summary>
        public bool DataAvailable
        {
            get
            {
                if (IsLoading)
                {
                    return true;
                }
                return !NoData;
            }
        }

        public string SearchText
        {
            get { return searchText; }
            set
            {
                searchText = value;
                RaisePropertyChanged(() => SearchText);
            }
        }

        public string PageNumber
        {
            get { return pageNumber; }
            set
            {
                pageNumber = value;
                RaisePropertyChanged(() => PageNumber);
            }
        }

        public bool PagingBarVisible
        {
            get { return pagingBarVisible; }
            set
            {
                pagingBarVisible = value;
                RaisePropertyChanged(() => PagingBarVisible);
            }
        }

        /// <summary>
        /// Each read builds a new command; on the first page the command does nothing.
        /// </summary>
        public ICommand PreviousPage
        {
            get
            {
                return new MvxCommand(
                    () =>
                    {
                        if (currentPage > 0)
                        {
                            currentPage--;
                            DataBind();
                        }
                    });
            }
        }

        public ICommand NextPage
        {
            get
            {
                return new MvxCommand(
                    () =>
                    {
                        // With maxPage 3 the valid pages are 0, 1 and 2, so the step is allowed
                        // only from 0 or 1.
                        if (currentPage < maxPage - 1)
                        {
                            currentPage++;
                            DataBind();
                        }
                    });
            }
        }

        public ICommand PerformSearch
        {
            get
            {
                return new MvxCommand(ResetSearch);
            }
        }

        protected virtual Module CurrentModule
        {
            get { return Module.TR; }
        }

        /// <summary>
        /// Completes without waiting: the fetch's outcome is applied in a continuation. On a
        /// faulted task the page count, caption, list and NoData keep their old values, but
        /// IsLoading is still cleared.
        /// </summary>
        protected virtual void DataBind()
        {
            DataBindCall().ContinueWith(x =>
                {
                    if (x != null && !x.IsFaulted)
                    {
                        // The decimal cast avoids integer division, so a Total of 45 gives 45 / 20
                        // = 2.25, rounded up to 3 pages; a Total of 40 gives exactly 2.
                        maxPage = (int)Math.Ceiling(((decimal)x.Result.Total / MAX_RECORDS));

                        PageNumber =
                            string.Format("{0} {1} {2} {3}", this["Page"], currentPage + 1, this["of"], maxPage);

                        // A single page, or none, hides the paging bar.
                        PagingBarVisible = maxPage > 1;

                        SetResultList(x.Result.Results);

                        // A null array and an empty one both count as no data.
                        NoData = x.Result.Results == null || x.Result.Results.Length == 0;
                    }

                    IsLoading = false;
                });
        }

        /// <summary>
        /// Goes back to the first page before fetching, so new search text is not applied to a page
        /// that may no longer exist.
        /// </summary>
        protected virtual void ResetSearch()
        {
            currentPage = 0;
            DataBind();
        }

        /// <summary>
        /// Keeps the global selection only if it is among the properties listed for CurrentModule;
        /// otherwise PropertyID becomes 0.
        /// </summary>
        protected virtual void SetProperty()
        {
            var properties = AreaRepository.GetPropertyList(CurrentModule).WaitResult();
            var currentProperty = properties.FirstOrDefault(x => x.ID == AppGlobal.SelectedPropertyID);
            PropertyID = currentProperty == null ? 0 : AppGlobal.SelectedPropertyID;
        }
    }
}
