using Project.Enums.Data;
using Resource.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Module.Base.Model.DataDisplayed
{
    /// <summary>
    /// A node of a tree of data read from a phone: checking a node checks its children, and a parent
    /// that listens to its children is checked, unchecked or (null) partly checked by them.
    /// </summary>
    public class DataItemBase : ModelBase
    {
        private bool _isUpdatingFromChild;

        public DataCategory ItemType { get; set; }

        /// <summary>
        /// The record this node shows.
        /// </summary>
        public object OriginalData { get; set; }

        public DataItemBase Parent { get; set; }

        public List<DataItemBase> Child { get; } = new List<DataItemBase>();

        public bool IsDeleted { get; set; }

        /// <summary>
        /// True when the parent follows this node's check.
        /// </summary>
        internal bool IsWatchedByParent { get; set; }

        public override bool? IsChecked
        {
            get { return base.IsChecked; }
            set
            {
                if (base.IsChecked == value)
                    return;
                base.IsChecked = value;
                if (value != null && !_isUpdatingFromChild)
                {
                    foreach (DataItemBase child in Child)
                        child.IsChecked = value;
                }
                if (IsWatchedByParent && Parent != null)
                    Parent.UpdateFromChildren();
            }
        }

        private void UpdateFromChildren()
        {
            bool? state = Child.All(c => c.IsChecked == true) ? true : Child.All(c => c.IsChecked == false) ? false : (bool?)null;
            _isUpdatingFromChild = true;
            IsChecked = state;
            _isUpdatingFromChild = false;
        }

        /// <summary>
        /// From now on this node follows the checks of its children.
        /// </summary>
        public void RegistCheckChangedEvent()
        {
            foreach (DataItemBase child in Child)
                child.IsWatchedByParent = true;
        }

        /// <summary>
        /// Calls action with this node whenever its check changes.
        /// </summary>
        public void RegistCheckedChangedEvent(Action<DataItemBase> action)
        {
            CheckChangedEvent += arg => action(this);
        }
    }

    /// <summary>
    /// A category node (contacts, messages, photos...) with its count and loading state.
    /// </summary>
    public class DataCategoryBase : DataItemBase
    {
        private string _categoryName;
        private int _itemCount;
        private bool _isLoadingData;
        private bool _isCheckEnabled;

        public DataCategoryBase(DataCategory category, bool isLoadingData = true, bool isCheckEnabled = true)
        {
            ItemType = category;
            _isLoadingData = isLoadingData;
            _isCheckEnabled = isCheckEnabled;
            _categoryName = ResourceManager.GetResourceValue(category.ToString());
        }

        public DataCategory CategoryType
        {
            get { return ItemType; }
        }

        public string CategoryName
        {
            get { return _categoryName; }
            set { SetProperty(ref _categoryName, value); }
        }

        public int ItemCount
        {
            get { return _itemCount; }
            set { SetProperty(ref _itemCount, value); }
        }

        public bool IsLoadingData
        {
            get { return _isLoadingData; }
            set { SetProperty(ref _isLoadingData, value); }
        }

        public bool IsCheckEnabled
        {
            get { return _isCheckEnabled; }
            set { SetProperty(ref _isCheckEnabled, value); }
        }

        /// <summary>
        /// True when the category is shown as a child row of its parent.
        /// </summary>
        public bool IsAsChildren { get; set; }

        /// <summary>
        /// The records of the checked leaves under this category, as a List&lt;object&gt;.
        /// </summary>
        public object GetSelectedItem()
        {
            List<object> selected = new List<object>();
            AddSelected(this, selected);
            return selected;
        }

        private static void AddSelected(DataItemBase item, List<object> selected)
        {
            foreach (DataItemBase child in item.Child)
            {
                if (child.Child.Count > 0)
                    AddSelected(child, selected);
                else if (child.IsChecked == true)
                    selected.Add(child.OriginalData);
            }
        }
    }
}
