namespace Module.Extract.View.SystemBrokenPhone
{
    public partial class PDAMatchCompletedView
    {
        /// <summary>
        /// Code-behind only loads the XAML; the behaviour lives in the view model.
        /// </summary>
        public PDAMatchCompletedView()
        {
            InitializeComponent();
        }
    }
}
