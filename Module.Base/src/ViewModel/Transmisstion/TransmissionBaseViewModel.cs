using Module.Base.ViewModel.Module;
using Prism.Commands;

namespace Module.Base.ViewModel.Transmisstion
{
    /// <summary>
    /// The progress page of a long task: title, tip, progress, warning and animation, with a stop button.
    /// The setters may be called from worker threads.
    /// </summary>
    public abstract class TransmissionBaseViewModel : ModuleBase
    {
        protected TransmissionBaseViewModel()
        {
            CommandStop = new DelegateCommand(OnCommandStop);
        }

        public DelegateCommand CommandStop { get; }

        private bool _isShowStopButton;
        public bool IsShowStopButton
        {
            get { return _isShowStopButton; }
            set { SetProperty(ref _isShowStopButton, value); }
        }

        private string _transmissionTitle;
        public string TransmissionTitle
        {
            get { return _transmissionTitle; }
            set { SetProperty(ref _transmissionTitle, value); }
        }

        private string _transmissionTip;
        public string TransmissionTip
        {
            get { return _transmissionTip; }
            set { SetProperty(ref _transmissionTip, value); }
        }

        private double _transmissionProgress;
        /// <summary>
        /// The progress, 0 to 100.
        /// </summary>
        public double TransmissionProgress
        {
            get { return _transmissionProgress; }
            set { SetProperty(ref _transmissionProgress, value); }
        }

        private string _transmissionProgressTip;
        public string TransmissionProgressTip
        {
            get { return _transmissionProgressTip; }
            set { SetProperty(ref _transmissionProgressTip, value); }
        }

        private string _transmissionWarning;
        public string TransmissionWarning
        {
            get { return _transmissionWarning; }
            set { SetProperty(ref _transmissionWarning, value); }
        }

        private object _transmissionAnimation;
        public object TransmissionAnimation
        {
            get { return _transmissionAnimation; }
            set { SetProperty(ref _transmissionAnimation, value); }
        }

        private bool _isWaittingAnimation;
        public bool IsWaittingAnimation
        {
            get { return _isWaittingAnimation; }
            set { SetProperty(ref _isWaittingAnimation, value); }
        }

        public abstract void StartTransfer();

        public abstract void OnCommandStop();
    }
}
