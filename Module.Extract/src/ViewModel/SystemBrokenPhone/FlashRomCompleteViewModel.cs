/*
 * Shows the result of flashing, success or failure, based on IsTransferSuccess, and handles what
 * follows the left button. The left button stores the checked top-level categories in a new
 * ExtendParameter. It then waits on a worker thread for an Android device before choosing
 * ReConnectDevice or UnconnectView on the main thread. retryCount limits that wait and is reset on
 * each visit.
 */
using Module.Base.Model.DataDisplayed;
using Module.Base.Model.Parameter;
using Module.Base.Model.Parameter.Navigate;
using Module.Base.Utilities;
using Module.Base.View.Animation;
using Module.Base.ViewModel.Complete;
using Module.Extract.Model;
using Prism.Regions;
using Project.Enums.Control;
using Core.Tracing.Enum;
using Service.Android.Connection;
using System.Linq;
using Utilities.ThreadInvoke;
using System.Collections.Generic;

namespace Module.Extract.ViewModel.SystemBrokenPhone
{
    public class FlashRomCompleteViewModel : CompletedBaseViewModel
    {
        /// <summary>
        /// Attempts left for finding a device. Five tries with a 10 second pause each give a wait
        /// of up to about 50 seconds.
        /// </summary>
        int retryCount = 5;

        public override void OnCommandLeftButton()
        {
            AddNavigateParameter(NavigationParameter.IsHomeToUnConnectView, null);
            // Only direct children of CategoryRoot whose IsChecked is true are taken; a null
            // IsChecked counts as unchecked.
            var selectCategorys = (ModuleParameter as ExtractModuleParameter).phoneParameter.CategoryRoot.Child.Where(t => t.IsChecked == true).ToList();
            List<DataCategoryBase> selectList = new List<DataCategoryBase>();
            selectCategorys.ForEach((t) =>
            {
                // Each entry is rebuilt from the item type alone rather than reusing the category
                // object.
                selectList.Add(new DataCategoryBase(t.ItemType, false));
            });

            ModuleParameter.ExtendParameter = new ExtendParameter();

            ModuleParameter.ExtendParameter.SelectedCategorys = selectList;

            ModuleParameter.ExtendParameter.IsFromExtractModule = true;


            //埋点
            ModuleParameter.SubmitAction(EventAction.Complete, TrackingLableType.Complete_Close, "Click",
                (ModuleParameter as ExtractModuleParameter).SelectedTypeString);
            LeftLoading = true;
            FunctionInvoke.InvokeByThread(
                () =>
                {
                    // The device check runs before each try, so a device that is already present
                    // skips the wait entirely. After the last try the 10 second pause still runs
                    // before the final check.
                    while (!AndroidConnect.Instance.IsHasDevice && retryCount > 0)
                    {
                        retryCount--;
                        AndroidConnect.Instance.GetFirstConnectDevice();
                        System.Threading.Thread.Sleep(10 * 1000);
                    }
                },
                "Wait_Flash_Connected_Thread",
                error =>
                {
                },
                r =>
                {
                    FunctionInvoke.InvokeByMainThread(
                        () =>
                        {
                            // The page is chosen from IsHasDevice as it stands after the loop, not
                            // from the remaining retry count.
                            LeftLoading = false;
                            //加载动画结束之后，跳转view
                            if (AndroidConnect.Instance.IsHasDevice)
                            {
                                RequestNavigate(RegionNames.ExtractSwitchFunction, NavigationName.ReConnectDevice);
                            }
                            else
                            {
                                // This flag is set only on the path where no device was found,
                                // before the unconnected page is shown.
                                ModuleParameter.IsHomeToUnConnectView = true;
                                RequestNavigate(RegionNames.ExtractSwitchFunction, NavigationName.UnconnectView);
                            }
                        });

                });
        }

        public override void OnCommandRightButton()
        {
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            InitUI();
        }

        void InitUI()
        {
            // Restores the full count of five every time the page is shown, since an earlier click
            // may have used some of it.
            retryCount = 5;
            if (ModuleParameter.IsTransferSuccess)
            {
                CompleteTitle = GetResourceValue("Pepair_Flash_Rom_Complete_Title");
                CompleteTip = GetResourceValue("Pepair_Flash_Rom_Complete_Tip");
                YesConnect = GetResourceValue("Pepair_Flash_Rom_Complete_Done");
                CompleteAnimation = new AnimationFinishedSuccessView();
            }
            else
            {
                CompleteTitle = GetResourceValue("Pepair_Flash_Rom_Failed_Title");
                CompleteTip = GetResourceValue("Pepair_Flash_Rom_Failed_Tip");
                YesConnect = GetResourceValue("Pepair_Flash_Rom_Failed_Restart");
                CompleteAnimation = new AnimationFinishedFailedView();
            }
            ShowNoContent = false;
        }

        public override void OnGoBackEvent()
        {
            // Going back leads to the broken-phone start page, not to the previous step.
            RequestNavigate(RegionNames.ExtractSwitchFunction, NavigationName.SystemBrokenPhoneView);
        }
    }
}
