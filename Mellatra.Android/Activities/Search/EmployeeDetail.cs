/*
 * Activity that shows one employee's details, loaded by the ID passed in the "empId" intent extra,
 * which the employee directory list sets. DataBind requests the employee asynchronously. Its
 * callback sets the header name and builds three InfoPanels in order: general info, devices and
 * emergency contacts. Each panel is placed below the previous one by referring to its fixed Id, so
 * the panels form a vertical chain that starts under the screen title. DeviceInfo formats the
 * device values, and DeviceTypeString maps each device type to a localized label.
 */
using System.Collections.Generic;

using Android.App;
using Android.Content.PM;
using Mellatra.Core;
using Mellatra.Android.Activities.Controller;

namespace Mellatra.Android.Activities.Search
{
    #region Employee Detail
    [Activity(Label = "EmployeeDetail", ScreenOrientation = ScreenOrientation.Portrait)]
    public class EmployeeDetail : AbstractDirectoryDetail
    {
        protected override string HeaderTitle
        {
            get { return AppGlobal.Resources.GetString("Employees").ToUpper(); }
        }

        protected override string OfflineErrorMsg
        {
            get { return AppGlobal.Resources.GetString("no_internet_employee_detail_warning"); }
        }

        protected override void DataBind()
        {
            // Defaults to 0 when the extra is missing, so the lookup then runs with ID 0.
            int id = Intent.GetIntExtra("empId", 0);

            // ... data binding is done asynchronously
            UiHelper.DataBindAsync(this, Mellatra.Core.Data.Employees.GetByID(id), (employee) =>
            {
                // Trim drops the separating space when a name part is empty; for example, "" and
                // "Lee" give "Lee".
                topTitle.Text = (employee.FirstName + " " + employee.LastName).Trim();
                bottomTitle.Visibility = global::Android.Views.ViewStates.Gone;

                // The panels are created in the order of the Id chain, because each later panel
                // lays itself out below the Id of the one built before it.
                SetupGeneralInfoPanel(employee);
                SetupDevicePanel(employee);
                SetupEmergencyInfoPanel(employee);
            });
        }

        /// <summary>
        /// The role goes through Enum.Parse by name, so its string form must name an EmployeeRole
        /// member or the parse throws.
        /// </summary>
        private void SetupGeneralInfoPanel(Mellatra.Employees.Api.Models.Employee emp)
        {
            // Each tuple holds a label identifier, the label text, a value identifier and the
            // value text. LinkifyIndex lists the zero-based positions in infoList whose values are
            // linkified; here index 1 is the phone number.
            InfoPanel panelGeneralInfo = new InfoPanel(this)
            {
                ShowTopTitle = false,
                ShowBottomTitle = false,
                LayoutBelowResource = Resource.Id.screenTitle,
                Id = 100000,
                infoList = new List<System.Tuple<string, string, string, string>>()
                {
                    new System.Tuple<string,string,string,string>("RoleLabel", AppGlobal.Resources.GetString("Role"), // first info (textview)
                        "RoleInfo", AppGlobal.Resources.GetString(((Mellatra.Employees.Api.Models.EmployeeRole) System.Enum.Parse(typeof(Mellatra.Employees.Api.Models.EmployeeRole), emp.Role.ToString()))
                            )),
                    new System.Tuple<string,string,string,string>("PhoneLabel", AppGlobal.Resources.GetString("Phone"), // second info (textview)
                        "PhoneInfo", emp.Phone),
                },
                LinkifyIndex = new List<int>() { 1 }
            };

            AddInfoPanel(panelGeneralInfo);
        }

        private void SetupDevicePanel(Mellatra.Employees.Api.Models.Employee emp)
        {
            // Sits below panel 100000 and takes Id 100001, which the emergency panel then anchors
            // to; both device values are linkified.
            InfoPanel panelDevices = new InfoPanel(this)
            {
                TopTitle = AppGlobal.Resources.GetString("Devices").ToUpper(),
                TopTitleContentDescription = "DevicesLabel",
                ShowBottomTitle = false,
                LayoutBelowResource = 100000,
                Id = 100001,
                infoList = new List<System.Tuple<string, string, string, string>>()
                {
                    new System.Tuple<string,string,string,string>("TRDeviceLabel", AppGlobal.Resources.GetString("TR"), // first info (textview)
                        "TRDeviceInfo", DeviceInfo(emp.TrDeviceAddress, emp.TrDeviceType)),
                    new System.Tuple<string,string,string,string>("PMDeviceLabel", AppGlobal.Resources.GetString("PM"), // second info (textview)
                        "PMDeviceInfo", DeviceInfo(emp.PmDeviceAddress, emp.PmDeviceType)),
                },
                LinkifyIndex = new List<int>() { 0, 1 } // linkify only the device values
            };

            AddInfoPanel(panelDevices);
        }

        private void SetupEmergencyInfoPanel(Mellatra.Employees.Api.Models.Employee emp)
        {
            // Last in the chain (Id 100002, placed below 100001); all four emergency values are
            // linkified.
            InfoPanel panelEmergency = new InfoPanel(this)
            {
                TopTitle = AppGlobal.Resources.GetString("EMERGENCY_CONTACT_INFO"),
                TopTitleContentDescription = "EmergencyContactInfoLabel",
                ShowBottomTitle = false,
                LayoutBelowResource = 100001,
                Id = 100002,
                infoList = new List<System.Tuple<string, string, string, string>>()
                {
                    new System.Tuple<string,string,string,string>("EmergencyEmailLabel", AppGlobal.Resources.GetString("Email"), // first info (textview)
                        "EmergencyEmailInfo", emp.EmergencyEmail),
                    new System.Tuple<string,string,string,string>("EmergencyPhone1Label", AppGlobal.Resources.GetString("Phone_one"), // second info (textview)
                        "EmergencyPhone1Info", emp.EmergencyPhone1),
                    new System.Tuple<string,string,string,string>("EmergencyPhone2Label", AppGlobal.Resources.GetString("Phone_two"),
                        "EmergencyPhone2Info", emp.EmergencyPhone2),
                    new System.Tuple<string,string,string,string>("EmergencySmsLabel", AppGlobal.Resources.GetString("SMS"),
                        "EmergencySmsInfo", emp.EmergencySms),
                },
                LinkifyIndex = new List<int>() { 0, 1, 2, 3 } // linkify all values
            };

            AddInfoPanel(panelEmergency);
        }

        /// <summary>
        /// Formats the address followed by the type label in parentheses: an address with Printer
        /// gives the address, then " (", the printer label and ")". A null address concatenates as
        /// empty text.
        /// </summary>
        private string DeviceInfo(string deviceAddress, Mellatra.Employees.Api.Models.DeviceType deviceType)
        {
            return deviceAddress + " (" + DeviceTypeString(deviceType) + ")";
        }

        private string DeviceTypeString(Mellatra.Employees.Api.Models.DeviceType deviceType)
        {
            // Any DeviceType not listed here, including an unnamed numeric value, falls through to
            // the localized None label.
            switch (deviceType)
            {
                case Mellatra.Employees.Api.Models.DeviceType.SmartPhoneOrGateway:
                    return AppGlobal.Resources.GetString("Email");

                case Mellatra.Employees.Api.Models.DeviceType.RimEmail:
                    return AppGlobal.Resources.GetString("device_type_short_email");

                case Mellatra.Employees.Api.Models.DeviceType.RimAttachments:
                    return AppGlobal.Resources.GetString("device_type_rim_attachment");

                case Mellatra.Employees.Api.Models.DeviceType.RimData:
                    return AppGlobal.Resources.GetString("device_type_rim_data");

                case Mellatra.Employees.Api.Models.DeviceType.MobileIndirect:
                    return AppGlobal.Resources.GetString("device_type_mobile");

                case Mellatra.Employees.Api.Models.DeviceType.Other:
                    return AppGlobal.Resources.GetString("device_type_other");

                case Mellatra.Employees.Api.Models.DeviceType.Printer:
                    return AppGlobal.Resources.GetString("device_type_printer");

                default:
                    return AppGlobal.Resources.GetString("None");
            }
        }
    }
    #endregion
}
