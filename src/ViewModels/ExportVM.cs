namespace Trakker.ViewModels
{
    using System;
    using System.Collections.ObjectModel;
    using System.Diagnostics;
    using System.IO;
    using System.Windows.Input;

    using Syroot.Windows.IO;

    using Trakker.BaseClasses;
    using Trakker.Model;

    using Trakker.Globals;

    /// <summary>
    /// VM for the new medication export user control.
    /// </summary>
    public class ExportVM : ViewModelBase
    {
        private string selectedFileName;

        /// <summary>
        /// Initialises a new instance of the <see cref="ExportVM"/> class.
        /// </summary>
        public ExportVM()
        {
            ChooseFileCommand = new RelayCommand(OnChooseFile);
            ProceedCommand = new RelayCommand(OnProceed);

            // The last folder used for export, or Documents when no folder is stored.
            InitialFolder = DatabaseManager.DataModel.ReadDefaultExportFolder();
            if (string.IsNullOrEmpty(InitialFolder))
            {
                InitialFolder = new KnownFolder(KnownFolderType.Documents).Path;
            }

            selectedFileName = string.Empty;
            // Defaults.DoB stands unless stored settings supply a date of birth.
            this.DateOfBirth = Defaults.DoB;

            UserSettings us = DatabaseManager.DataModel.ReadUserPreferences();
            if (us != null)
            {
                Name = us.Name;
                if (us.DateOfBirth.HasValue)
                {
                    DateOfBirth = us.DateOfBirth.Value;
                }

                NINumber = us.NINumber;
                NHSNumber = us.NHSNumber;
            }
        }

        /// <summary>
        /// Gets or sets the name of the user as displayed on the report.
        /// </summary>
        /// <value>The name as a <see cref="string"/>.</value>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the date of birth of the user as displayed on the report.
        /// </summary>
        /// <value>The date of birth as a <see cref="DateTime"/>.</value>
        public DateTime DateOfBirth { get; set; }

        /// <summary>
        /// Gets or sets the NHS number of the user as displayed on the report.
        /// </summary>
        /// <value>The NHS number as a <see cref="string"/>.</value>
        public string NHSNumber { get; set; }

        /// <summary>
        /// Gets or sets the NI number of the user as displayed on the report.
        /// </summary>
        /// <value>The NI number as a <see cref="string"/>.</value>
        public string NINumber { get; set; }

        /// <summary>
        /// Gets or sets the initial folder to open to.
        /// </summary>
        /// <value>The initial folder as a <see cref="string"/>.</value>
        public string InitialFolder { get; set; }

        /// <summary>
        /// Gets the choose file command.
        /// </summary>
        public ICommand ChooseFileCommand { get; private set; }

        /// <summary>
        /// Gets the proceed command.
        /// </summary>
        public ICommand ProceedCommand { get; private set; }

        /// <summary>
        /// Invokes the open file dialogue to choose a filename to save to.
        /// </summary>
        private void OnChooseFile()
        {
            VMNotification(MessageAction.Export_SelectFile);
        }

        /// <summary>
        /// Gets a value indicating whether it is valid to attempt to proceed with the PDF export.
        /// </summary>
        /// <value>
        ///   <c>true</c> if it is valid to attempt proceed with the export; otherwise, <c>false</c>.
        /// </value>
        public bool CanProceed
        {
            get { return !string.IsNullOrEmpty(selectedFileName); }
        }

        /// <summary>
        /// Gets or sets the name of the selected file.
        /// </summary>
        /// <value>The name of the selected file.</value>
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
        /// Actually performs the export.
        /// </summary>
        private async void OnProceed()
        {
            if (this.CanProceed)
            {
                // These details feed the report only; they are not saved as user settings here.
                UserSettings us = new UserSettings();
                us.Name = this.Name;
                us.DateOfBirth = this.DateOfBirth;
                us.NINumber = this.NINumber;
                us.NHSNumber = this.NHSNumber;
                UserInvalidities valid = us.IsValid();
                // Only an invalid date of birth stops the export. Other invalid fields still reach
                // the report as entered.
                if (valid != UserInvalidities.Valid && (valid & UserInvalidities.InvalidDob) > 0)
                {
                    VMNotification(MessageAction.Global_FutureDoB);
                    return;
                }

                // The lists are read afresh with today's date, so the report splits past, current
                // and future as of the moment of export.
                var task1 = DatabaseManager.DataModel.ReadPastMeds(System.DateTime.Today);
                var task2 = DatabaseManager.DataModel.ReadCurrentMeds(System.DateTime.Today);
                var task3 = DatabaseManager.DataModel.ReadFutureMeds(System.DateTime.Today);
                await System.Threading.Tasks.Task.WhenAll(task1, task2, task3);
                ObservableCollection<UserMed> UserMedsPast = new ObservableCollection<UserMed>(task1.Result);
                ObservableCollection<UserMed> UserMedsCurrent = new ObservableCollection<UserMed>(task2.Result);
                ObservableCollection<UserMed> UserMedsFuture = new ObservableCollection<UserMed>(task3.Result);

                PdfWriter.Write(us, UserMedsCurrent, UserMedsPast, UserMedsFuture, this.SelectedFileName);

                // The folder is remembered only after the PDF is written, so a failed write leaves
                // the stored default as it was.
                DatabaseManager.DataModel.UpdateDefaultExportFolder(Path.GetDirectoryName(this.SelectedFileName));

                // Opens the written PDF with the shell's default handler for its file type.
                Process.Start(this.SelectedFileName);
                VMNotification(MessageAction.Global_Close);
            }
        }
    }
}
