/*
 * Base list view model for the recipients of one communication. Init takes the communication id
 * from navigation, the bundle overrides save and restore it, and Start binds data at once. It
 * overrides the base list view's DataBindCall and SetResultList hooks, leaves the actual query to
 * subclasses through CustomDataCall, and exposes the results as Recipients.
 */
using Android.OS;
using Mellatra.Core.Infrastructure;
using Mellatra.Core.Repositories;
using Mellatra.Employees.Api.Client.Models;
using Mellatra.Employees.Api.Models;
using Cirrious.MvvmCross.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Mellatra.Core.ViewModels.Communication
{
    public abstract class AbstractRecipientList<T> : AbstractListView<T> where T : class, new()
    {
        protected int communicationId;
        protected ICommunicationRepository communicationRepository;

        protected AbstractRecipientList(ISystemServices systemServices, IAreaRepository areaRepository)
            : base(systemServices, areaRepository)
        {
        }

        public void Init(Navigation nav)
        {
            communicationId = nav.Id;
        }

        public override void Start()
        {
            base.Start();
            DataBind();
        }

        protected override void ReloadFromBundle(IMvxBundle state)
        {
            base.ReloadFromBundle(state);

            // Reads back the decimal string that SaveStateToBundle writes under the same
            // "CommunicationId" key.
            communicationId = Convert.ToInt32(state.Data["CommunicationId"]);
        }

        protected override void SaveStateToBundle(IMvxBundle bundle)
        {
            base.SaveStateToBundle(bundle);

            bundle.Data["CommunicationId"] = communicationId.ToString();
        }

        public List<T> Recipients
        {
            get { return list; }
            set
            {
                list = value;
                RaisePropertyChanged(() => Recipients);
            }
        }

        protected override Task<QueryResult<T>> DataBindCall()
        {
            // Loading is flagged before the subclass query starts, so the view shows progress for
            // the whole call.
            IsLoading = true;
            return CustomDataCall();
        }

        protected override void SetResultList(T[] resultList)
        {
            Recipients = resultList.ToList();
        }

        protected abstract Task<QueryResult<T>> CustomDataCall();
    }
}
