using Module.Base.Model.DataDisplayed;
using Module.Base.Model.DataDisplayed.Data;
using Module.Base.ViewModel.Module;
using Prism.Commands;
using Prism.Regions;
using Service.Export.Model.SocailModel;
using Project.Enums.Data;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Utilities.ThreadInvoke;

namespace Module.Base.ViewModel.CommonControl.DataDisplayed
{
    /// <summary>
    /// The page of data read from a phone: categories on the left, the items of the chosen one on
    /// the right, and the "to PC", "to device" and "trash" actions on the checked items.
    /// </summary>
    public abstract class DataDisplayedViewModel : ModuleBase
    {
        protected DataDisplayedViewModel()
        {
            CommandToPC = new DelegateCommand(OnCommandToPC);
            CommandToDevice = new DelegateCommand(OnCommandToDevice);
            ItemsClickCommand = new DelegateCommand<object>(OnItemsClickCommand);
            SelectCategoryCommand = new DelegateCommand<DataCategoryBase>(OnSelectCategoryChanged);
        }

        public DelegateCommand CommandToPC { get; }

        public DelegateCommand CommandToDevice { get; }

        public DelegateCommand<object> ItemsClickCommand { get; }

        public DelegateCommand<DataCategoryBase> SelectCategoryCommand { get; }

        public string DataDisplayedRegionName { get; set; }

        private bool _isShowToPC = true;
        public bool IsShowToPC
        {
            get { return _isShowToPC; }
            set { SetProperty(ref _isShowToPC, value); }
        }

        private bool _isShowToDevice;
        public bool IsShowToDevice
        {
            get { return _isShowToDevice; }
            set { SetProperty(ref _isShowToDevice, value); }
        }

        private bool _isToDeviceEnabled;
        public bool IsToDeviceEnabled
        {
            get { return _isToDeviceEnabled; }
            set { SetProperty(ref _isToDeviceEnabled, value); }
        }

        private DataCategoryBase _categoryRoot = new DataCategoryBase(DataCategory.All, false);
        public DataCategoryBase CategoryRoot
        {
            get { return _categoryRoot; }
            set { SetProperty(ref _categoryRoot, value); }
        }

        public ObservableCollection<DataCategoryBase> CategoryItems { get; } = new ObservableCollection<DataCategoryBase>();

        private DataCategoryBase _selectedCategory;
        public DataCategoryBase SelectedCategory
        {
            get { return _selectedCategory; }
            set { SetProperty(ref _selectedCategory, value); }
        }

        private List<DataItemBase> _displayItems;
        /// <summary>
        /// The items of the chosen category.
        /// </summary>
        public List<DataItemBase> DisplayItems
        {
            get { return _displayItems; }
            set { SetProperty(ref _displayItems, value); }
        }

        private string _selectionTip;
        public string SelectionTip
        {
            get { return _selectionTip; }
            set { SetProperty(ref _selectionTip, value); }
        }

        /// <summary>
        /// The colours SetMessageAccountColor gives the senders of a group chat, in turn.
        /// </summary>
        public List<string> ColorPreset { get; set; } = new List<string>();

        public abstract void OnCommandToPC();

        public abstract void OnCommandToDevice();

        public abstract void OnCommandToTrash();

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            OnNavigatedToNew(navigationContext);
        }

        /// <summary>
        /// Called on every navigation to the page, after the base navigation.
        /// </summary>
        public virtual void OnNavigatedToNew(NavigationContext navigationContext)
        {
        }

        /// <summary>
        /// A click on an item loads what it shows.
        /// </summary>
        public virtual void OnItemsClickCommand(object obj)
        {
            if (obj is DataItemBase item)
                OnLoadAttachment(item);
        }

        /// <summary>
        /// Shows how many items are checked.
        /// </summary>
        public virtual void SetSelectionTip()
        {
            SelectionTip = GetResourceValue("DataDisplayed_Selected_Tip") + " " + GetSelectData(false).Count();
        }

        /// <summary>
        /// Loads the thumbnail or attachment of an item about to be shown.
        /// </summary>
        protected virtual void OnLoadAttachment(DataItemBase data)
        {
        }

        public void ResetProperty()
        {
            SelectedCategory = null;
            DisplayItems = null;
            SelectionTip = string.Empty;
        }

        /// <summary>
        /// Ends the loading state of every category and shows the first one when none is shown yet.
        /// May be called more than once.
        /// </summary>
        public void LoadDataFinished()
        {
            FunctionInvoke.InvokeByMainThread(() =>
            {
                foreach (DataCategoryBase category in CategoryItems)
                    category.IsLoadingData = false;
                if (SelectedCategory == null && CategoryItems.Count > 0)
                    OnSelectCategoryChanged(CategoryItems[0]);
                SetSelectionTip();
            });
        }

        /// <summary>
        /// From now on a check in any category updates the selection tip.
        /// </summary>
        public void RegistCategorySelectionChangeEvent()
        {
            foreach (DataCategoryBase category in CategoryItems)
            {
                category.RegistCheckChangedEvent();
                category.CheckChangedEvent += arg => SetSelectionTip();
            }
        }

        public void OnSelectCategoryChanged(DataCategoryBase category)
        {
            FunctionInvoke.InvokeByMainThread(() =>
            {
                SelectedCategory = category;
                DisplayItems = category?.Child.ToList();
            });
        }

        /// <summary>
        /// Gives the sender of msg its colour, the next of ColorPreset for a sender not seen before.
        /// </summary>
        public void SetMessageAccountColor(DataChat msg, Dictionary<string, Brush> colors)
        {
            string account = msg.FromAccountName ?? string.Empty;
            if (!colors.TryGetValue(account, out Brush brush) && ColorPreset.Count > 0)
            {
                brush = (Brush)new BrushConverter().ConvertFromString(ColorPreset[colors.Count % ColorPreset.Count]);
                brush.Freeze();
                colors[account] = brush;
            }
            msg.AccountColor = brush;
        }

        /// <summary>
        /// The line under a chat's title: its last message, after the sender's name in a group;
        /// the kind of the message when it has no text.
        /// </summary>
        public string CreateChatDes(bool isGroup, SocialMsgModel last)
        {
            if (last == null)
                return string.Empty;
            string text = string.IsNullOrEmpty(last.MsgText) ? "[" + last.MsgType + "]" : last.MsgText;
            return isGroup && !last.IsSend && !string.IsNullOrEmpty(last.FromAccountName) ? last.FromAccountName + ": " + text : text;
        }

        /// <summary>
        /// The categories with checked items, for the analytics label.
        /// </summary>
        public string GetTrackingOfSelectCategory()
        {
            return string.Join(",", CategoryItems.Where(c => c.IsChecked != false).Select(c => c.CategoryType.ToString()));
        }

        /// <summary>
        /// The checked items (all of them when isAll) of every category, leaves only.
        /// </summary>
        public IEnumerable<DataItemBase> GetSelectData(bool isAll)
        {
            List<DataItemBase> result = new List<DataItemBase>();
            foreach (DataCategoryBase category in CategoryItems)
                AddLeaves(category, isAll, result);
            return result;
        }

        private static void AddLeaves(DataItemBase item, bool isAll, List<DataItemBase> result)
        {
            foreach (DataItemBase child in item.Child)
            {
                if (child.Child.Count > 0)
                    AddLeaves(child, isAll, result);
                else if (isAll || child.IsChecked == true)
                    result.Add(child);
            }
        }

        /// <summary>
        /// The image file at path as a small thumbnail, or null when there is none.
        /// </summary>
        public BitmapImage GetThumbnail(string path)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
                return null;
            try
            {
                BitmapImage image = new BitmapImage();
                image.BeginInit();
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.DecodePixelWidth = 200;
                image.UriSource = new Uri(path);
                image.EndInit();
                image.Freeze();
                return image;
            }
            catch (Exception ex)
            {
                WriteWarning("thumbnail " + path + ": " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Loads the image attached to a message.
        /// </summary>
        public void LoadAttachment(DataChat chat)
        {
            BitmapImage image = GetThumbnail(chat.AttacmentUrl);
            if (image != null)
                FunctionInvoke.InvokeByMainThread(() => chat.Img = image);
        }
    }
}
