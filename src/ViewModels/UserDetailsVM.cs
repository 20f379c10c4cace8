namespace Trakker.ViewModels
{
    using System;
    using System.Windows.Input;

    using Trakker.BaseClasses;
    using Trakker.Model;

    using Trakker.Globals;

    /// <summary>
    /// VM for the user settings.
    /// </summary>
    internal class UserDetailsVM : ViewModelBase
    {
        /// <summary>
        /// Initialises a new instance of the <see cref="UserDetailsVM"/> class
        /// </summary>
        public UserDetailsVM()
        {
            // The date-of-birth picker is bounded from Defaults.DoB to today, and a new user
            // starts at the lower bound.
            DateOfBirth = MinimumDate = Defaults.DoB;
            MaximumDate = DateTime.Today;
            SaveCommand = new RelayCommand(OnSave);
            ClearCommand = new RelayCommand(OnRequestClearConfirmation);
            CloseCommand = new RelayCommand(OnClose);

            Approvers = DatabaseManager.DataModel.ReadMedAuthorities();

            UserSettings us = DatabaseManager.DataModel.ReadUserPreferences();
            // With no stored settings at all, Approver stays null and the other fields keep their
            // defaults.
            if (us != null)
            {
                Name = us.Name;
                if (us.DateOfBirth.HasValue)
                {
                    DateOfBirth = us.DateOfBirth.Value;
                }

                NINumber = us.NINumber;
                NHSNumber = us.NHSNumber;
                if (us.Approver != null)
                {
                    Approver = Approvers.Find(us.Approver.Id);
                }
                else
                {
                    // With settings but no stored authority, the first listed one is chosen. This
                    // requires at least one authority.
                    Approver = Approvers[0];
                }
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
        /// Gets or sets the approver.
        /// </summary>
        /// <value>The approver.</value>
        public ApprovalAuthority Approver { get; set; }

        /// <summary>
        /// Gets the approval authorities from which to choose.
        /// </summary>
        /// <value>The approval authorities.</value>
        public ApprovalAuthorities Approvers { get; private set; }

        /// <summary>
        /// Gets or sets the bounds of the date range in which the user's date of birth can fall.
        /// </summary>
        /// <value>The minimum date.</value>
        public DateTime MinimumDate { get; set; }

        /// <summary>
        /// Gets or sets the maximum date.
        /// </summary>
        /// <value>The maximum date.</value>
        public DateTime MaximumDate { get; set; }

        /// <summary>
        /// Gets the save command.
        /// </summary>
        public ICommand SaveCommand { get; private set; }

        /// <summary>
        /// Gets the clear command.
        /// </summary>
        public ICommand ClearCommand { get; private set; }

        /// <summary>
        /// Gets the close command.
        /// </summary>
        public ICommand CloseCommand { get; private set; }

        /// <summary>
        /// Causes a Yes/No confirmation to be requested.
        /// </summary>
        private void OnRequestClearConfirmation()
        {
            VMNotification(MessageAction.UserDetails_ConfirmClear);
        }

        /// <summary>
        /// call when [executing save command].
        /// Saves the user settings if they pass validation.
        /// </summary>
        private void OnSave()
        {
            UserSettings us = new UserSettings();
            us.Name = this.Name;
            us.DateOfBirth = this.DateOfBirth;
            us.NINumber = this.NINumber;
            us.NHSNumber = this.NHSNumber;
            us.Approver = this.Approver;
            // Any invalid field blocks the save. A message is shown only when the date of birth is
            // the sole problem; combined problems return without one.
            UserInvalidities valid = us.IsValid();
            if (valid != UserInvalidities.Valid)
            {
                if (valid == UserInvalidities.InvalidDob)
                {
                    VMNotification(MessageAction.Global_FutureDoB);
                }

                return;
            }

            // The whole record is written, so an unset field overwrites any stored value.
            DatabaseManager.DataModel.UpdateUserSettings(us);
            VMNotification(MessageAction.UserDetails_Updated);
        }

        /// <summary>
        /// Clears this instance.
        /// </summary>
        public void OnClear()
        {
            // This clears the settings by writing an empty record, with a null date and approver.
            // ClearCommand only asks for confirmation; the view calls this afterwards.
            UserSettings us = new UserSettings();
            us.Name = string.Empty;
            us.DateOfBirth = null;
            us.NINumber = string.Empty;
            us.NHSNumber = string.Empty;
            us.Approver = null;
            DatabaseManager.DataModel.UpdateUserSettings(us);
            VMNotification(MessageAction.UserDetails_Cleared);
        }

        /// <summary>
        /// Closes this instance.
        /// </summary>
        private void OnClose()
        {
            VMNotification(MessageAction.Global_Close);
        }
    }
}
