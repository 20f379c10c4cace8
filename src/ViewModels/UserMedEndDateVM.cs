namespace Trakker.ViewModels
{
    using System;
    using System.Windows.Input;

    using Trakker.BaseClasses;
    using Trakker.Model;

    using Trakker.Globals;

    /// <summary>
    /// VM for the end date determination on a termination of a user medication.
    /// </summary>
    internal class UserMedEndDateVM : ViewModelBase
    {
        /// <summary>
        /// Initialises a new instance of the  <see cref="UserMedEndDateVM"/> class.
        /// </summary>
        public UserMedEndDateVM()
        {
            // Both commands just record the choice and close; the caller reads ClosureType and
            // EndDate afterwards.
            SetEndDateCommand = new RelayCommand(OnSetEndDate);
            DeleteMedCommand = new RelayCommand(OnDelete);
        }

        /// <summary>
        /// Gets or sets the minimum allowed end date.
        /// </summary>
        /// <value>The minimum end date.</value>
        public DateTime? MinimumEndDate { get; set; }

        /// <summary>
        /// Gets or sets the stored end date.
        /// </summary>
        private DateTime endDate { get; set; }

        /// <summary>
        /// Gets or sets the end date.
        /// </summary>
        /// <value>The end date.</value>
        public DateTime EndDate
        {
            get
            {
                return endDate;
            }

            set
            {
                this.endDate = value;
                // Only EndDate is announced, unlike the full refreshes used by other setters here.
                OnPropertyChanged("EndDate");
            }
        }

        /// <summary>
        /// Gets the closure type.
        /// </summary>
        /// <value>The type of the closure.</value>
        public UserMedClosureType ClosureType { get; private set; }

        /// <summary>
        /// Gets the set end date command.
        /// </summary>
        public ICommand SetEndDateCommand { get; private set; }

        /// <summary>
        /// Gets the delete medication command.
        /// </summary>
        public ICommand DeleteMedCommand { get; private set; }

        /// <summary>
        /// Ends this instance.
        /// </summary>
        private void OnSetEndDate()
        {
            // If the control is closed any other way, ClosureType keeps its default value.
            ClosureType = UserMedClosureType.SetEndDate;
            VMNotification(MessageAction.Global_Close);
        }

        /// <summary>
        /// Deletes this instance.
        /// </summary>
        private void OnDelete()
        {
            // Records the choice only; the record is deleted by the caller, not here.
            ClosureType = UserMedClosureType.Delete;
            VMNotification(MessageAction.Global_Close);
        }
    }
}
