/*
 * Builds an emergency notification from a chosen type, an optional template, and the sender,
 * channel, subject, message and response fields, then submits it through the communication
 * repository. The target property, building, area, tenant, contact flag and dispatch roles come
 * from a CommunicationCriteria that Init parses from navigation JSON and that is carried across
 * state restores in the bundle. Start fills both pickers with ID 0 placeholders and blanks the
 * form. Each resume fetches the real types, choosing a type fetches its templates, and choosing a
 * template either copies it into the form or clears the form. Submit packs the form and criteria
 * into a Communication and, on a valid result, closes this view and opens the completion view.
 */
using AS.Google.Analytics.Droid;
using Mellatra.Core.Infrastructure;
using Mellatra.Core.Repositories;
using Mellatra.Employees.Api.Models;
using Cirrious.CrossCore.Platform;
using Cirrious.MvvmCross.ViewModels;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Input;

namespace Mellatra.Core.ViewModels.Communication
{
    public class EmergencyMessageView : BaseViewModel
    {
        #region Properties

        public override string Title
        {
            get { return AppGlobal.Resources.GetString("SendNotificationStep2"); }
        }

        private readonly ICommunicationRepository communicationRepository;
        private readonly IAreaRepository areaRepository;

        public EmergencyMessageView(ICommunicationRepository commRepo, IAreaRepository areaRepo, ISystemServices systemServices)
            : base(systemServices)
        {
            communicationRepository = commRepo;
            areaRepository = areaRepo;
        }

        /// <summary>
        /// Default-constructed so the view still has criteria when Init receives nothing and no
        /// bundle was restored; it supplies the property ID used to filter templates and every
        /// location and recipient value sent on submit.
        /// </summary>
        private CommunicationCriteria criteria = new CommunicationCriteria();

        /// <summary>
        /// Expects the criteria serialized as JSON by the previous step; a null or empty string
        /// keeps the default criteria.
        /// </summary>
        public void Init(string nav)
        {
            if (!string.IsNullOrEmpty(nav))
                criteria = Newtonsoft.Json.JsonConvert.DeserializeObject<CommunicationCriteria>(nav);
        }

        protected override void ReloadFromBundle(IMvxBundle state)
        {
            base.ReloadFromBundle(state);

            // Restores the criteria written by SaveStateToBundle, replacing whatever Init
            // produced, so a recreated view submits to the same target.
            criteria = state.Read<CommunicationCriteria>();
        }

        public override void Start()
        {
            base.Start();

            // Placeholders keep the pickers bound to non-null lists until LoadNotificationTypes
            // replaces them on resume; the type placeholder has ID 0, which the
            // SelectedNotificationType setter refuses, so it can never become the selected type.
            NotificationTypes = new List<GenericListView> {
                new GenericListView { ID = 0, Name = ""}
            };

            MvxTrace.Warning("Loaded first notification type with id 0.");

            Templates = new List<GenericListView>() {
                new GenericListView { ID = 0, Name = AppGlobal.Resources.GetString("NoTemplateSelected")}
            };

            // Starts the form with empty text, all three channels switched on and the current
            // user's real name as sender.
            ResetTemplateFields();
        }

        protected override void SaveStateToBundle(IMvxBundle bundle)
        {
            base.SaveStateToBundle(bundle);

            bundle.Write(criteria);
        }

        public override void IsResumed()
        {
            // Runs on every resume, so returning to this view refetches the types and reselects
            // the first one; when that counts as a new selection, the templates reload as well.
            LoadNotificationTypes();
        }

        /// <summary>
        /// Most labels are upper-cased for display, while the three channel labels and ResetLabel
        /// return the resource text unchanged.
        /// </summary>
        public string NotificationLabel
        {
            get { return AppGlobal.Resources.GetString("Type").ToUpper(); }
        }

        public string TemplateLabel
        {
            get { return AppGlobal.Resources.GetString("Template").ToUpper(); }
        }

        public string SenderNameLabel
        {
            get { return AppGlobal.Resources.GetString("SenderName").ToUpper(); }
        }

        public string SenderPhoneLabel
        {
            get { return AppGlobal.Resources.GetString("SenderPhone").ToUpper(); }
        }

        public string SenderEmailLabel
        {
            get { return AppGlobal.Resources.GetString("SenderEmail").ToUpper(); }
        }

        public string DistributeLabel
        {
            get { return AppGlobal.Resources.GetString("DistributeVia").ToUpper(); }
        }

        public string EmailLabel
        {
            get { return AppGlobal.Resources.GetString("Email"); }
        }

        public string SmsLabel
        {
            get { return AppGlobal.Resources.GetString("SMS"); }
        }

        public string VoiceLabel
        {
            get { return AppGlobal.Resources.GetString("Voice"); }
        }

        public string SubjectLabel
        {
            get { return AppGlobal.Resources.GetString("Subject").ToUpper(); }
        }

        public string MessageLabel
        {
            get { return AppGlobal.Resources.GetString("Message").ToUpper(); }
        }

        public string Response1Label
        {
            get { return AppGlobal.Resources.GetString("Response1").ToUpper(); }
        }

        public string Response2Label
        {
            get { return AppGlobal.Resources.GetString("Response2").ToUpper(); }
        }

        public string Response3Label
        {
            get { return AppGlobal.Resources.GetString("Response3").ToUpper(); }
        }

        public string Response4Label
        {
            get { return AppGlobal.Resources.GetString("Response4").ToUpper(); }
        }

        public string Response5Label
        {
            get { return AppGlobal.Resources.GetString("Response5").ToUpper(); }
        }

        public string ResetLabel
        {
            get { return AppGlobal.Resources.GetString("RESET"); }
        }

        public string SubmitLabel
        {
            get { return AppGlobal.Resources.GetString("Send").ToUpper(); }
        }

        private List<GenericListView> notificationTypes;

        public List<GenericListView> NotificationTypes
        {
            get
            {
                return notificationTypes;
            }
            set
            {
                notificationTypes = value;

                RaisePropertyChanged(() => NotificationTypes);
            }
        }

        private GenericListView selectedNotificationType;

        public GenericListView SelectedNotificationType
        {
            get { return selectedNotificationType; }
            set
            {
                // Only a real, new type is stored: a repeat of the current type or any entry with
                // ID 0 is dropped. Storing one starts LoadTemplates, which rebuilds Templates for
                // that type and the criteria's property.
                if (selectedNotificationType == value || value.ID == 0)
                    return;

                selectedNotificationType = value;

                MvxTrace.Warning("New Selected notification type = " + value.ID);

                LoadTemplates();

                RaisePropertyChanged(() => SelectedNotificationType);
            }
        }

        private List<GenericListView> templates;

        public List<GenericListView> Templates
        {
            get { return templates; }
            set
            {
                templates = value;

                RaisePropertyChanged(() => Templates);
            }
        }

        private GenericListView selectedTemplateListView;

        public GenericListView SelectedTemplate
        {
            get { return selectedTemplateListView; }
            set
            {
                if (selectedTemplateListView == value)
                    return;

                selectedTemplateListView = value;

                // A positive ID fetches that template asynchronously and overwrites the form when
                // it arrives; the ID 0 entry blanks the form instead, so choosing it discards
                // anything already typed.
                if (selectedTemplateListView.ID > 0)
                    LoadTemplate();
                else
                    ResetTemplateFields();

                RaisePropertyChanged(() => SelectedTemplate);
            }
        }

        /// <summary>
        /// The three channel flags are read through their fields by CreateCommunication;
        /// ResetTemplateFields sets them all to true and a loaded template overwrites them.
        /// </summary>
        private bool isSms;

        public bool IsSms
        {
            get { return isSms; }
            set
            {
                isSms = value;
                RaisePropertyChanged(() => IsSms);
            }
        }

        private bool isEMail;

        public bool IsEmail
        {
            get { return isEMail; }
            set
            {
                isEMail = value;
                RaisePropertyChanged(() => IsEmail);
            }
        }

        private bool isVoice;

        public bool IsVoice
        {
            get { return isVoice; }
            set
            {
                isVoice = value;
                RaisePropertyChanged(() => IsVoice);
            }
        }

        private string senderName;

        public string SenderName
        {
            get { return senderName; }
            set
            {
                senderName = value;

                RaisePropertyChanged(() => SenderName);
            }
        }

        private string senderPhone;

        public string SenderPhone
        {
            get { return senderPhone; }
            set
            {
                senderPhone = value;

                RaisePropertyChanged(() => SenderPhone);
            }
        }

        private string senderEmail;

        public string SenderEmail
        {
            get { return senderEmail; }
            set
            {
                senderEmail = value;

                RaisePropertyChanged(() => SenderEmail);
            }
        }

        private string subject;

        public string Subject
        {
            get { return subject; }
            set
            {
                subject = value;

                RaisePropertyChanged(() => Subject);
            }
        }

        private string message;

        public string Message
        {
            get { return message; }
            set
            {
                message = value;

                RaisePropertyChanged(() => Message);
            }
        }

        private string response1;

        public string Response1
        {
            get { return response1; }
            set
            {
                response1 = value;

                RaisePropertyChanged(() => Response1);
            }
        }

        private string response2;

        public string Response2
        {
            get { return response2; }
            set
            {
                response2 = value;

                RaisePropertyChanged(() => Response2);
            }
        }

        private string response3;

        public string Response3
        {
            get { return response3; }
            set
            {
                response3 = value;

                RaisePropertyChanged(() => Response3);
            }
        }

        private string response4;

        public string Response4
        {
            get { return response4; }
            set
            {
                response4 = value;

                RaisePropertyChanged(() => Response4);
            }
        }

        private string response5;

        public string Response5
        {
            get { return response5; }
            set
            {
                response5 = value;

                RaisePropertyChanged(() => Response5);
            }
        }

        /// <summary>
        /// Last template fetched by LoadTemplate; it is only read while its values are copied into
        /// the form.
        /// </summary>
        private CommunicationTemplate template;

        #endregion Properties

        #region Commands

        /// <summary>
        /// Each read builds a new command bound to ResetAll.
        /// </summary>
        public ICommand Reset
        {
            get { return new MvxCommand(ResetAll); }
        }

        public ICommand Submit
        {
            get { return new MvxCommand(CreateCommunication); }
        }

        #endregion Commands

        #region Private methods

        void LoadNotificationTypes()
        {
            IsLoading = true;
            communicationRepository
                .GetTypes()
                .ContinueWith(x =>
                  {
                      // A faulted fetch leaves the current types and selection untouched, but the
                      // loading flag below is still cleared.
                      if (x != null && !x.IsFaulted)
                      {
                          NotificationTypes = x.Result.ToList();

                          // Goes through the setter, so an ID 0 first entry is ignored, while a
                          // new real type starts LoadTemplates.
                          SelectedNotificationType = NotificationTypes.First();
                          MvxTrace.Warning("New selected notification type = " + SelectedNotificationType.ID);
                      }
                      IsLoading = false;
                  }
                );
        }

        void LoadTemplates()
        {
            IsLoading = true;

            // Templates are filtered by both the chosen type and the property taken from the
            // criteria.
            communicationRepository
                .GetTemplates(new CommunicationTemplateQuery { TypeID = selectedNotificationType.ID, PropertyID = criteria.PropertyID })
                .ContinueWith(x =>
                {
                    if (x != null && !x.IsFaulted)
                    {
                        var templateList = x.Result.ToList();

                        // The ID 0 entry is put first so the list always offers a blank form;
                        // selecting it below goes through the SelectedTemplate setter, which
                        // clears the fields when it is a new selection.
                        templateList.Insert(0, new GenericListView { ID = 0, Name = AppGlobal.Resources.GetString("NoTemplateSelected") });

                        Templates = templateList;

                        // reset template to "default"
                        SelectedTemplate = Templates.First();
                    }
                    IsLoading = false;
                });
        }

        void LoadTemplate()
        {
            IsLoading = true;

            communicationRepository
                    .GetTemplateById(selectedTemplateListView.ID)
                    .ContinueWith(x =>
                     {
                         // A missing template is treated like a fault: the form keeps its current
                         // values.
                         if (x != null && !x.IsFaulted && x.Result != null)
                         {
                             template = x.Result;

                             Subject = template.Subject;
                             // new lines look different on ios
                             Message = template.Message.Replace("\r", "\n");
                             Response1 = template.Response1;
                             Response2 = template.Response2;
                             Response3 = template.Response3;
                             Response4 = template.Response4;
                             Response5 = template.Response5;

                             // The template also supplies the channel choice and sender details,
                             // replacing the defaults set by ResetTemplateFields.
                             IsSms = template.IsSms;
                             IsEmail = template.IsEmail;
                             IsVoice = template.IsVoice;
                             SenderEmail = template.SenderEmail;
                             SenderName = template.SenderName;
                             SenderPhone = template.SenderPhone;
                         }

                         IsLoading = false;
                     });
        }

        void ResetAll()
        {
            // The type setter ignores repeats and ID 0, so this may not reload templates, and the
            // template setter may do nothing either; ResetTemplateFields therefore runs afterwards
            // so the form is always blanked.
            SelectedNotificationType = NotificationTypes.First();
            SelectedTemplate = Templates.First();

            ResetTemplateFields();
        }

        void ResetTemplateFields() {
            Subject = string.Empty;
            Message = string.Empty;
            Response1 = string.Empty;
            Response2 = string.Empty;
            Response3 = string.Empty;
            Response4 = string.Empty;
            Response5 = string.Empty;

            IsSms = true;
            IsEmail = true;
            IsVoice = true;

            SenderEmail = String.Empty;
            // The sender name defaults to the signed-in user's real name rather than an empty
            // string.
            SenderName = AppGlobal.User.RealName;
            SenderPhone = string.Empty;
        }

        void CreateCommunication()
        {
            IsLoading = true;

            var areaId = criteria.AreaID;

            // The building's default area is sent as 0; e.g. AreaID 5 with a default area of 5 for
            // that building submits AreaID 0, while AreaID 6 is sent as 6.
            if (areaId == areaRepository.GetDefaultAreaIdByBuilding(criteria.BuildingID))
                areaId = 0;

            // Optional text fields are trimmed and become empty strings when null. The message is
            // trimmed at both ends and its newline characters become carriage returns, reversing
            // LoadTemplate's conversion, so "Line1\nLine2\n" is sent as "Line1\rLine2". IsTest is
            // always false and DateSent is the device's local time.
            var comm = new Mellatra.Employees.Api.Models.Communication()
                       {
                           SendToContacts = criteria.SendToContact,
                           AreaID = areaId,
                           BuildingID = criteria.BuildingID,
                           PropertyID = criteria.PropertyID,
                           TenantID = criteria.TenantID,
                           TypeID = SelectedNotificationType.ID,
                           IsEmail = isEMail,
                           IsSms = isSms,
                           IsVoice = isVoice,
                           IsTest = false,
                           Subject = Subject == null ? string.Empty : Subject.Trim(),
                           Message = Message.TrimStart().TrimEnd().Replace("\n", "\r"),
                           SenderEmail = SenderEmail == null ? string.Empty : SenderEmail.Trim(),
                           SenderName = SenderName == null ? string.Empty : SenderName.Trim(),
                           SenderPhone = SenderPhone == null ? string.Empty : SenderPhone.Trim(),
                           Response1 = Response1 == null ? string.Empty: Response1.Trim(),
                           Response2 = Response2 == null ? string.Empty: Response2.Trim(),
                           Response3 = Response3 == null ? string.Empty: Response3.Trim(),
                           Response4 = Response4 == null ? string.Empty: Response4.Trim(),
                           Response5 = Response5 == null ? string.Empty: Response5.Trim(),
                           DateSent = DateTime.Now,
                           RolesToDispatch = criteria.DispatchRoles
                       };

            MvxTrace.Warning("In save, notification type = " + SelectedNotificationType.ID);
            MvxTrace.Warning(String.Format("CreateComm: propertyId={0} buildingId={1} areaId={2}", criteria.PropertyID, criteria.BuildingID, areaId));

            communicationRepository
                .Create(comm)
                .ContinueWith(x =>
                {
                    // Cleared before the outcome is examined, so the flag is off whether the call
                    // failed, returned errors or succeeded.
                    IsLoading = false;

                    if (x.IsFaulted || x.IsCanceled)
                    {
                        // Shows the innermost exception message; a cancelled task has no
                        // exception, so its dialog gets an empty message.
                        DisplayErrorDialog(x.Exception != null ? x.Exception.GetBaseException().Message : string.Empty, this["Validation_Error"]);
                        return;
                    }

                    if (x.Result.IsValid)
                    {
                        // This view is closed before the completion view is shown, and an
                        // analytics event then records the creation together with the online
                        // state.
                        Close(this);

                        ShowViewModel<CreateCompleteView>();

                        GoogleAnalyticsTracker.GetInstance("UA-XXXXXXXX-X", 10)
                           .TrackEvent("Emergency Event", "Create Emergency", AppGlobal.IsOnline());
                    }
                    else
                    {
                        // An invalid result shows all of its errors in one dialog and leaves the
                        // form open for correction.
                        ShowError(x.Result.Errors);
                    }
                });
        }

        void ShowError(IDictionary<string, string> errors)
        {
            string msg = "";

            // Keys are ignored and each value is followed by a newline, so errors "Required" and
            // "Too long" appear on separate lines with a trailing newline.
            errors.Each(x => msg += x.Value + Environment.NewLine);

            DisplayErrorDialog(msg, this["Validation_Error"]);
        }

        #endregion Private methods
    }
}
