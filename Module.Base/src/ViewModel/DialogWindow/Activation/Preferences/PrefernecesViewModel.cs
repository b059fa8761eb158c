/*
 * Dialog view model that lists the user's activation orders and the features each one unlocks.
 * Opening the dialog calls LoadData, which runs LoadInfomation on a background thread. LoadOrder
 * reads orders from IRegisterService and groups them by OrderID into OrderModel entries holding
 * FeatureModel rows. It returns the raw records to LoadFeature, which builds a fixed list of
 * default features and fills in those covered by non-expired products. LoadFeature then publishes
 * a FeatureActivatedEvent. Bound collections are changed through
 * FunctionInvoke.InvokeByMainThread. Feature refresh callbacks and order sign-out both call
 * LoadData again, which clears and rebuilds both lists.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Services.Dialogs;
using Project.Events;
using Service.DllResSvrLibrary;
using Service.DllResSvrLibrary.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using Utilities;
using Utilities.Extensions;
using Module.Base.Activity.Utilities;
using CommonServiceLocator;
using Utilities.ThreadInvoke;
using Utilities.EncryptAndDecrypt;
using Module.Base.Model.Activation.Preferences;
using System.Diagnostics;
using System.Collections.ObjectModel;

namespace Module.Base.ViewModel.DialogWindow.Activation.Preferences
{
    /// <summary>
    /// Backs the preferences dialog with two bound lists, Features (the per-feature view) and
    /// Orders (the per-order view), plus a tab title in SwitchTip.
    /// </summary>
    public class PrefernecesViewModel : DialogWindowBase
    {
        /// <summary>
        /// Set true when a load starts and cleared by the completion callback of the background
        /// load, or after a sign-out request returns.
        /// </summary>
        private bool isLoading;
        /// <summary>
        /// 是否正在加载
        /// </summary>
        public bool IsLoading
        {
            get { return isLoading; }
            set
            {
                SetProperty(ref isLoading, value);
            }
        }

        /// <summary>
        /// Title text for the current tab; OnSwitch changes it, and LoadData resets it to the
        /// user-tab title.
        /// </summary>
        private string _SwitchTip;

        public string SwitchTip
        {
            get { return _SwitchTip; }
            set { SetProperty(ref _SwitchTip, value); }
        }



        /// <summary>
        /// 列表滚动改变事件
        /// </summary>
        public DelegateCommand CommandScrollChanged { get; set; }

        /// <summary>
        /// 切换命令
        /// </summary>
        public DelegateCommand<object> SwitchCommand { get; set; }

        /// <summary>
        /// 服务列表
        /// </summary>
        public ObservableCollection<FeatureModel> Features { get; set; }

        /// <summary>
        /// 订单列表
        /// </summary>
        public ObservableCollection<OrderModel> Orders { get; set; }

        /// <summary>
        /// Both collections are created once here and later only cleared and refilled, so existing
        /// bindings stay attached.
        /// </summary>
        public PrefernecesViewModel()
        {
            Features = new ObservableCollection<FeatureModel>();
            Orders = new ObservableCollection<OrderModel>();
            CommandScrollChanged = new DelegateCommand(OnCommandScrollChanged);
            SwitchCommand = new DelegateCommand<object>(OnSwitch);
        }

        /// <summary>
        /// The parameter "C1" selects the user-tab title; any other value selects the orders title.
        /// </summary>
        private void OnSwitch(object obj)
        {
            if (obj.ToString() == "C1")
            {
                SwitchTip = GetResourceValue("DroidKit_User_SwitchActiva_Title");
            }
            else
            {
                SwitchTip = GetResourceValue("DroidKit_Orders_SwitchActiva_Title");
            }
        }

        /// <summary>
        /// Loads data after the base class has handled the dialog parameters.
        /// </summary>
        public override void DialogOpened(IDialogParameters parameters)
        {
            base.DialogOpened(parameters);
            LoadData();
        }

        /// <summary>
        /// Each call resets the tab title and rebuilds everything from the service. It is also the
        /// refresh path used by feature callbacks and sign-out.
        /// </summary>
        private void LoadData()
        {
            SwitchTip = GetResourceValue("DroidKit_User_SwitchActiva_Title");

            IsLoading = true;

            // The work runs on a thread named "Request_Order_Thread"; the last lambda clears
            // IsLoading when it finishes.
            FunctionInvoke.InvokeByThread(() => {
                LoadInfomation();
            }, "Request_Order_Thread", null, (final) => {
                
                IsLoading = false;
            });
        }

        private void OnCommandScrollChanged()
        {
            // Closes the popup of every order whenever the list scrolls.
            Orders.ToList().ForEach(p=> p.IsPopupOpen = false);
        }

        /// <summary>
        /// LoadOrder must run first because LoadFeature relates products to orders using the
        /// records it returns.
        /// </summary>
        private void LoadInfomation()
        {
            var OrderList = LoadOrder();
            LoadFeature(OrderList);
        }

        private List<Service.DllResSvrLibrary.Model.OrderInfomation> LoadOrder()
        {
            // Orders is bound to the view, so it is cleared on the main thread even though this
            // method runs on a worker thread.
            FunctionInvoke.InvokeByMainThread(() => {
                this.Orders.Clear();
            });
            var service = ServiceLocator.Current.GetInstance<IRegisterService>();
            bool istoolkit = false;
            var allorder = service.GetAllOrderInfo();
            var allproduct = service.GetAllProduct();
            // The query is deferred and runs in the foreach below, after the fullToolkit record
            // has been moved to the end of allorder. GroupBy keeps groups in the order each key
            // first appears and keeps records within a group in list order.
            var orderList = from j in allorder
                            group j by j.OrderID into p
                            select p.ToList();
            // Only the first record whose LimitFeature exactly equals the fullToolkit name is
            // moved to the end. The reordered list is also what this method returns.
            var lastModel = allorder.FirstOrDefault(j => j.LimitFeature == FeatureEnun.fullToolkit.ToString());
            if (lastModel != null)
            {
                allorder.Remove(lastModel);
                allorder.Add(lastModel);
            }
            foreach (var item in orderList)
            {
                // Order-level fields come from the group's first record; OrderID and Email are
                // stored encrypted and decrypted here for display.
                OrderModel orderModel = new OrderModel
                {
                    ProductionID = item.FirstOrDefault().ProductID,
                    OrderID = item.FirstOrDefault().OrderID.AESDecrypt(),
                    Email = item.FirstOrDefault().Email.AESDecrypt(),
                };
                // Each order gets its own sign-out command; OnSignOut expects the OrderModel
                // itself as the command parameter.
                orderModel.SignOutCommand = new DelegateCommand<object>(OnSignOut);
                foreach (var ordersitem in item)
                {
                    // The status text combines the used limit, bind limit, bound device count (0
                    // when userDevice is null) and already-bound count.
                    string limitstr = FeatureNameTool.GetStatus(ordersitem.Max_used_Limited, ordersitem.Max_Bind_Limited, ordersitem.userDevice == null ? 0 : ordersitem.userDevice.Count, ordersitem.alreadyBindCount);

                    // Records are handled by LimitFeature, ignoring case: "feature", fullToolkit
                    // and "Toolkit". A record with any other value adds no row.
                    if (ordersitem.LimitFeature.EqualsIgnoreCase(FeatureEnun.feature.ToString()))
                    {
                        orderModel.IsFeatrue = true;
                        string name1 = FeatureNameTool.GetName(ordersitem.Features.FirstOrDefault(),FeatureEnun.feature,ref istoolkit);
                        FeatureModel feature1 = new FeatureModel();
                        feature1.orderID = ordersitem.OrderID;
                        feature1.NameCode = ordersitem.Features.FirstOrDefault();
                        feature1.email = ordersitem.Email;
                        // Shown as locked only when no code has been bound and the record has no
                        // error.
                        feature1.LockVisibility = !ordersitem.hadBindCode && string.IsNullOrEmpty(ordersitem.error);
                        feature1.ProductID = ordersitem.ProductID;
                        // The time text is chosen in this order: an "expire" error gives the
                        // expired text, an empty OverTime gives the forever text, a parsable
                        // OverTime is shown as yyyy-MM-dd, and anything else shows "--".
                        if ("expire".Equals(ordersitem.error))
                        {
                            feature1.Time = GetResourceValue("Activate_Expired"); 
                        }
                        else
                        {
                            if (string.IsNullOrEmpty(ordersitem.OverTime))
                            {
                                feature1.Time = GetResourceValue("DroidKit_User_Forever");
                            }
                            else
                            {
                                DateTime time = DateTime.Now;
                                if (DateTime.TryParse(ordersitem.OverTime, out time))
                                {
                                    feature1.Time = time.ToString("yyyy-MM-dd");
                                }
                                else
                                {
                                    feature1.Time = "--";
                                }
                            }
                        }

                        feature1.DetailLimited = limitstr;
                        feature1.Name = name1;
                        // Only locked rows get a refresh hook; raising RefreshView with true
                        // reloads the whole dialog.
                        if (feature1.LockVisibility)
                        {
                            feature1.RefreshView += (s) => {
                                if (s)
                                {
                                    LoadData();
                                }
                            };
                        }
                        // A row is added only when GetName produced a name for the feature code.
                        if (!string.IsNullOrEmpty(feature1.Name))
                        {
                            orderModel.Features.Add(feature1);
                        }
                    }
                    else if (ordersitem.LimitFeature.EqualsIgnoreCase(FeatureEnun.fullToolkit.ToString()))
                    {
                        orderModel.IsFullOrder = true;
                        // The full-toolkit row is named from an empty code with the fullToolkit
                        // kind, not from one of its features.
                        string name = FeatureNameTool.GetName("",FeatureEnun.fullToolkit, ref istoolkit);
                        FeatureModel feature = new FeatureModel();
                        if (!ordersitem.hadBindCode)
                        {
                            feature.RefreshView += (s) => {
                                if (s)
                                {
                                    LoadData();
                                }
                            };
                        }
                        feature.Name = name;
                        feature.orderID = ordersitem.OrderID;
                        feature.email = ordersitem.Email;
                        feature.ProductID = ordersitem.ProductID;
                        feature.IsToolkit = true;
                        feature.FeatureList = new List<string>();
                        // For each feature code, the row's Time, LockVisibility, DetailLimited and
                        // NameCode are overwritten, so they end with the last code's values. Only
                        // FeatureList accumulates names, and it skips empty ones.
                        ordersitem.Features.ForEach(
                            i =>
                            {
                                string featurename = FeatureNameTool.GetName(i, FeatureEnun.feature, ref istoolkit);
                                if ("expire".Equals(ordersitem.error))
                                {
                                    feature.Time = GetResourceValue("Activate_Expired");
                                }
                                else
                                {
                                    if (string.IsNullOrEmpty(ordersitem.OverTime))
                                    {
                                        feature.Time = GetResourceValue("DroidKit_User_Forever");
                                    }
                                    else
                                    {
                                        // Here the date text is the first ten characters of
                                        // OverTime, taken as they are rather than parsed.
                                        feature.Time = ordersitem.OverTime?.Substring(0, 10);
                                    }
                                }
                                feature.LockVisibility = !ordersitem.hadBindCode && string.IsNullOrEmpty(ordersitem.error);
                                feature.DetailLimited = limitstr;
                                feature.NameCode = i;
                                if (!string.IsNullOrEmpty(featurename))
                                {
                                    feature.FeatureList.Add(featurename);
                                }
                            }
                            );
                        if (!string.IsNullOrEmpty(feature.Name))
                        {
                            orderModel.Features.Add(feature);
                        }
                    }
                    else if (ordersitem.LimitFeature.EqualsIgnoreCase("Toolkit"))
                    {
                        // The "Toolkit" row takes its name from resource "DroidKip_35_All". Unlike
                        // the fullToolkit row, it sets no orderID or email and adds feature names
                        // even when they are empty.
                        string name = GetResourceValue("DroidKip_35_All");
                        FeatureModel feature = new FeatureModel();
                        feature.IsToolkit = true;
                        if (!ordersitem.hadBindCode)
                        {
                            feature.RefreshView += (s) => {
                                if (s)
                                {
                                    LoadData();
                                }
                            };
                        }
                        feature.ProductID = ordersitem.ProductID;
                        
                        feature.Name = name;
                        feature.FeatureList = new List<string>();
                        ordersitem.Features.ForEach(
                            i =>
                            {
                                string featurename = FeatureNameTool.GetName(i, FeatureEnun.feature, ref istoolkit);
                                if ("expire".Equals(ordersitem.error))
                                {
                                    feature.Time = GetResourceValue("Activate_Expired");
                                }
                                else
                                {
                                    if (string.IsNullOrEmpty(ordersitem.OverTime))
                                    {
                                        feature.Time = GetResourceValue("DroidKit_User_Forever");
                                    }
                                    else
                                    {
                                        DateTime time = DateTime.Now;
                                        if (DateTime.TryParse(ordersitem.OverTime, out time))
                                        {
                                            feature.Time = time.ToString("yyyy-MM-dd");
                                        }
                                        else
                                        {
                                            feature.Time = "--";
                                        }
                                    }
                                }
                                feature.LockVisibility = !ordersitem.hadBindCode && string.IsNullOrEmpty(ordersitem.error);
                                feature.DetailLimited = limitstr;
                                feature.NameCode = i;
                                feature.FeatureList.Add(featurename);

                            }
                         );
                        if (!string.IsNullOrEmpty(feature.Name))
                        {
                            orderModel.Features.Add(feature);
                        }
                    }
                    // istoolkit is declared once for the whole method and changes only through
                    // GetName's ref parameter. Each order therefore gets whatever value the latest
                    // GetName call left, which may come from an earlier order.
                    orderModel.IsPopupOpen = istoolkit;
                }
                // Each order is added on the main thread as soon as it is built.
                FunctionInvoke.InvokeByMainThread(() =>
                {
                    Orders.Add(orderModel);
                });
            }


            // The last order is marked as the last item and as a full order, whatever its
            // contents.
            if (this.Orders.Any())
            {
                this.Orders.Last().IsLastItem = true;
                this.Orders.Last().IsFullOrder = true;
            }
            // Returns the ungrouped records, with the fullToolkit record moved to the end.
            return allorder;
        }

        private void LoadFeature(List<Service.DllResSvrLibrary.Model.OrderInfomation> orderList)
        {
            // Features is bound to the view, so it is cleared on the main thread.
            FunctionInvoke.InvokeByMainThread(() =>{ this.Features.Clear(); });
          
            bool istoolkit = false;
            var service = ServiceLocator.Current.GetInstance<IRegisterService>();
            //默认服务
            FunctionInvoke.InvokeByMainThread(() =>
            {
                // Adds eight placeholder rows in a fixed order, all showing "--". Order products
                // below fill in the row whose NameCode matches.
                this.Features.Add(GetDefault("35-004"));
                this.Features.Add(GetDefault("35-005"));
                this.Features.Add(GetDefault("35-008"));
                this.Features.Add(GetDefault("35-001"));
                this.Features.Add(GetDefault("35-003"));
                this.Features.Add(GetDefault("35-002"));
                this.Features.Add(GetDefault("35-006"));
                this.Features.Add(GetDefault("35-007"));
            });
            var allProduct = service.GetAllProduct();
            FeatureActivatedInfo info = new FeatureActivatedInfo();
            //订单服务
            foreach (CurrentExpiredFeature product in allProduct)
            {
                // Products whose LimitStr is "expire" are skipped, so their placeholder keeps its
                // "--" values.
                if (!"expire".Equals(product.LimitStr))
                {
                    // Collects the order records that list this product's feature code.
                    var orderRelation = orderList.Where(j => j.Features.Contains(product.FeatureName)).ToList();
                    if (orderRelation.Any())
                    {
                        // Looks the placeholder up by feature code; only the eight default codes
                        // have rows to fill.
                        var itemmodel = Features.FirstOrDefault(t => t.NameCode == product.FeatureName);
                        itemmodel.Order = new OrderModel
                        {
                            OrderID = product.OrderID.AESDecrypt(),
                        };
                        // A filled row reloads the dialog when RefreshView is raised with true.
                        itemmodel.RefreshView += (s) =>
                        {
                            if (s)
                            {
                                LoadData();
                            }
                        };
                        itemmodel.orderID = product.OrderID.AESDecrypt();
                        itemmodel.ProductID = product.ProductID;
                        itemmodel.NameCode = product.FeatureName;
                        itemmodel.Name = FeatureNameTool.GetName(product.FeatureName, FeatureEnun.feature, ref istoolkit);
                        // The record with this product's ProductID supplies the status limits; the
                        // same lookup is repeated below with First to read its error.
                        var current = orderRelation.FirstOrDefault(j => j.ProductID == product.ProductID);
                        itemmodel.DetailLimited = FeatureNameTool.GetStatus(current.Max_used_Limited, current.Max_Bind_Limited, current.userDevice == null ? 0 : current.userDevice.Count, current.alreadyBindCount);
                        OrderInfomation orderInfomation = orderRelation.First(j => j.ProductID == product.ProductID);
                        //如果已过期
                        if ("expire".Equals(orderInfomation.error))
                        {
                            itemmodel.Time = GetResourceValue("Activate_Expired");
                        }
                        else if (product.ExpiredTime == "-1" || string.IsNullOrEmpty(product.ExpiredTime)) //永久
                        {
                            itemmodel.Time = GetResourceValue("DroidKit_User_Forever");
                        }
                        else
                        {
                            DateTime time = new DateTime();
                            if (DateTime.TryParse(product.ExpiredTime, out time))
                            {
                                itemmodel.Time = time.ToString("yyyy-MM-dd");
                            }
                            else
                            {
                                itemmodel.Time = "--";
                            }
                        }

                        // Set when another product among the related records carries this feature
                        // and already has a bound code.
                        itemmodel.isExistOther = orderRelation.Any(j => j.ProductID != product.ProductID && j.hadBindCode);
                        // Only products with an empty LimitStr are reported in the activation
                        // event.
                        if (string.IsNullOrEmpty(product.LimitStr))//无限制的才加入新解锁的服务列表
                        {
                            info.Features.Add(product.FeatureName);
                        }

                    }
                }
            }
            // Published once per load, even when no feature was added to info.
            CommonServiceLocator.ServiceLocator.Current.GetInstance<IEventAggregator>().GetEvent<FeatureActivatedEvent>().Publish(info);
            if (this.Features.Any())
            {
                // Marks the final default row so the view can treat the last item differently.
                this.Features.Last().IsLastItem = true;
            }
        }

        /// <summary>
        /// 获取默认提示服务
        /// </summary>
        /// <param name="featureName"></param>
        /// <returns></returns>
        private FeatureModel GetDefault(string featureName)
        {
            // The istoolkit result from GetName is not needed for placeholders and is discarded.
            bool istoolkit = false;
            FeatureModel model = new FeatureModel
            {
                NameCode = featureName,
                Name = FeatureNameTool.GetName(featureName, FeatureEnun.feature, ref istoolkit),
                Order = new OrderModel { OrderID = "--" },
                DetailLimited = "--",
                Time = "--",
                isExistOther = false
            };
            return model;
        }

        /// <summary>
        /// Asks for confirmation, showing the decrypted order ID in the tip. On confirm, it removes
        /// the order on a background thread and then handles the result on the main thread.
        /// </summary>
        private void OnSignOut(object obj)
        {
            var orderModel = obj as OrderModel;
            bool isConfirm = OpenConfirmationWindow(
                GetResourceValue("Order_Setting_Sign_Out_Alert_Tip").Format(orderModel.OrderID),
                GetResourceValue("Order_Setting_Sign_Out_Alert_Title"),
                Project.Enums.Control.ConfirmWindow.ConfirmWindowButtonType.OK_Cancel
                );
            if (isConfirm)//确认
            {
                FunctionInvoke.InvokeByThread(() =>
                {
                    IRegisterService httpResquest = ServiceLocator.Current.GetInstance<IRegisterService>();
                    IsLoading = true;
                    // A count above zero means at least one record was removed and counts as
                    // success.
                    int count = httpResquest.RemoveOrderInfo(orderModel.OrderID);//退出订单
                    FunctionInvoke.InvokeByMainThread(() =>
                    {
                        IsLoading = false;
                        if (count > 0)//成功退出
                        {
                            // Re-reads the stored orders after removal. For each feature of the
                            // signed-out order, every remaining record that lists that code and
                            // has a bound code gets AddRemoveFeature called with its product ID
                            // and the code.
                            var Dborder = httpResquest.GetAllOrderInfo();
                            orderModel.Features.ForEach(i => {
                                foreach (var item in Dborder)
                                {
                                    if (item.Features.Contains(i.NameCode) && item.hadBindCode)
                                    {
                                        httpResquest.AddRemoveFeature(item.ProductID, i.NameCode);
                                    }
                                }
                            });
                            
                        }
                        Trace.TraceInformation(string.Format("Delete Order Result:{0}", count>0));
                        // Reloads after every confirmed sign-out, whether removal succeeded or
                        // not.
                        LoadData();
                    });
                });
            }
        }

    }
}
