namespace Trakker.ViewModels
{
    using System;
    using System.Collections.ObjectModel;
    using System.Threading.Tasks;
    using System.Windows.Input;

    using Trakker.BaseClasses;
    using Trakker.Model;

    using Trakker.Globals;

    /// <summary>
    /// VM for the medications page.
    /// </summary>
    public class MedsVM : ViewModelBase
    {
        private UserMed selectedMed;

        /// <summary>
        /// Initialises a new instance of the <see cref="MedsVM"/> class.
        /// </summary>
        public MedsVM()
        {
            // Commands are created before RefreshMeds so they exist even while the lists are still
            // loading.
            NewMedCommand = new RelayCommand(OnNewMed);
            CloseCommand = new RelayCommand(OnClose);
            ViewDetailsCommand = new RelayCommand(OnViewDetails);
            UpdateReferenceMedssCommand = new RelayCommand(OnUpdateReferenceMeds);
            UserSettingsCommand = new RelayCommand(OnUserSettings);
            ExportCommand = new RelayCommand(OnExport);
            AboutCommand = new RelayCommand(OnAbout);
            // RefreshMeds is async void, so the constructor returns before the lists are filled.
            // They stay null until all three reads finish.
            this.RefreshMeds();
            this.selectedMed = null;
        }

        /// <summary>
        /// Gets the user's current medications.
        /// </summary>
        /// <value>The current medications as a <see cref="UserMed"/> collection.</value>
        public ObservableCollection<UserMed> UserMedsCurrent { get; private set; }

        /// <summary>
        /// Gets the user's past medications.
        /// </summary>
        /// <value>The past medications as a <see cref="UserMed"/> collection.</value>
        public ObservableCollection<UserMed> UserMedsPast { get; private set; }

        /// <summary>
        /// Gets the user's future medications.
        /// </summary>
        /// <value>The future medications as a <see cref="UserMed"/> collection.</value>
        public ObservableCollection<UserMed> UserMedsFuture { get; private set; }

        /// <summary>
        /// Gets or sets the selected medication.
        /// </summary>
        /// <value>The selected medication.</value>
        public UserMed SelectedMed
        {
            get
            {
                return this.selectedMed;
            }

            set
            {
                this.selectedMed = value;
                // A null name refreshes all bindings, so CanViewDetails is re-evaluated for the
                // new selection.
                OnPropertyChanged(null);
            }
        }

        /// <summary>
        /// Gets the new medication command.
        /// </summary>
        public ICommand NewMedCommand { get; private set; }

        /// <summary>
        /// Gets the close command.
        /// </summary>
        public ICommand CloseCommand { get; private set; }

        /// <summary>
        /// Gets the view medication details command.
        /// </summary>
        public ICommand ViewDetailsCommand { get; private set; }

        /// <summary>
        /// Gets the update reference meds command.
        /// </summary>
        public ICommand UpdateReferenceMedssCommand { get; private set; }

        /// <summary>
        /// Gets the user settings command.
        /// </summary>
        /// <value>The user settings command.</value>
        public ICommand UserSettingsCommand { get; private set; }

        /// <summary>
        /// Gets the export command.
        /// </summary>
        public ICommand ExportCommand { get; private set; }

        /// <summary>
        /// Gets the about command.
        /// </summary>
        public ICommand AboutCommand { get; private set; }

        /// <summary>
        /// Opens the New Medication dialogue.
        /// </summary>
        private void OnNewMed()
        {
            VMNotification(MessageAction.MedDetails_Launch);
        }

        /// <summary>
        /// Closes the application.
        /// </summary>
        private void OnClose()
        {
            VMNotification(MessageAction.Global_Close);
        }

        /// <summary>
        /// Updates the reference medications.
        /// </summary>
        private void OnUpdateReferenceMeds()
        {
            VMNotification(MessageAction.Medlist_Update);
        }

        /// <summary>
        /// Gets a value indicating whether this instance can view product details.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance can view product details; otherwise, <c>false</c>.
        /// </value>
        public bool CanViewDetails
        {
            get { return (this.selectedMed != null); }
        }

        /// <summary>
        /// Called when [view product details command] is invoked.
        /// </summary>
        public void OnViewDetails()
        {
            // With no selection the command does nothing.
            if (this.CanViewDetails)
            {
                // The selected record's Id goes to the view so the details control can load that
                // medication.
                MessageEventArgs args = new MessageEventArgs
                {
                    Action = MessageAction.MedDetails_Launch,
                    Arguments = this.selectedMed.Id
                };
                VMNotification(args);
            }
        }

        /// <summary>
        /// Refreshes the user's medication lists.
        /// </summary>
        public async void RefreshMeds()
        {
            // All three reads split the record around today's date and run concurrently. The wait
            // below completes only when all three are done.
            var task1 = DatabaseManager.DataModel.ReadPastMeds(System.DateTime.Today);
            var task2 = DatabaseManager.DataModel.ReadCurrentMeds(System.DateTime.Today);
            var task3 = DatabaseManager.DataModel.ReadFutureMeds(System.DateTime.Today);
            await Task.WhenAll(task1, task2, task3);
            // The collections are replaced, not refilled, so bindings pick up the new lists only
            // through the notification below.
            UserMedsPast = new ObservableCollection<UserMed>(task1.Result);
            UserMedsCurrent = new ObservableCollection<UserMed>(task2.Result);
            UserMedsFuture = new ObservableCollection<UserMed>(task3.Result);
            OnPropertyChanged(null);
        }

        /// <summary>
        /// called when [about].
        /// Shows details about the program and reference database.
        /// </summary>
        private void OnAbout()
        {
            VMNotification(MessageAction.Medlist_About);
        }

        /// <summary>
        /// Shows the user settings.
        /// </summary>
        private void OnUserSettings()
        {
            VMNotification(MessageAction.Medlist_UserSettings);
        }

        /// <summary>
        /// Exports the current database to PDF.
        /// </summary>
        private void OnExport()
        {
            // With nothing to report the user is told so, and the export view is not opened.
            if (!this.CanExport)
            {
                VMNotification(MessageAction.Medlist_NoExportData);
                return;
            }

            VMNotification(MessageAction.Medlist_Export);
        }

        /// <summary>
        /// Gets a value indicating whether this instance has some user medications.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance has user medications; otherwise, <c>false</c>.
        /// </value>
        public bool CanExport
        {
            get
            {
                try
                {
                    // The lists are null until the first RefreshMeds completes, and that case
                    // counts as nothing to export.
                    return (UserMedsCurrent.Count > 0 || UserMedsFuture.Count > 0 || UserMedsPast.Count > 0);
                }
                catch (NullReferenceException)
                {
                    return (false);
                }
            }
        }
    }
}
