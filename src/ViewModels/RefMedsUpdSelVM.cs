namespace Trakker.ViewModels
{
    using System.IO;
    using System.Windows.Input;

    using Syroot.Windows.IO;

    using Trakker.BaseClasses;

    using Trakker.Globals;

    /// <summary>
    /// VM for the new reference medications file selection control.
    /// </summary>
    public class RefMedsUpdSelVM : ViewModelBase
    {
        /// <summary>
        /// Initialises a new instance of the <see cref="RefMedsUpdSelVM"/> class.
        /// </summary>
        public RefMedsUpdSelVM()
        {
            ChooseFileCommand = new RelayCommand(OnChooseFile);
            ProceedCommand = new RelayCommand(OnProceed);

            // The last folder used for downloads, or Downloads when no folder is stored.
            InitialFolder = DatabaseManager.DataModel.ReadDefaultDownloadFolder();
            if (string.IsNullOrEmpty(InitialFolder))
            {
                InitialFolder = new KnownFolder(KnownFolderType.Downloads).Path;
            }
        }

        /// <summary>
        /// Gets the initial folder to open to.
        /// </summary>
        /// <value>The initial folder as a <see cref="string"/>.</value>
        public string InitialFolder { get; private set; }

        /// <summary>
        /// Gets or sets the name of the selected file.
        /// </summary>
        /// <value>The name of the selected file as a <see cref="string"/>.</value>
        private string selectedFileName { get; set; }

        /// <summary>
        /// Gets the choose file command
        /// </summary>
        public ICommand ChooseFileCommand { get; private set; }

        /// <summary>
        /// Gets the proceed command
        /// </summary>
        public ICommand ProceedCommand { get; private set; }

        /// <summary>
        /// Invokes the open file dialogue to get filename to save to.
        /// </summary>
        private void OnChooseFile()
        {
            VMNotification(MessageAction.RefMedsUpdate_SelectFile);
        }

        /// <summary>
        /// Gets a value indicating whether [can proceed].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [can proceed]; otherwise, <c>false</c>.
        /// </value>
        public bool CanProceed
        {
            // Only checks that a name is set; the file's existence is checked in OnProceed.
            get { return !string.IsNullOrEmpty(selectedFileName); }
        }

        /// <summary>
        /// Gets or sets the name of the selected file.
        /// </summary>
        /// <value>
        /// The name of the selected file.
        /// </value>
        public string SelectedFileName
        {
            get
            {
                return selectedFileName;
            }

            set
            {
                this.selectedFileName = value;
                this.OnPropertyChanged(null);
            }
        }

        /// <summary>
        /// Invokes the processing of the new reference meds.
        /// </summary>
        private void OnProceed()
        {
            if (this.CanProceed)
            {
                // The name may be typed or stale, so existence is checked before the folder is
                // stored or processing begins.
                if (!File.Exists(this.SelectedFileName))
                {
                    VMNotification(MessageAction.RefMedUpdate_FileNotExist);
                    return;
                }

                // The folder is remembered only for a file that exists.
                DatabaseManager.DataModel.UpdateDefaultDownloadFolder(Path.GetDirectoryName(this.SelectedFileName));
                // Processing is not done here; it is started by the view in response to this
                // notification.
                VMNotification(MessageAction.RefMedsUpdate_Proceed);
            }
        }
    }
}
