using System.Windows;
using System.Windows.Controls;
using Module.Base.Model.DataDisplayed;
using Module.Base.ViewModel.CommonControl.DataDisplayed;

namespace Module.Recover.View.Analysis.WhatsApp
{
    public partial class WhatsAppDataDisPlayView : UserControl
    {
        public WhatsAppDataDisPlayView()
        {
            InitializeComponent();
        }

        private void Category_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ((DataDisplayedViewModel)DataContext).SelectCategoryCommand.Execute((DataCategoryBase)((ListBox)sender).SelectedItem);
        }

        private void Item_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            ((DataDisplayedViewModel)DataContext).ItemsClickCommand.Execute(e.NewValue);
        }
    }
}
