/*
 * Loads pages of inspection-type items of type T, twenty items per page, and exposes them with
 * paging commands and a page label. Subclasses supply the query through CustomDataCall. DataBind
 * awaits it, works out the page count, clamps the current page and publishes the list. While the
 * view is resumed, an InspectionFilterMessage subscription lets a filter change the property and
 * sort and restart at page 1. Pausing drops that subscription, and each resume subscribes again
 * and reloads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using Mellatra.Core.Infrastructure;
using Mellatra.Core.Message.Inspection;
using Mellatra.Core.Repositories;
using Mellatra.Core.Views.Inspections;
using Mellatra.Employees.Api.Models;
using Cirrious.MvvmCross.Plugins.Messenger;
using Cirrious.MvvmCross.ViewModels;
using Cirrious.CrossCore.Plugins;

namespace Mellatra.Core.ViewModels.Inspection
{
    public abstract class AbstractInspectionListViewModel<T> : AbstractListView<T>, IMenuViewModel
        where T : class, new()
    {
        #region Data Elements
        protected int InspectionId;
        protected Mellatra.Core.Views.Inspections.Inspection Inspection;

        protected IInspectionRepository InspectionRepository;
        protected MvxSubscriptionToken filterMenuToken;
        #endregion


        protected abstract Task<QueryResult<T>> CustomDataCall();

        #region Contructors

        protected AbstractInspectionListViewModel(ISystemServices systemServices, IAreaRepository areaRepository)
            : base(systemServices, areaRepository)
        {
        }
        /// <summary>
        /// The default sort is used until an InspectionFilterMessage replaces it through OnSearch.
        /// </summary>
        private string[] sortOptions = new[] { "ExpectedCompletionDate ASC" };
        #endregion
        #region Public

        public IMvxViewModel MenuView { get; protected set; }

        protected override Module CurrentModule
        {
            get { return Module.PI; }
        }

        protected virtual string[] SortOptions
        {
            get { return sortOptions; }
            set { sortOptions = value; }
        }

        /// <summary>
        /// Starting at page 1 means the first bind never asks for a page beyond the results.
        /// </summary>
        public void Init()
        {
            currentPage = 1;
            SetProperty();
        }

        #region Properties

        public virtual List<T> Inspections
        {
            get { return list; }
            set
            {
                list = value;
                RaisePropertyChanged("Inspections");
            }
        }

        #endregion

        /// <summary>
        /// IsLoading is raised here and cleared by DataBind after the await, and again in
        /// SetResultList.
        /// </summary>
        protected override Task<QueryResult<T>> DataBindCall()
        {
            IsLoading = true;
            return CustomDataCall();
        }


        /// <summary>
        /// If the query returns null, only the loading flag is cleared and the previous list, page
        /// label and NoData stay as they were.
        /// </summary>
        protected override async void DataBind()
        {
            var result = await DataBindCall();
            IsLoading = false;
            if (result == null)
                return;
            // The page count assumes 20 items per page and rounds up; for example, Total 45 gives
            // 45/20 = 2.25, which becomes 3 pages.
            maxPage = (int)Math.Ceiling(result.Total / 20m);

            // When a smaller result set leaves the current page out of range (page 5 of 3, say),
            // the page is clamped to 3 and queried again. With Total 0, maxPage is 0, so no clamp
            // happens.
            if (currentPage > maxPage && maxPage > 0)
            {
                currentPage = maxPage;
                result = await DataBindCall();
            }
            PageNumber = string.Format("{0} {1} {2} {3}", this["Page"], currentPage, this["of"], maxPage);
            // The paging bar shows only when there is more than one page.
            PagingBarVisible = maxPage > 1;
            SetResultList(result.Results ?? new T[0]);

            // The test uses the raw Results, so a null result counts as no data even though an
            // empty array was bound above.
            NoData = result.Results == null || result.Results.Length == 0;

        }

        /// <summary>
        /// Unsubscribing stops filter messages from rebinding a paused view. Clearing the token
        /// keeps a second pause from unsubscribing twice.
        /// </summary>
        public override void IsPaused()
        {
            base.IsPaused();
            if (filterMenuToken != null)
            {
                systemServices.Messenger.Unsubscribe<InspectionFilterMessage>(filterMenuToken);
                filterMenuToken = null;
            }
        }

        public override void IsResumed()
        {
            base.IsResumed();
            // A fresh token is taken on every resume, matching the unsubscribe in IsPaused.
            filterMenuToken = systemServices.Messenger.Subscribe<InspectionFilterMessage>(OnSearch);
            DataBind();
        }

        #endregion

        protected override void SetResultList(T[] resultList)
        {
            Inspections = resultList.ToList();
            IsLoading = false;
        }

        /// <summary>
        /// Resetting to page 1 keeps a narrower filter from asking for a page it no longer has.
        /// </summary>
        protected void OnSearch(InspectionFilterMessage msg)
        {
            PropertyID = msg.PropertyID;
            SortOptions = msg.SortOptions;

            currentPage = 1;
            DataBind();
        }

        /// <summary>
        /// A new command is built on each read. The bounds check uses the page count from the last
        /// completed bind.
        /// </summary>
        public ICommand PreviousPage
        {
            get
            {
                return new MvxCommand(() =>
                {
                    if (currentPage > 1)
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
                return new MvxCommand(() =>
                {
                    if (currentPage < maxPage)
                    {
                        currentPage++;
                        DataBind();
                    }
                });
            }
        }

        protected override void ResetSearch()
        {
            currentPage = 1;
            DataBind();
        }
        public virtual void SetMenuSelection()
        {
        }
    }

}
