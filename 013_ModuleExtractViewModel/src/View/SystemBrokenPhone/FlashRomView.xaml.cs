namespace Module.Extract.View.SystemBrokenPhone
{
    public partial class FlashRomView
    {
        /// <summary>
        /// Code-behind only loads the XAML; the behaviour lives in the view model.
        /// </summary>
        public FlashRomView()
        {
            InitializeComponent();
        }
    }
}
