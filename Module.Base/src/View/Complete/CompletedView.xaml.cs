using System.Windows.Controls;

namespace Module.Base.View.Complete
{
    /// <summary>
    /// The task-finished page of a CompletedBaseViewModel.
    /// </summary>
    public partial class CompletedView : UserControl
    {
        public CompletedView()
        {
            InitializeComponent();
        }
    }
}
