namespace Trakker.ViewModels
{
    using System.Windows.Input;

    using Trakker.BaseClasses;
    using Trakker.Model;

    using Trakker.Globals;

    /// <summary>
    /// VM for the reference medications update controller user control
    /// </summary>
    public class RefMedUpdCtrlrVM : ViewModelBase
    {
        private string selectedFile;

        /// <summary>
        /// Initialises a new instance of the <see cref="RefMedUpdCtrlrVM"/> class.
        /// </summary>
        public RefMedUpdCtrlrVM()
        {
            // ParsingStarted is not set here, so it starts as false by default.
            BeginCommand = new RelayCommand(OnBeginProcessing);
            CanParse = false;
            ParsingInProgress = false;
            ParsingComplete = false;
        }

        /// <summary>
        /// Gets or sets a value indicating whether a valid file has been selected and the import
        /// process can then occur.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance can parse the new medications; otherwise, <c>false</c>.
        /// </value>
        public bool CanParse { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the processing has begun.
        /// </summary>
        /// <value>
        ///   <c>true</c> if parsing started; otherwise, <c>false</c>.
        /// </value>
        public bool ParsingStarted { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the processing is in progress.
        /// </summary>
        /// <value>
        ///   <c>true</c> if parsing is in progress; otherwise, <c>false</c>.
        /// </value>
        public bool ParsingInProgress { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether parsing is complete.
        /// </summary>
        /// <value>
        ///   <c>true</c> if parsing is complete; otherwise, <c>false</c>.
        /// </value>
        public bool ParsingComplete { get; set; }

        /// <summary>
        /// Gets the new database properties.
        /// </summary>
        /// <value>The new database properties as an <see cref="UpdateDatabaseProperties"/>.</value>
        public UpdateDatabaseProperties NewDatabaseProperties { get; private set; }

        /// <summary>
        /// Gets the begin processing command.
        /// </summary>
        public ICommand BeginCommand { get; private set; }

        /// <summary>
        /// Gets or sets the selected file to parse for new meds.
        /// </summary>
        /// <value>The selected file name.</value>
        public string SelectedFile
        {
            get
            {
                return selectedFile;
            }

            set
            {
                this.selectedFile = value;
                // The new file is prepared on every assignment. A null result marks the file as
                // unusable and disables parsing.
                this.NewDatabaseProperties = DatabaseManager.DataModel.PrepareNewDB(this.SelectedFile);
                if (this.NewDatabaseProperties != null)
                {
                    this.CanParse = true;
                }
                else
                {
                    this.CanParse = false;
                }

                OnPropertyChanged(null);
            }
        }

        /// <summary>
        /// Called when [begin processing command] is invoked.
        /// </summary>
        private async void OnBeginProcessing()
        {
            // ParsingStarted stays true after the run, while ParsingInProgress returns to false
            // once the copy has finished.
            this.ParsingStarted = true;
            this.ParsingInProgress = true;
            OnPropertyChanged(null);
            VMNotification(MessageAction.Global_Busy);
            // The flags below change only after CopyNewDB has finished.
            await DatabaseManager.DataModel.CopyNewDB(DatabaseManager.DatabasePath, DatabaseManager.DatabaseStem, DatabaseManager.DatabaseSuffix, DatabaseManager.TemplateDataBase, this.SelectedFile);
            this.ParsingInProgress = false;
            this.ParsingComplete = true;
            OnPropertyChanged(null);
            // The completion notification is sent after the flags are refreshed, so the view sees
            // ParsingComplete set.
            VMNotification(MessageAction.RefMedsUpdate_Complete);
        }
    }
}
