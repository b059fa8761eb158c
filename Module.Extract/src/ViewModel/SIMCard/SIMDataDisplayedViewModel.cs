/*
 * Shows the contacts read from the phone's SIM card and hands the selection to the export step. On
 * arrival it looks up the device by the serial number stored in the shared SIM parameters. Unless
 * IsBack is set, it rebuilds a contact category and fills it on a background thread; it also
 * subscribes to disconnect events, which are removed on leaving. The To PC command copies the
 * selected items into TransferData, the dictionary the transmission page exports from, and opens
 * the transferring page.
 */
using Module.Base.Model.DataDisplayed;
using Module.Base.Model.DataDisplayed.Data;
using Module.Base.Model.Parameter;
using Module.Base.Utilities;
using Module.Base.ViewModel.CommonControl.DataDisplayed;
using Module.Extract.Model;
using Module.Extract.Service;
using Project.AndroidData.Connect;
using Project.Enums.Control;
using Project.Enums.Data;
using Service.Android.Connection;
using Service.Android.Device;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Utilities;
using Utilities.AppTool;
using Utilities.ThreadInvoke;
using Utilities.ThreadOperation;
using Core.Tracing.Enum;

namespace Module.Extract.ViewModel.SIMCard
{
    public class SIMDataDisplayedViewModel : DataDisplayedViewModel
    {
        private ExtractModuleParameter _extractParameter;
        private ISIMDataService _simDataService;

        /// <summary>
        /// Only the to-PC action is offered; the to-device and trash commands are left empty.
        /// </summary>
        public SIMDataDisplayedViewModel(ISIMDataService simDataService)
        {
            _simDataService = simDataService;
            DataDisplayedRegionName = "Extract_DataDisplayed_Sim";
            IsShowToPC = true;
            IsShowToDevice = false;
        }

        public override void OnCommandToDevice()
        {
        }

        public override void OnCommandToPC()
        {
            // When the registration check fails, nothing is cleared and no navigation happens.
            if (!CheckIsRegisted(PageType.SIMcardRecovery))
            {
                return;
            }
            // Earlier result records and transfer data are cleared so nothing from a previous
            // export is carried into this one.
            ResultDataManager.ClearRecord();
            _extractParameter.sIMParameter.TransferData.Clear();
            var simContactCategory = CategoryItems.FirstOrDefault(p => p.CategoryType == DataCategory.SIMContact);
            // Reads the selection from the first entry of CategoryItems, which is the contact
            // category LoadData adds; the cast expects GetSelectedItem to return a List<object>.
            _extractParameter.sIMParameter.TransferData.Add(DataCategory.SIMContacts, (List<object>)CategoryItems.First().GetSelectedItem());

            ModuleParameter.SubmitAction(Core.Tracing.Enum.EventAction.SDCard_Next, TrackingLableType.SDCard_Next_Click, new object[] { "Click" });
            RequestNavigate(RegionNames.ExtractSwitchFunction, NavigationName.DS_LaunchDevice_AutoTransferring);
        }

        public override void OnCommandToTrash()
        {
        }

        public override void OnNavigatedFrom(Prism.Regions.NavigationContext navigationContext)
        {
            base.OnNavigatedFrom(navigationContext);
            // Unsubscribing pairs with the subscription in OnNavigatedToNew, so a later disconnect
            // does not navigate away from a page that is no longer shown.
            AndroidConnect.Instance.DeviceDisconnectedEvent -= Instance_DeviceDisconnectedEvent;
        }

        public override void OnNavigatedToNew(Prism.Regions.NavigationContext navigationContext)
        {
            //设置埋点信息
            ModuleParameter.SubmitAction(Core.Tracing.Enum.EventAction.DS_Scan);

            //初始化一些信息
            _extractParameter = ModuleParameter as ExtractModuleParameter;
            // The device is resolved from the stored serial number; if it is not found, the
            // category name becomes null through the null-conditional access.
            _extractParameter._currentDevice = AndroidDeviceTool.Instance.GetDeviceFromSerialNumber(_extractParameter.sIMParameter.DeviceNumber);

            CategoryRoot.CategoryName = _extractParameter._currentDevice?.DeviceInfo.deviceName;

            //基础Model的数据初始化

            if (!_extractParameter.sIMParameter.IsBack)
            {
                // When IsBack is set, this block is skipped, so the loaded categories and
                // selection are kept and the SIM is not queried again.
                ResetProperty();
                LoadData();
            }
            AndroidConnect.Instance.DeviceDisconnectedEvent += Instance_DeviceDisconnectedEvent;
        }

        private void Instance_DeviceDisconnectedEvent(AdbDevice device)
        {
            var serialNumber = (ModuleParameter as ExtractModuleParameter).sIMParameter.DeviceNumber;
            // Only the recorded phone, matched without regard to case, sends the user back to the
            // connection page.
            if (device.SerialNumber.Equals(serialNumber,StringComparison.CurrentCultureIgnoreCase))
            {
                RequestNavigate(global::Module.Extract.Model.RegionNames.ExtractSwitchFunction, NavigationName.DisLaunchDevice_Connect_WithOutData);
            }
        }

        public override void OnGoBackEvent()
        {
            base.OnGoBackEvent();
            RequestNavigate(Model.RegionNames.ExtractSwitchFunction, NavigationName.DisLaunchDevice_Connect_WithOutData);
        }

        #region 加载数据

        /// <summary>
        /// 加载并对数据进行初始化
        /// </summary>
        private void LoadData()
        {
            // 加载联系人
            var itemContact = new DataCategoryBase(DataCategory.SIMContact, false, false)
            {
                Parent = CategoryRoot
            };
            // The category goes both into the tree under CategoryRoot and into the flat
            // CategoryItems list that OnCommandToPC reads.
            CategoryRoot.Child.Add(itemContact);
            CategoryItems.Add(itemContact);
            // The tracked phone, the one the export is made for.
            var deviceNumber = _extractParameter.sIMParameter.DeviceNumber;
            // deviceNumber is read into a local before the thread starts, so the query uses the
            // serial number held at load time.
            FunctionInvoke.InvokeByThread(() =>
            {
                // The query runs on a named worker thread; contacts get their parent, the count is
                // set, then loading ends and checking is enabled.
                var contactList = _simDataService.QueryContact(deviceNumber);
                //设置联系人的父级内容
                contactList.ForEach(p => p.Parent = itemContact);
                itemContact.Child.AddRange(contactList);
                itemContact.ItemCount = contactList.Count;
                itemContact.IsLoadingData = false;
                itemContact.IsCheckEnabled = true;
            }, "QuerySIMData", (error) =>
             {
                 // On failure the category stays empty; LoadDataFinished below still ends its
                 // loading state.
                 Trace.TraceError("Load contact from sim card error:" + error);
             }, (result) =>
             {
                 // UI completion work is moved onto the main thread.
                 FunctionInvoke.InvokeByMainThread(() =>
                 {
                     base.LoadDataFinished();
                 });
             });
        }

        #endregion 加载数据
    }
}
