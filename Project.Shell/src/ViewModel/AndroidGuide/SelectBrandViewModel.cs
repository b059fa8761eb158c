namespace Project.Shell.ViewModel.AndroidGuide
{
    using Module.Base.ViewModel.DialogWindow;
    using Prism.Commands;
    using Project.AndroidData.Connect;
    using Project.Enums.Control;
    using Project.Events;
    using Project.Shell.View.AndroidGuide;
    using Resource.Utilities;
    using Core.Tracing;
    using Core.Tracing.Enum;
    using Service.Android.Connection;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using global::Utilities.TWeb;
    using global::Utilities.WPF.UI;
    using global::Utilities.Extensions;

    public class SelectBrandViewModel : DialogWindowBase
    {
        private TextBlock _SelectBrandTitle;

        private bool _IsLoad;

        private string _url;

        private string _ButtonContent;

        private bool isSelectedBrand;

        private SelectBrandView _selectBrandView;

        public TextBlock SelectBrandTitle
        {
            get { return _SelectBrandTitle; }
            set { SetProperty(ref _SelectBrandTitle, value); }
        }

        public Visibility BackVisibility
        {
            get { return _BackVisibility; }
            set { SetProperty(ref _BackVisibility, value); }
        }

        public Visibility SelectBrandVisibility
        {
            get { return _SelectBrandVisibility; }
            set
            {
                SetProperty(ref _SelectBrandVisibility, value);
            }
        }

        public ObservableCollection<DeviceBrand> Devices { get; set; }

        public bool IsLoad
        {
            get { return _IsLoad; }
            set { SetProperty(ref _IsLoad, value); }
        }

        public string Url
        {
            get { return _url; }
            set
            {
                SetProperty(ref _url, value);
            }
        }

        public string ButtonContent
        {
            get { return _ButtonContent; }
            set { SetProperty(ref _ButtonContent, value); }
        }

        public bool IsSelectedBrand
        {
            get { return isSelectedBrand; }
            set
            {
                if (value) IsShowMessageBar = false;
                SetProperty(ref isSelectedBrand, value);
            }
        }

        public bool IsShowSelectionLine
        {
            get
            {
                return isShowSelectionLine;
            }

            set
            {
                SetProperty(ref isShowSelectionLine, value);
            }
        }

        public DeviceBrand SelectedBrand
        {
            get
            {
                return selectedBrand;
            }

            set
            {
                SetProperty(ref selectedBrand, value);
            }
        }

        public DeviceProduct SelectedProduct
        {
            get
            {
                return selectedProduct;
            }

            set
            {
                SetProperty(ref selectedProduct, value);
            }
        }

        public bool IsOnlyOneItem
        {
            get
            {
                return isOnlyOneItem;
            }

            set
            {
                SetProperty(ref isOnlyOneItem, value);
            }
        }

        public bool IsShowMessageBar
        {
            get { return _isShowMessageBar; }
            set { SetProperty(ref _isShowMessageBar, value); }
        }

        private Visibility _BackVisibility = Visibility.Collapsed;

        private Visibility _SelectBrandVisibility = Visibility.Collapsed;

        public DelegateCommand CloseCommand { get; }

        public DelegateCommand BackCommand { get; }

        public DelegateCommand RefreshCommand { get; }

        public DelegateCommand ViewWebCommand { get; }

        public DelegateCommand<RoutedEventArgs> LoadedCommand { get; }

        private bool isShowSelectionLine;

        private DeviceBrand selectedBrand;

        private DeviceProduct selectedProduct;

        private bool isOnlyOneItem;

        private bool _isShowMessageBar;

        public SelectBrandViewModel()
            : base()
        {
            BackVisibility = Visibility.Collapsed;
            ButtonContent = GetResourceValue("PTP_ConnectHelp_Close");
            Devices = new ObservableCollection<DeviceBrand>();

            BackCommand = new DelegateCommand(OnBack);

            CloseCommand = new DelegateCommand(() =>
            {
                CloseDialog(true);
            });
        }


        private void OnBack()
        {
            IsSelectedBrand = false;
        }

        public TextBlock CreateText()
        {
            SelectBrandTitle = new TextBlock();
            SelectBrandTitle.Text = GetResourceValue("AndroidConnnectGuider_Title");
            SelectBrandTitle.FontSize = 16;

            _selectBrandView.Title.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            _selectBrandView.Title.Margin = new System.Windows.Thickness(45, 0, 0, 0);
            return SelectBrandTitle;
        }

        public TextBlock CreateClickText()
        {
            SelectBrandTitle = UITool.CreateClickTextBlock(GetResourceValue("AndroidUSBGuider_Title"), GetResourceObject("Brush_Foreground_Normal") as Brush,
                                                        GetResourceValue("USBDebug_HeightLight"), GetResourceValue("USBDebug_HeightLight"),
                                                        new DelegateCommand(() => { WebTool.OpenWebPage(GetResourceValue("Connect_Debug_Guide_Link_Value")); }),
                                                          "StyleFontButton");
            SelectBrandTitle.FontSize = 14;
            return SelectBrandTitle;
        }

        public override void DialogOpened(Prism.Services.Dialogs.IDialogParameters parameters)
        {           
            CreateClickText();
            Devices.Clear();
            Devices.AddRange(CreateDeviceBrands());

            base.DialogOpened(parameters);

            AndroidConnect.Instance.DeviceDisconnectedEvent += Instance_DeviceDisconnectedEvent;

            TracingUserAction.Instance.SubmitAction(EventCategory.IOSUI, EventAction.CurrentWebpage, "1", null, false);

            var brand = parameters.GetValue<string>("Brand");

            if (!string.IsNullOrEmpty(brand) && brand.ToLower() != "more")
            {
                BrandType enumbrand = BrandType.Samsung;
                if (Enum.TryParse(brand, true, out enumbrand))
                {
                    var selectBrand = Devices.Where(o => o.CurrentBrand == enumbrand).FirstOrDefault();
                    if (selectBrand != null)
                    {
                        OnClickBrand(selectBrand);

                        return;
                    }
                }
            }

            IsShowMessageBar = !parameters.GetValue<bool>(DialogWindowParameter.HideMessageBar.ToString());
        }

        public override void DialogClosed()
        {
            AndroidConnect.Instance.DeviceDisconnectedEvent -= Instance_DeviceDisconnectedEvent;
            base.DialogClosed();
        }

        private void Instance_DeviceDisconnectedEvent(AdbDevice device)
        {
            CloseDialog(false);
        }

        private List<DeviceBrand> CreateDeviceBrands()
        {
            var brands = new List<DeviceBrand>();
            foreach (var value in Enum.GetValues(typeof(BrandType)))
            {
                var brandType = (BrandType)Enum.Parse(typeof(BrandType), value.ToString());
                DeviceBrand brand = new DeviceBrand();
                brand.Logo = GetImageSourceValue($"IMG_ConnectionGuide_{brandType}_Logo");
                brand.LogoSmall = GetImageSourceValue($"IMG_ConnectionGuide_{brandType}_Logo_Small");
                switch (brandType)
                {
                    case BrandType.Samsung:
                        //SAMSUNG
                        brand.BrandTypes.Add(CreateProduct(brandType, "Galaxy S8/S8+", $"IMG_ConnectionGuide_{brandType}_GalaxyS8_Step"));
                        brand.BrandTypes.Add(CreateProduct(brandType, "Galaxy S5/S6/S7", $"IMG_ConnectionGuide_{brandType}_GalaxyS5_Step"));
                        brand.BrandTypes.Add(CreateProduct(brandType, "Galaxy Note", $"IMG_ConnectionGuide_{brandType}_GalaxyNote_Step"));
                        brand.BrandTypes.Add(CreateProduct(brandType, "Galaxy J", $"IMG_ConnectionGuide_{brandType}_GalaxyJ_Step"));

                        break;
                    case BrandType.HuaWei:
                        //Huawei
                        brand.BrandTypes.Add(CreateProduct(brandType, "Huawei Honor", $"IMG_ConnectionGuide_{brandType}_Honor_Step"));
                        brand.BrandTypes.Add(CreateProduct(brandType, "Huawei Mate", $"IMG_ConnectionGuide_{brandType}_Mate_Step"));
                        brand.BrandTypes.Add(CreateProduct(brandType, "Huawei P", $"IMG_ConnectionGuide_{brandType}_P_Step"));
                        brand.BrandTypes.Add(CreateProduct(brandType, GetResourceValue("Other"), $"IMG_ConnectionGuide_{brandType}_Step"));
                        break;
                    case BrandType.Xiaomi:
                        //xiaomi
                        brand.BrandTypes.Add(CreateProduct(brandType, "MiPlay", $"IMG_ConnectionGuide_{brandType}_MiPlay_Step"));
                        brand.BrandTypes.Add(CreateProduct(brandType, "Redmi", $"IMG_ConnectionGuide_{brandType}_Redmi_Step"));
                        brand.BrandTypes.Add(CreateProduct(brandType, "Xiaomi", $"IMG_ConnectionGuide_{brandType}_xiaomi_Step"));

                        var xiaomiMore = CreateProduct(brandType, GetResourceValue("More"), "", true);
                        xiaomiMore.DefaultClickUrl = GetResourceValue("URL_ConnectTip");
                        xiaomiMore.DefaultImage = GetImageSourceValue($"IMG_ConnectionGuide_Xiaomi_More");
                        xiaomiMore.DefaultTip = UITool.CreateClickTextBlock(GetResourceValue("MIMU_Title"), GetBrushValue("Brush_Foreground_Explian"), GetResourceValue("MIMU_Tip"), GetResourceValue("MIMU_Tip"),
                            new DelegateCommand(() => { WebTool.OpenWebPage(GetResourceValue("URL_ConnectTip")); }), "StyleFontButton");
                        brand.BrandTypes.Add(xiaomiMore);
                        break;
                    case BrandType.Android:
                        brand.IsDefault = true;
                        //android
                        brand.BrandTypes.Add(CreateProduct(brandType, GetResourceValue("Android_above6"), "IMG_ConnectionGuide_Android_6_Step"));
                        brand.BrandTypes.Add(CreateProduct(brandType, GetResourceValue("Android_between4_5"), "IMG_ConnectionGuide_Android_5_Step"));

                        var defaultAndroid = CreateProduct(brandType, GetResourceValue("Android_below5"), "", true);
                        defaultAndroid.DefaultImage = GetImageSourceValue($"IMG_ConnectionGuide_Android_More");
                        defaultAndroid.DefaultTip = UITool.CreateClickTextBlock(GetResourceValue("ContactUs_Tip"), GetBrushValue("Brush_Foreground_Explian"), GetResourceValue("ContactUs_ButtonTip"), GetResourceValue("ContactUs_ButtonTip"),
                            new DelegateCommand(() =>
                            {
                                GetEvent<EventOpenSupportWindow>().Publish(new OpenSupportWindowParameter());
                            }), "StyleFontButton");
                        brand.BrandTypes.Add(defaultAndroid);
                        break;
                    default:
                        brand.BrandTypes.Add(CreateProduct(brandType, "", $"IMG_ConnectionGuide_{brandType}_Step"));
                        break;
                }
                brand.CommandClick = new DelegateCommand<object>(OnClickBrand);
                brand.CurrentBrand = brandType;
                brands.Add(brand);
            }

            return brands;
        }

        private DeviceProduct CreateProduct(BrandType brandType, string name, string key, bool isNoStep = false)
        {
            DeviceProduct product = new DeviceProduct() { ProductType = name, IsHasStep = !isNoStep };

            if (!isNoStep)
            {
                product.CreateList(string.Format(key, brandType));
            }

            product.CheckChangedEvent += Product_CheckChangedEvent;
            return product;
        }

        private void Product_CheckChangedEvent(Module.Base.Model.SelectionChagedArg args)
        {
            if (args.Data.IsChecked == true)
            {
                SelectedProduct = (DeviceProduct)args.Data;
                IsOnlyOneItem = SelectedProduct.GuideSteps.Count <= 4;
            }
        }

        private void OnClickBrand(object brand)
        {
            SelectedBrand?.BrandTypes.ForEach(p =>
            {
                p.IsChecked = false;
            });

            IsSelectedBrand = true;
            SelectedBrand = brand as DeviceBrand;
            if (SelectedBrand != null)
            {
                IsShowSelectionLine = SelectedBrand.BrandTypes.Count > 1;
                SelectedBrand.BrandTypes.First().IsChecked = true;
            }
        }
    }

    public class DeviceBrand
    {
        public BrandType CurrentBrand { get; set; }

        public ImageSource Logo { get; set; }
        public ImageSource LogoSmall { get; set; }

        public List<DeviceProduct> BrandTypes
        {
            get; private set;
        }

        public bool IsDefault { set; get; }

        public ICommand CommandClick { get; set; }

        public DeviceBrand()
        {
            BrandTypes = new List<DeviceProduct>();
        }
    }

    public class DeviceProduct : Module.Base.Model.ModelBase
    {
        public string ProductType { get; set; }

        public List<ImageSource> GuideSteps
        {
            get;
            private set;
        }

        public bool IsHasStep { get; set; }

        public ImageSource DefaultImage { get; set; }

        public string DefaultClickUrl { get; set; }

        public object DefaultTip { get; set; }

        internal void CreateList(string key)
        {
            for (int i = 1; i < 8; i++)
            {
                var img = ResourceManager.GetImageSourceValue(string.Format("{0}{1}", key, i));
                if (img == null)
                    break;
                GuideSteps.Add(img);
            }
        }

        public DeviceProduct()
        {
            GuideSteps = new List<ImageSource>();
        }
    }

}
