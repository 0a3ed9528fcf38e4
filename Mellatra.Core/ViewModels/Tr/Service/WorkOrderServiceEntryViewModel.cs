/*
 * Drives the screen for adding or editing one service line on a work order. Init takes the IDs
 * from navigation, and Start, when online, loads the work order and, for an existing line, its
 * service record; BindExtraData then copies work-order flags onto the line and closes the screen
 * if the property hides services on mobile. A service chosen in the picker arrives as a
 * ServicePickerMessage and rebuilds WoService, keeping the saved line's ID, quantity and comment.
 * Submit runs ApplyBillingRules, which gathers billing-rule warnings and asks for confirmation
 * before Save, while Delete removes a saved line after confirmation.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Mellatra.Core.Infrastructure;
using Mellatra.Core.Message;
using Mellatra.Core.Models;
using Mellatra.Core.Repositories;
using Mellatra.Core.Services;
using Mellatra.Core.Views.Tr.Service;
using Mellatra.Employees.Api.Client.v2Models;
using Mellatra.Employees.Api.Models;
using Cirrious.MvvmCross.Plugins.Color;
using Cirrious.MvvmCross.Plugins.Messenger;
using Cirrious.MvvmCross.ViewModels;
using Newtonsoft.Json;
using BillingRule = Mellatra.Employees.Api.Models.BillingRule;

namespace Mellatra.Core.ViewModels.Tr.Service
{
	public class WorkOrderServiceEntryViewModel : BaseWorkOrderViewModel, IMenuViewModel
	{
		private readonly IWorkflowResolver workflowResolver;
		/// <summary>
		/// Subscription handle created in the constructor; IsDestroyed unsubscribes and nulls it so
		/// OnServiceSelected stops firing once the screen is gone.
		/// </summary>
		private MvxSubscriptionToken servicePickerToken;

		/// <summary>
		/// Set before the pending-invoice prompt is awaited, so reaching CheckPendingInvoice from
		/// both BindExtraData and IsResumed shows the prompt at most once.
		/// </summary>
		private bool pendingWarningShown = false;
		/// <summary>
		/// Set by IsResumed; until then CheckPendingInvoice does nothing, so data binding alone
		/// never raises the pending-invoice dialog.
		/// </summary>
		private bool viewHasLoaded = false;

		/// <summary>
		/// Zero means a new line: Title shows NEW_SERVICE, DataBind fetches no record and the
		/// pending-invoice prompt may appear. A positive value loads that line by ID.
		/// </summary>
		private int woServiceID;

		private WorkOrderServiceViewModel woService;

		public WorkOrderServiceEntryViewModel(
			IUserDialogs userInteraction,
			IMvxMessenger messenger,
			IWorkOrderServiceRepository workOrderServiceRepository,
			IWorkflowResolver workflowResolver,
			IWoTrRepository woTrRepository
		)
		{
			Messenger = messenger;
			this.userInteraction = userInteraction;
			woServiceRepository = workOrderServiceRepository;
			this.workflowResolver = workflowResolver;
			this.woTrRepository = woTrRepository;

			MenuView = new WoMenuViewModel(WoMenuSelection.None, messenger);

			// Delivered on the main thread so OnServiceSelected can update bound properties
			// directly.
			servicePickerToken = messenger.SubscribeOnMainThread<ServicePickerMessage>(OnServiceSelected);
		}

		/// <summary>
		/// Convert.ToInt32 throws on non-numeric text; a null or empty argument leaves the field
		/// unchanged, which is 0 for a fresh instance.
		/// </summary>
		public void Init(string woid, string wosid)
		{
			if (!string.IsNullOrEmpty(woid)) WorkOrderID = Convert.ToInt32(woid);
			if (!string.IsNullOrEmpty(wosid)) woServiceID = Convert.ToInt32(wosid);
		}

		public IMvxViewModel MenuView { get; private set; }

		public WorkOrderServiceViewModel WoService
		{
			get
			{
				return woService;
			}
			set
			{
				woService = value;
				RaisePropertyChanged("WoService");
			}
		}

		public override String Title
		{
			get
			{
				return woServiceID == 0 ? this["NEW_SERVICE"].ToUpper() : this["EDIT_SERVICE"].ToUpper();
			}
		}

		public bool AllowEdit
		{
			get
			{
				// Null WoService gives false, so nothing is editable until a line with a positive
				// ServiceID exists.
				return WoService != null && WoService.ServiceID > 0;
			}
		}

		public bool HasNoBillableServices
		{
			get
			{
				// True only for a line whose ServiceID is 0; null gives false, so this and
				// AllowEdit are never both true.
				return WoService != null && WoService.ServiceID == 0;
			}
		}

		public bool ShowDollarValues
		{
			get
			{
				// When false, ApplyBillingRules skips every rule check and saves straight away.
				return AppGlobal.User.ShowServices >= FeatureAccessLevel.Read && AppGlobal.User.ShowServiceDollarValues >= FeatureAccessLevel.Read;
			}
		}

		public bool ShowAdminValues
		{
			get
			{
				return AppGlobal.User.UsesAdmin && AppGlobal.User.ShowServiceDollarValues >= FeatureAccessLevel.Read;
			}
		}

		public bool ShowDeleteButton
		{
			get
			{
				// Only a saved line (ID above 0) can be deleted. The status cutoff depends on
				// billing approval: with it the work order must be before BillingApproval, without
				// it before Invoiced.
				return WoService != null && WoService.ID > 0
					&& ((!AppGlobal.User.UsesBillingApproval && WorkOrder.Status < WorkOrderStatus.Invoiced)
						|| (WorkOrder.Status < WorkOrderStatus.BillingApproval && AppGlobal.User.UsesBillingApproval))
					&& WorkOrder.ServiceCount >= 1;
			}
		}
		
		public bool IsBillableEnabled
		{
			get
			{
				// Requires a tenant, matching BindExtraData, which forces IsBillable false when
				// TenantID is 0.
				return WorkOrder.TenantID != 0 && AllowEdit;
			}
		}

		public bool CanSubmit
		{
			get
			{
				// Uses the same status window as ShowDeleteButton. A null line still allows submit
				// (ApplyBillingRules then reports NO_WOSERVICE_TO_SAVE), but a line with ServiceID
				// 0 blocks it.
				return ((!AppGlobal.User.UsesBillingApproval && WorkOrder.Status < WorkOrderStatus.Invoiced)
						|| (AppGlobal.User.UsesBillingApproval && WorkOrder.Status < WorkOrderStatus.BillingApproval))
					&& (WoService == null || WoService != null && WoService.ServiceID > 0);
			}
		}

		public ICommand SelectService
		{
			get
			{
				// The picker opens only when there is no line yet or the line already has a
				// service; the work order travels to it as JSON under "nav".
				return new MvxCommand(() =>
				{
					if (WoService == null || WoService.ServiceID > 0)
					{
						var userInput = new Dictionary<string, string>();
						userInput.Add("nav", JsonConvert.SerializeObject(WorkOrder));
						ShowViewModel<ServicePickerViewModel>(userInput);
					}
				});
			}
		}

		public ICommand Cancel
		{
			get
			{
				return new MvxCommand(() => Close(this));
			}
		}

		public ICommand Submit
		{
			get
			{
				return new MvxCommand(async () => await ApplyBillingRules());
			}
		}

		public ICommand Delete
		{
			get
			{
				return new MvxCommand(async () => await DeleteWos());
			}
		}

		public override async void Start()
		{
			// Offline, nothing is loaded here; IsResumed then alerts and closes the screen.
			if (AppGlobal.IsOnline())
				await DataBind();
		}


		private void OnServiceSelected(ServicePickerMessage msg)
		{
			// Keeps the current line's ID so the rebuilt line replaces it; the ID is copied only
			// when above 0, leaving a new line at its default.
			int woMaterialID = WoService == null ? 0 : WoService.ID;
			var woService = new WorkOrderServiceViewModel(workflowResolver);

			woService.Service = new ServiceView(msg.SelectedService, 1d, WorkOrder.TenantIsTaxExempt);

			// A child service is stored under its parent: a selection with ID 42 and ParentId 7
			// gets ServiceID 7, while ParentId 0 keeps 42.
			woService.ServiceID = (msg.SelectedService.ParentId > 0 ? msg.SelectedService.ParentId : msg.SelectedService.ID);
			woService.WorkOrderID = WorkOrder.ID;
			woService.Description = msg.SelectedService.Description;
			// Billable only if there is a tenant, the area is not common and the chosen service is
			// billable; any one failing gives false.
			woService.IsBillable = WorkOrder.TenantID != 0 && !WorkOrder.AreaIsCommon && msg.SelectedService.IsBillable;
			woService.IsCommonArea = WorkOrder.AreaIsCommon;
			woService.TenantIsTaxExempt = WorkOrder.TenantIsTaxExempt;
			woService.RequestTypeIsBillable = WorkOrder.RequestTypeIsBillable;
			woService.IsMarkupFixed = msg.SelectedService.MarkupFixed;
			woService.IsAdminFixed = msg.SelectedService.AdminFixed;
			woService.IsExternal = false;
			// Quantity and comment carry over from the replaced line, defaulting to 1 and empty
			// for a new one.
			woService.Quantity = WoService == null ? 1d : WoService.Quantity;
			woService.Comment = WoService == null ? string.Empty : WoService.Comment;

			if (woMaterialID > 0) woService.ID = woMaterialID;

			WoService = woService;
			RaisePropertyChanges();
		}

		/// <summary>
		/// The WoService setter raises only "WoService", so the derived flags that read it or the
		/// work order are raised here after each change.
		/// </summary>
		private void RaisePropertyChanges()
		{
			RaisePropertyChanged("ShowDeleteButton");
			RaisePropertyChanged("IsBillableEnabled");
			RaisePropertyChanged("CanSubmit");
			RaisePropertyChanged("AllowEdit");
			RaisePropertyChanged("HasNoBillableServices");
		}

		public override async void IsResumed()
		{
			base.IsResumed();

			// Set before the online check so CheckPendingInvoice below can act on this call.
			viewHasLoaded = true;

			if (!AppGlobal.IsOnline())
			{
				await userInteraction.AlertAsync(this["NO_INTERNET_SERVICE_ENTRY"], this["Warning"]);
				Close(this);
				return;
			}

			// May now show the pending-invoice prompt, which BindExtraData could not if it ran
			// before the view resumed.
			CheckPendingInvoice();
		}

		public override void IsDestroyed()
		{
			if (servicePickerToken != null)
			{
				Messenger.Unsubscribe<ServicePickerMessage>(servicePickerToken);
				servicePickerToken = null;
			}

			base.IsDestroyed();
		}

		protected override void ReloadFromBundle(IMvxBundle state)
		{
			base.ReloadFromBundle(state);

			// A missing or empty "woservice" entry leaves WoService untouched.
			if (state.Data.ContainsKey("woservice") && !string.IsNullOrEmpty(state.Data["woservice"]))
			{
				var woService = JsonConvert.DeserializeObject<Employees.Api.Models.WorkOrderService>(state.Data["woservice"]);
				WoService = new WorkOrderServiceViewModel(woService, workflowResolver);
			}
		}

		protected override void SaveStateToBundle(IMvxBundle bundle)
		{
			base.SaveStateToBundle(bundle);

			// Stores the API model from Convert so ReloadFromBundle can deserialize the same type.
			if (WoService != null) bundle.Data["woservice"] = JsonConvert.SerializeObject(WoService.Convert());
		}

		protected override async Task DataBind()
		{
			IsBinding = true;
			IsLoading = true;

			WorkOrder = await woTrRepository.GetByID(WorkOrderID);

			// For a new line no record is fetched; WoService stays as restored or picked, or null.
			if (woServiceID > 0)
			{
				Employees.Api.Models.WorkOrderService workOrderService = await woServiceRepository.GetById(woServiceID);

				// Unknown ID: the loading flags are cleared before the alert, then the screen
				// closes.
				if (workOrderService == null)
				{
					IsLoading = false;
					IsBinding = false;
					await userInteraction.AlertAsync(this["Service_not_found"]);
					Close(this);

					return;
				}
				else WoService = new WorkOrderServiceViewModel(workOrderService, workflowResolver);
			}

			// Publishing follows BindExtraData so the menu receives the work order after its flags
			// are applied to the line.
			await BindExtraData();

			// Publish the Menu to update the workorder fields
			Messenger.Publish(new WoMessage(this) { WorkOrder = WorkOrder });

			IsLoading = false;
			IsBinding = false;
		}

		protected override async Task BindExtraData()
		{
			if (WoService != null)
			{
				// Work-order-level flags are recopied because a line loaded from the server or the
				// bundle may carry older values.
				WoService.TenantIsTaxExempt = WorkOrder.TenantIsTaxExempt;
				WoService.IsCommonArea = WorkOrder.AreaIsCommon;
				WoService.RequestTypeIsBillable = WorkOrder.RequestTypeIsBillable;

				// Billable tenants must have a tenant id, check this to circumvent downstream errors
				// If the rule all billable tenants need tenant ids changes, remove this line
				WoService.IsBillable = WorkOrder.TenantID != 0 && WoService.IsBillable;
			}

			((WoMenuViewModel)MenuView).BindWorkOrder(WorkOrder);

			// Properties that hide services on mobile close the screen after the error; otherwise
			// the pending-invoice check runs and derived flags are refreshed.
			if (!WorkOrder.PropertyShowServicesOnMobile)
			{
				await DisplayErrorDialogAsync(this["NO_SERVICES_AT_PROPERTY"], "");
				Close(this);
			}
			else
			{
				CheckPendingInvoice();

				RaisePropertyChanges();
			}
		}

		/// <summary>
		/// Order matters: a null line stops with an error, and without dollar access the line saves
		/// unchecked. The common-area check always runs, then each configured rule except
		/// DifferentMarkupPct and DifferentTaxability. Each triggered check adds a message and
		/// writes the rule level onto the line; any message leads to one confirm dialog whose
		/// Proceed saves and whose MakeCorrection returns without saving.
		/// </summary>
		public async Task ApplyBillingRules()
		{
			if (WoService == null)
			{
				await DisplayErrorDialogAsync(this["NO_WOSERVICE_TO_SAVE"], "");

				return;
			}
			else if (!ShowDollarValues)
			{
				await Save();

				return;
			}

			List<string> errorMsgs = new List<string>();
			CheckCommonArea(errorMsgs);
			
			// With no rules configured, only the common-area check can produce a warning.
			if (AppGlobal.User.BillingRules != null && AppGlobal.User.BillingRules.Length > 0)
			{
				List<BillingRule> billingRules = AppGlobal.User.BillingRules
					.Where(x => x.Type != BillingRuleType.DifferentMarkupPct &&
								x.Type != BillingRuleType.DifferentTaxability)
					.ToList();

				billingRules.Each(x =>
				{
					switch (x.Type)
					{
						case BillingRuleType.DifferentBillable: CheckDifferentBillable(x, errorMsgs); break;
						case BillingRuleType.DifferentDollarValue: CheckDifferentCharges(x, errorMsgs); break;
						case BillingRuleType.NoCharges: CheckBillableWithNoCharges(x, errorMsgs); break;
						case BillingRuleType.NonBillableForRequestType: CheckBillableNonBillableRT(x, errorMsgs); break;
					}
				});
			}

			if (errorMsgs.Count == 0) await Save();
			else
			{
				string errorMsg = string.Empty;
				errorMsgs.Each(x => errorMsg += x + Environment.NewLine);

				bool result = await ConfirmAsync(errorMsg, this["Warning"], this["Proceed"], this["MakeCorrection"]);

				if (result) await Save();
			}
		}

		private void CheckDifferentBillable(BillingRule rule, List<string> errorMsgs)
		{
			// A Level of None switches the rule off; otherwise a billable flag differing from the
			// service's default triggers it.
			if (rule.Level != BillingRuleLevel.None &&
				WoService.IsBillable != WoService.Service.IsBillable)
			{
				WoService.DifferentBillable = rule.Level;

				errorMsgs.Add(this["DIFFERENT_BILLABLE_MSG"]);
			}
		}

		private void CheckDifferentCharges(BillingRule rule, List<string> errorMsgs)
		{
			// Admin differences count only when the line uses admin.
			if (rule.Level != BillingRuleLevel.None &&
				(WoService.DifferentLabourAmount || WoService.DifferentLabourTaxAmount
												 || WoService.DifferentMarkupAmount ||
												 WoService.DifferentMarkupTaxAmount || WoService.DifferentMaterialAmount ||
												 WoService.DifferentMaterialTaxAmount
					||
					(WoService.UsesAdmin && (WoService.DifferentAdminAmount || WoService.DifferentAdminTaxAmount))
				))
			{
				WoService.DifferentCharge = rule.Level;

				errorMsgs.Add(this["DIFFERENT_DOLLAR_AMOUNT_MSG"]);
			}
		}

		private void CheckBillableWithNoCharges(BillingRule rule, List<string> errorMsgs)
		{
			// Example: a billable line whose eight labour, markup, material and admin amounts and
			// taxes are all 0 triggers this warning.
			if (rule.Level != BillingRuleLevel.None && WoService.IsBillable && WoService.LabourAmount == 0
					&& WoService.LabourTaxAmount == 0 && WoService.MarkupAmount == 0 && WoService.MarkupTaxAmount == 0
					&& WoService.MaterialAmount == 0 && WoService.MaterialTaxAmount == 0
					&& WoService.AdminAmount == 0 && WoService.AdminTaxAmount == 0)
			{
				WoService.BillableNoCharge = rule.Level;

				errorMsgs.Add(this["ZERO_DOLLAR_BILLABLE_MSG"]);
			}
		}

		private void CheckBillableNonBillableRT(BillingRule rule, List<string> errorMsgs)
		{
			// Flags a billable line on a work order whose request type is not billable.
			if (rule.Level != BillingRuleLevel.None && WoService.IsBillable && !WoService.RequestTypeIsBillable)
			{
				WoService.BillableNonBillableRT = rule.Level;

				errorMsgs.Add(this["NON_BILLABLE_DOLLAR_VALUE_MSG"]);
			}
		}

		private void CheckCommonArea(List<string> errorMsgs)
		{
			// Needs no rule: a common-area line made non-billable although its service is billable
			// always warns.
			if (WoService.IsCommonArea && !WoService.IsBillable && WoService.Service.IsBillable)
			{
				errorMsgs.Add(this["COMMON_AREA_NON_BILLABLE_MSG"]);
			}
		}

		private async void OnConfirmInvoice()
		{
			IsLoading = true;

			// IsLoading is cleared before checking the result, so the error dialog shows without
			// the spinner.
			SaveResult res = await woTrRepository.SetInvoiceReceived(WorkOrder.ID);

			IsLoading = false;

			if (!res.IsValid)
			{
				string errorMsg = string.Empty;
				res.Errors.Each(x => errorMsg += x.Value + Environment.NewLine);
				await DisplayErrorDialogAsync(errorMsg, "");
			}
		}

		private void OnCancel()
		{
			Close(this);
		}

		/// <summary>
		/// IsLoading is reset on every path. A valid result closes the screen, while an invalid one
		/// lists the server errors one per line and keeps the screen open for corrections. An
		/// exception is logged with both IDs and its message shown.
		/// </summary>
		private async Task Save()
		{
			IsLoading = true;

			Employees.Api.Models.WorkOrderService workOrderService = WoService.Convert();

			try
			{
				SaveResult serverResult = await woTrRepository.SaveWos(workOrderService);

				IsLoading = false;

				if (!serverResult.IsValid)
				{
					string msg = string.Empty;
					serverResult.Errors.Each(x => msg += x.Value + Environment.NewLine);
					await DisplayErrorDialogAsync(msg, this["Error"]);
				}
				else
				{
					Close(this);
				}
			}
			catch (Exception ex)
			{
				IsLoading = false;
				Log.Error(ex, "Save Failed WosID={WosId} WoID={WorkOrderId}", WoService.ID, WorkOrderID);
				DisplayErrorDialog(ex.Message, this["Error"]);
			}
		}

		private async Task DeleteWos()
		{
			// Offline, the error is shown and the screen closes rather than staying on an
			// undeletable line.
			if (!AppGlobal.IsOnline())
			{
				await DisplayErrorDialogAsync(this["Unable_to_delete_Service_No_Internet"], "");

				Close(this);
				return;
			}

			// Only a saved line can be deleted; otherwise the command does nothing.
			if (WoService.ID > 0)
			{
				try
				{
					bool result = await userInteraction.ConfirmAsync(this["DELETE_SERVICE_MSG"], this["DELETE_SERVICE"],
						this["Delete"], this["CANCEL"]);
					if (result)
					{
						IsLoading = true;
						Employees.Api.Client.v2Models.SaveResult serverResult = await woServiceRepository.Delete(WoService.ID);
						IsLoading = false;

						// Success closes the screen; a failure with errors lists them and closes,
						// while a failure with no errors leaves the screen open with no message.
						if (serverResult.Success)
						{
							Close(this);
						}
						else
						{
							string errorMsg = string.Empty;
							if (serverResult.Errors != null && serverResult.Errors.Any())
							{
								serverResult.Errors.Each(x=>errorMsg += x.ErrorMessage + Environment.NewLine);

								await DisplayErrorDialogAsync(errorMsg, "");
								Close(this);
							}

						}
					}
				}
				catch (Exception ex)
				{
					IsLoading = false;
					Log.Error(ex, "DeleteWos Failed WosID={WosId} WoID={WorkOrderId}", WoService.ID, WorkOrderID);
					DisplayErrorDialog(ex.Message, this["Error"]);
				}
			}
		}

		/// <summary>
		/// Applies only to new lines on a work order pending invoice, after the view has loaded,
		/// and once. Accepting marks the invoice received through OnConfirmInvoice and keeps the
		/// screen open; declining closes it.
		/// </summary>
		private async void CheckPendingInvoice()
		{
			if (WorkOrder != null && WorkOrder.IsPendingInvoice && woServiceID <= 0 && !pendingWarningShown
				&& viewHasLoaded)
			{
				pendingWarningShown = true;

				bool decision = await userInteraction.ConfirmAsync(this["PENDING_INVOICE_MSG"], this["Warning"],
					this["InvoiceReceived"]);

				if (decision) OnConfirmInvoice(); else OnCancel();
			}
		}

		/// <summary>
		/// Selects index 0 on the work-order menu.
		/// </summary>
		public void SetMenuSelection()
		{
			((WoMenuViewModel)MenuView).SetSelection(0);
		}
	}
}
