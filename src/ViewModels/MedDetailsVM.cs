namespace Trakker.ViewModels
{
    using System;
    using System.Collections.ObjectModel;
    using System.Windows.Input;

    using Trakker.BaseClasses;
    using Trakker.Model;

    using Trakker.Globals;

    /// <summary>
    /// VM for the medication details user control
    /// </summary>
    public class MedDetailsVM : ViewModelBase
    {
        /// <summary>
        /// Null or empty until a saved medication is loaded. CanDelete and the create-or-update
        /// choice in OnSave both depend on it.
        /// </summary>
        private string Id;

        /// <summary>
        /// Load writes these fields directly so that no per-field notification is raised. Load
        /// raises one refresh at the end instead.
        /// </summary>
        private bool customStartDate;

        private bool customEndDate;

        /// <summary>
        /// Initialises a new instance of the <see cref="MedDetailsVM"/> class.
        /// </summary>
        public MedDetailsVM()
        {
            // Defaults for a new entry. The dates only take effect once the matching custom flag
            // is set.
            AlreadyStarted = true;
            Ongoing = true;
            StartDate = System.DateTime.Today;
            EndDate = System.DateTime.Today;
            SearchTerm = string.Empty;
            MedSearchResults = new ObservableCollection<string>();
            // A fresh authority list is read, so the stored preference is matched by Id below
            // rather than used as an object.
            Approvers = DatabaseManager.DataModel.ReadMedAuthorities();

            UserSettings us = DatabaseManager.DataModel.ReadUserPreferences();
            // With no stored preference, SelectedApprover stays null and is passed as null to the
            // search.
            if (us != null && us.Approver != null)
            {
                SelectedApprover = Approvers.Find(us.Approver.Id);
            }

            MedSearchCommand = new RelayCommand(OnMedSearch);
            MedSelectCommand = new RelayCommand(OnMedSelect);
            CloseCommand = new RelayCommand(OnClose);
            SaveCommand = new RelayCommand(OnSave);
            RemoveCommand = new RelayCommand(OnRemove);
        }

        /// <summary>
        /// Gets or sets the medication that the user has searched for.
        /// </summary>
        /// <value>The medication search term as a <see cref="string"/>.</value>
        public string SearchTerm { get; set; }

        /// <summary>
        /// Gets or sets the medication that has been selected by the user.
        /// </summary>
        /// <value>The selected medication as a <see cref="string"/>.</value>
        public string SelectedReferenceMed { get; set; }

        /// <summary>
        /// Gets or sets the optional notes for this user medication.
        /// </summary>
        /// <value>The notes as a <see cref="string"/>.</value>
        public string Notes { get; set; }

        /// <summary>
        /// Gets or sets whether the medication is already started.
        /// </summary>
        /// <value>
        ///   <c>true</c> the medication is already started; otherwise, <c>false</c>.
        /// </value>
        public bool AlreadyStarted { get; set; }

        /// <summary>
        /// Gets or sets whether the medication is ongoing.
        /// </summary>
        /// <value>
        ///   <c>true</c> if the medication is ongoing; otherwise, <c>false</c>.
        /// </value>
        public bool Ongoing { get; set; }

        /// <summary>
        /// Gets or sets the custom start date of the medication.
        /// This only has a meaning if the <see cref="CustomStartDate"/> property is set.
        /// </summary>
        /// <value>The start date as a <see cref="DateTime"/>.</value>
        public DateTime StartDate { get; set; }

        /// <summary>
        /// Gets or sets the custom end date of the medication.
        /// This only has a meaning if the <see cref="CustomEndDate"/> property is set.
        /// </summary>
        /// <value>The start date as a <see cref="DateTime"/>.</value>
        public DateTime EndDate { get; set; }

        /// <summary>
        /// Gets a value indicating whether this instance can save data.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance can save data; otherwise, <c>false</c>.
        /// </value>
        public bool CanSaveData { get; private set; }

        /// <summary>
        /// Gets or sets the results of a medication search.
        /// </summary>
        /// <value>A collection of results as <see cref="string"/>s.</value>
        public ObservableCollection<string> MedSearchResults { get; set; }

        /// <summary>
        /// Gets the approval authorities to show in the selection list.
        /// </summary>
        /// <value>The approval authorities.</value>
        public ApprovalAuthorities Approvers { get; private set; }

        /// <summary>
        /// Gets or sets the currently selected approval authority.
        /// </summary>
        /// <value>The selected approver.</value>
        public ApprovalAuthority SelectedApprover { get; set; }

        /// <summary>
        /// Gets the medication search command.
        /// </summary>
        public ICommand MedSearchCommand { get; private set; }

        /// <summary>
        /// Gets the medication selection command.
        /// </summary>
        public ICommand MedSelectCommand { get; private set; }

        /// <summary>
        /// Gets the close command.
        /// </summary>
        public ICommand CloseCommand { get; private set; }

        /// <summary>
        /// Gets the save command.
        /// </summary>
        public ICommand SaveCommand { get; private set; }

        /// <summary>
        /// Gets the remove command.
        /// </summary>
        public ICommand RemoveCommand { get; private set; }

        /// <summary>
        /// Searches the medication database using the current terms.
        /// </summary>
        private async void OnMedSearch()
        {
            // A null or empty term does nothing: no busy state is sent and earlier results remain.
            if (!string.IsNullOrEmpty(SearchTerm))
            {
                VMNotification(MessageAction.Global_Busy);
                MedSearchResults.Clear();
                // An empty property name refreshes every binding, so the cleared list shows before
                // the search starts.
                OnPropertyChanged(string.Empty);
                foreach (string s in await DatabaseManager.DataModel.MedSearch(SelectedApprover, SearchTerm))
                {
                    // Results are trimmed, so a name adopted through OnMedSelect carries no
                    // surrounding spaces.
                    MedSearchResults.Add(s.Trim());
                }

                OnPropertyChanged("MedSearchResults");
                VMNotification(MessageAction.Global_Normal);
            }
        }

        /// <summary>
        /// Loads and populates this user control using the specified identifier.
        /// </summary>
        /// <param name="id">The identifier.</param>
        public void Load(string id)
        {
            // An unknown id leaves the defaults and no Id, so the control then behaves as a new
            // entry.
            UserMed um = DatabaseManager.DataModel.ReadUserMed(id);
            if (um != null)
            {
                Id = um.Id;
                // The stored name goes into SearchTerm because OnSave saves SearchTerm as the
                // name.
                SearchTerm = um.Name;
                Notes = um.Notes;
                if (um.StartDate.HasValue)
                {
                    this.customStartDate = true;
                    StartDate = um.StartDate.Value;
                }
                else
                {
                    AlreadyStarted = true;
                }

                if (um.EndDate.HasValue)
                {
                    this.customEndDate = true;
                    EndDate = um.EndDate.Value;
                }
                else
                {
                    Ongoing = true;
                }

                // One refresh of all bindings covers the fields set above without going through
                // their setters.
                OnPropertyChanged(string.Empty);
            }
        }

        /// <summary>
        /// Causes this user control to use the selected medication.
        /// </summary>
        private void OnMedSelect()
        {
            // Copying the selection into SearchTerm makes it the name that OnSave will store.
            SearchTerm = SelectedReferenceMed;
            VMNotification(MessageAction.MedDetails_AdoptReferenceMed);
        }

        /// <summary>
        /// Closes this instance.
        /// </summary>
        private void OnClose()
        {
            VMNotification(MessageAction.Global_Close);
        }

        /// <summary>
        /// Saves the user medication if it passes data validation.
        /// </summary>
        private async void OnSave()
        {
            // A date is stored only when its custom flag is set. Otherwise it stays null on the
            // record, whatever the date picker shows.
            UserMed um = PackUserMed(Id, SearchTerm, Notes, CustomStartDate, StartDate, CustomEndDate, EndDate);
            UserMedInvalidities valid = um.IsValid();
            // Checks run in order and only the first failure found is reported. Any failure keeps
            // the control open.
            if ((valid & UserMedInvalidities.AbsentName) > 0)
            {
                VMNotification(MessageAction.MedDetails_ShortName);
                return;
            }
            else if ((valid & UserMedInvalidities.ShortName) > 0)
            {
                VMNotification(MessageAction.MedDetails_ShortName);
                return;
            }
            else if ((valid & UserMedInvalidities.DatesInReverse) > 0)
            {
                VMNotification(MessageAction.MedDetails_Dates);
                return;
            }

            // A record with no Id is new and is created; otherwise the existing record is replaced
            // by Id.
            if (string.IsNullOrEmpty(um.Id))
            {
                await DatabaseManager.DataModel.CreateMed(um);
            }
            else
            {
                await DatabaseManager.DataModel.UpdateMed(um.Id, um);
            }

            // Close is sent only after the write; validation failures return before reaching here.
            VMNotification(MessageAction.Global_Close);
        }

        /// <summary>
        /// Gets or sets a value indicating whether the user medication has a custom start date.
        /// </summary>
        /// <value>
        ///   <c>true</c> if the user medication has a custom start date; otherwise, <c>false</c>.
        /// </value>
        public bool CustomStartDate
        {
            get
            {
                return (this.customStartDate);
            }

            set
            {
                this.customStartDate = value;
                // A null name refreshes all bindings, including MinimumAllowedEndDate, which
                // depends on this flag.
                OnPropertyChanged(null);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the user medication has a custom end date.
        /// </summary>
        /// <value>
        ///   <c>true</c> if the user medication has a custom end; otherwise, <c>false</c>.
        /// </value>
        public bool CustomEndDate
        {
            get
            {
                return (this.customEndDate);
            }

            set
            {
                this.customEndDate = value;
                // A null name refreshes all bindings, so the date pickers follow this flag.
                OnPropertyChanged(null);
            }
        }

        /// <summary>
        /// Gets a value indicating whether the selected user medication may be deleted.
        /// </summary>
        /// <value>
        ///   <c>true</c> if the selected user medication may be deleted; otherwise, <c>false</c>.
        /// </value>
        public bool CanDelete
        {
            get { return (!string.IsNullOrEmpty(Id)); }
        }

        /// <summary>
        /// Initiate the removal of the user medication.
        /// </summary>
        private void OnRemove()
        {
            if (this.CanDelete)
            {
                // Nothing is removed here. The view is asked to confirm, and TerminateMed then
                // performs the chosen closure.
                VMNotification(MessageAction.MadDetails_ConfirmDelete);
            }
        }

        /// <summary>
        /// Gets the minimum allowed end date. The end date must not fall before this date.
        /// </summary>
        /// <value>
        /// The minimum allowed end date.
        /// </value>
        public DateTime? MinimumAllowedEndDate
        {
            get
            {
                // Without a custom start date there is no lower bound. With one, e.g. a start of 3
                // March, the end may be 3 March or later.
                return (this.customStartDate ? this.StartDate : (DateTime?)null);
            }
        }

        /// <summary>
        /// Terminates the medication for current use.
        /// </summary>
        /// <param name="closureType">Type of the closure.</param>
        /// <param name="endDate">The end date.</param>
        public async void TerminateMed(UserMedClosureType closureType, DateTime endDate)
        {
            // For an unsaved entry this does nothing, not even close.
            if (this.CanDelete)
            {
                // Any other closure type closes the control without changing the record.
                if (closureType == UserMedClosureType.SetEndDate)
                {
                    await DatabaseManager.DataModel.UpdateMed(this.Id, endDate);
                }
                else if (closureType == UserMedClosureType.Delete)
                {
                    await DatabaseManager.DataModel.DeleteMed(this.Id);
                }

                VMNotification(MessageAction.Global_Close);
            }
        }

        /// <summary>
        /// Packs the user medication information for saving.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <param name="name">The name.</param>
        /// <param name="notes">The notes.</param>
        /// <param name="customStart">if set to <c>true</c> [custom start].</param>
        /// <param name="startDate">The start date.</param>
        /// <param name="customEnd">if set to <c>true</c> [custom end].</param>
        /// <param name="endDate">The end date.</param>
        /// <returns>UserMed.</returns>
        public static UserMed PackUserMed(string id, string name, string notes, bool customStart, DateTime startDate, bool customEnd, DateTime endDate)
        {
            // The id is copied as given, so a null id still marks a new record for OnSave.
            UserMed userMed = new UserMed
            {
                Id = id,
                Name = name,
                Notes = notes
            };

            if (customStart)
            {
                userMed.StartDate = startDate;
            }

            if (customEnd)
            {
                userMed.EndDate = endDate;
            }

            return (userMed);
        }
    }
}
