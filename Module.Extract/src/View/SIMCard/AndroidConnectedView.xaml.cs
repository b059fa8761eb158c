namespace Module.Extract.View.SIMCard
{
    public partial class AndroidConnectedView
    {
        /// <summary>
        /// Code-behind only loads the XAML; the behaviour lives in the view model.
        /// </summary>
        public AndroidConnectedView()
        {
            InitializeComponent();
        }
    }
}
