/*
 * Guides the user to download an Android firmware zip from a firmware website and then select it.
 * CreateClickText runs on each arrival and builds two clickable text blocks. One opens the site at
 * a firmware page built from the model, region and PDA version in WebSamRomModel or SamRomModel;
 * the other opens a help link taken from resources. The Add command accepts a zip whose name
 * carries the site prefix, fills WebSamRomModel on a worker thread if missing, stores the file
 * path and opens the guide page with a GuideParameter. Back chooses between two PDA prompt pages
 * using IsFromPDAMatch.
 */
#region using

using Module.Base.Utilities;
using Module.Base.ViewModel.Module;
using Module.Extract.Model;
using Module.Extract.View;
using Prism.Commands;
using Prism.Regions;
using Project.Enums.Control;
using Service.Android.Device;
using Service.Android.Rom.Model;
using System;
using System.IO;
using Utilities;
using Utilities.FileFolderDialog;
using Utilities.ThreadInvoke;
using Utilities.TWeb;
using Utilities.WPF.UI;

#endregion

namespace Module.Extract.ViewModel.SystemBrokenPhone
{
    public class WebDownloadAndroidRomViewModel : ModuleBase
    {
        #region 命令

        /// <summary>
        /// 返回命令
        /// </summary>
        public DelegateCommand CommandBack { get; }

        //添加文件命令
        public DelegateCommand CommandAdd { get; }

        #endregion 命令

        #region 属性

        /// <summary>
        /// The text blocks are exposed as properties so the view can show the WPF controls built in
        /// CreateClickText.
        /// </summary>
        private System.Windows.Controls.TextBlock _samfwUrl;

        public System.Windows.Controls.TextBlock SamfwUrl
        {
            get { return _samfwUrl; }
            set { SetProperty(ref _samfwUrl, value); }
        }

        /// <summary>
        /// True while the worker started by OnCommandAdd runs; it is reset in that worker's
        /// completion callback on the main thread.
        /// </summary>
        private bool _loading;

        public bool Loading
        {
            get { return _loading; }
            set { SetProperty(ref _loading, value); }
        }

        private System.Windows.Controls.TextBlock _samStep3;

        public System.Windows.Controls.TextBlock SamStep3
        {
            get { return _samStep3; }
            set { SetProperty(ref _samStep3, value); }
        }

        #endregion 属性

        public WebDownloadAndroidRomViewModel()
        {
            CommandBack = new DelegateCommand(OnCommandBack);
            CommandAdd = new DelegateCommand(OnCommandAdd);
        }

        private void OnCommandAdd()
        {
            // Only the first selected file is used; when the returned list is empty nothing
            // happens.
            var fileSelect = ChooseDialogTool.OpenSelectFileDialog("(*.zip)|*.zip", false);
            if (fileSelect.Count > 0)
            {
                // The name check is the only validation: the prefix is compared after lowercasing
                // and the .zip ending ignoring case. So a name with the expected prefix in
                // capitals ending in .ZIP passes, while any other name gets the step 1 message.
                FileInfo fileInfo = new FileInfo(fileSelect[0]);
                WriteInfo($"select firmware: {fileSelect[0]}, length: {fileInfo.Length}");
                //判断文件名
                if (fileInfo.Name.ToLower().StartsWith("samfw.com_") && fileInfo.Name.EndsWith(".zip", StringComparison.OrdinalIgnoreCase))
                {
                    // WebSamRomModel is filled only when it is still null. It is copied from
                    // SamRomModel when that exists, otherwise set to Unknown placeholder values;
                    // an existing WebSamRomModel is left as is.
                    Loading = true;
                    //找最新的固件版本
                    FunctionInvoke.InvokeByThread(() =>
                    {
                        //记录下网站找到的版本信息
                        if ((ModuleParameter as ExtractModuleParameter).phoneParameter.WebSamRomModel == null && (ModuleParameter as ExtractModuleParameter).phoneParameter.SamRomModel != null)
                        {
                            (ModuleParameter as ExtractModuleParameter).phoneParameter.WebSamRomModel = new SamRomModel();
                            (ModuleParameter as ExtractModuleParameter).phoneParameter.WebSamRomModel.Model = (ModuleParameter as ExtractModuleParameter).phoneParameter.SamRomModel.Model;
                            (ModuleParameter as ExtractModuleParameter).phoneParameter.WebSamRomModel.Region = (ModuleParameter as ExtractModuleParameter).phoneParameter.SamRomModel.Region;
                            (ModuleParameter as ExtractModuleParameter).phoneParameter.WebSamRomModel.PDAVersion = (ModuleParameter as ExtractModuleParameter).phoneParameter.SamRomModel.PDAVersion;
                        }
                        else
                        {
                            // With both models missing the placeholders are used, so later reads
                            // of Model, Region and PDAVersion find a non-null object.
                            if ((ModuleParameter as ExtractModuleParameter).phoneParameter.WebSamRomModel == null && (ModuleParameter as ExtractModuleParameter).phoneParameter.SamRomModel == null)
                            {
                                (ModuleParameter as ExtractModuleParameter).phoneParameter.WebSamRomModel = new SamRomModel();
                                (ModuleParameter as ExtractModuleParameter).phoneParameter.WebSamRomModel.Model = "UnknownModel";
                                (ModuleParameter as ExtractModuleParameter).phoneParameter.WebSamRomModel.Region = "UnknownRegion";
                                (ModuleParameter as ExtractModuleParameter).phoneParameter.WebSamRomModel.PDAVersion = "UnknownPDA";
                            }
                        }
                        var model = (ModuleParameter as ExtractModuleParameter).phoneParameter.WebSamRomModel.Model;
                        var region = (ModuleParameter as ExtractModuleParameter).phoneParameter.WebSamRomModel.Region;
                        var pda = (ModuleParameter as ExtractModuleParameter).phoneParameter.WebSamRomModel.PDAVersion;
                    },"SystemBrokenPhone_Web_Download_Rom", (errorEvent) =>
                    {
                    }, (result) =>
                    {
                        {
                            // Completion work runs on the main thread because it changes bound
                            // properties and navigates.
                            FunctionInvoke.InvokeByMainThread(() =>
                            {
                                Loading = false;
                                //保存文件的路径
                                (ModuleParameter as ExtractModuleParameter).phoneParameter.romPath = fileInfo.FullName;
                                //导航到下一个页面
                                Module.Base.Model.Parameter.GuideParameter guideParameter;
                                // The GuideParameter tells the guide page its previous view, the
                                // recovery guide, and its next view, the download mode tips, both
                                // in the same region.
                                guideParameter = new Base.Model.Parameter.GuideParameter()
                                {
                                    PreRegionName = RegionNames.ExtractSwitchFunction,
                                    PreViewName = NavigationName.Extract_IntoRecoveryGuide,
                                    NextRegionName = RegionNames.ExtractSwitchFunction,
                                    NextViewName = NavigationName.Extract_IntoDownloadMode_tips,
                                    SelectedCategoryString = ((ExtractModuleParameter)ModuleParameter).SelectedTypeString
                                };
                                AddNavigateParameter(NavigationParameter.GuideParameterKey, guideParameter);
                                ModuleParameter.SubmitAction(Core.Tracing.Enum.EventAction.Extracted_file_select, Module.Base.Model.Parameter.TrackingLableType.Extracted_file_click, new object[] { "Click", ((ExtractModuleParameter)ModuleParameter).SelectedTypeString });

                                // Registration is checked after the path is stored and the click
                                // is tracked, so an unregistered user keeps romPath set but stays
                                // on this page.
                                if (!CheckIsRegisted(PageType.Extracted))
                                {
                                    return;
                                }
                                RequestNavigate(RegionNames.ExtractSwitchFunction, NavigationName.Extract_GuidePage);
                            });
                        }
                    });
                }
                else
                {
                    // A name that fails the check shows the step 1 resource text in a confirmation
                    // window and stores nothing.
                    OpenConfirmationWindow(GetResourceValue("Pepair_Search_Rom_Error_Step1"));
                }
            }
        }

        private void OnCommandBack()
        {
            // IsFromPDAMatch is cleared after navigating, so a later back goes to the not-match
            // prompt unless the flag is set again.
            if ((ModuleParameter as ExtractModuleParameter).IsFromPDAMatch)
            {
                RequestNavigate(RegionNames.ExtractSwitchFunction, NavigationName.Extract_PromptPDAMatch);
            }
            else
            {
                RequestNavigate(RegionNames.ExtractSwitchFunction, NavigationName.Extract_PromptPDANotMatch);
            }
            (ModuleParameter as ExtractModuleParameter).IsFromPDAMatch = false;
        }

        public override void OnGoBackEvent()
        {
            // The back event always opens the not-match prompt, regardless of IsFromPDAMatch.
            RequestNavigate(RegionNames.ExtractSwitchFunction, NavigationName.Extract_PromptPDANotMatch);
        }

        /// <summary>
        /// Called on each arrival, so both text blocks are rebuilt every time the page is shown.
        /// </summary>
        public void CreateClickText()
        {
            //https://samfw.com/
            SamfwUrl = UITool.CreateClickTextBlock(GetResourceValue("Pepair_Search_Rom_Error_Step1"), GetResourceObject("Brush_Foreground_Normal") as System.Windows.Media.Brush, "https://samfw.com/", "https://samfw.com/", new DelegateCommand(() =>
            {
                string url = null;
                // WebSamRomModel wins, then SamRomModel, else the site's home page. For example,
                // Model X, Region Y and PDA Z give the path firmware/X/Y/Z.
                if ((ModuleParameter as ExtractModuleParameter).phoneParameter.WebSamRomModel == null)
                {
                    if ((ModuleParameter as ExtractModuleParameter).phoneParameter.SamRomModel == null)
                    {
                        url = string.Format("https://samfw.com/", new object[] { });
                    }
                    else
                    {
                        var model = (ModuleParameter as ExtractModuleParameter).phoneParameter.SamRomModel.Model;
                        var region = (ModuleParameter as ExtractModuleParameter).phoneParameter.SamRomModel.Region;
                        var pda = (ModuleParameter as ExtractModuleParameter).phoneParameter.SamRomModel.PDAVersion;
                        url = string.Format("https://samfw.com/firmware/{0}/{1}/{2}", model, region, pda);
                    }
                }
                else
                {
                    var model = (ModuleParameter as ExtractModuleParameter).phoneParameter.WebSamRomModel.Model;
                    var region = (ModuleParameter as ExtractModuleParameter).phoneParameter.WebSamRomModel.Region;
                    var pda = (ModuleParameter as ExtractModuleParameter).phoneParameter.WebSamRomModel.PDAVersion;
                    url = string.Format("https://samfw.com/firmware/{0}/{1}/{2}", model, region, pda);
                }
                WebTool.OpenWebPage(url);
            }));
            // Size and width are set on the block just created, which SamfwUrl now holds.
            SamfwUrl.FontSize = 14;
            SamfwUrl.MaxWidth = 400;
            SamStep3 = UITool.CreateClickTextBlock(GetResourceValue("Pepair_Search_Rom_Error_Step3"),
              GetResourceObject("Brush_Foreground_Explian") as System.Windows.Media.Brush, "{0}",GetResourceValue("Pepair_Search_Rom_Error_Step3_BtnText"), new DelegateCommand(() =>
              {
                  ModuleParameter.SubmitAction(Core.Tracing.Enum.EventAction.Extracted_file_click);
                  // The step 3 link target is read from resources at click time rather than fixed
                  // in code.
                  WebTool.OpenWebPage(GetResourceValue("Pepair_Search_Rom_Error_Step3_url"));
              }));
            SamStep3.FontSize = 14;
        }

        #region Override

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            //初始化一些信息
            CreateClickText();
        }

        #endregion Override
    }
}
