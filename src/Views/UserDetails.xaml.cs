/*
 * A user-settings dialog that answers messages from its UserDetailsVM. It confirms a save or clear
 * with a message and then closes itself. A clear request is confirmed with the user before the
 * view model is asked to clear. It also shows the shared notice for a date of birth in the future.
 */
using System;
using System.Windows;
using Trakker.ViewModels;
using Trakker.BaseClasses;
using Trakker.Resources;

namespace Trakker.Views
{
    /// <summary>
    /// Interaction logic for UserDetails.xaml
    /// </summary>
    public partial class UserDetails : ViewBase
    {
        public UserDetails()
        {
            InitializeComponent();
        }


        protected override void OnMessageReceived(object sender, MessageEventArgs e)
        {
            if (e == null) throw new ArgumentNullException("e");
        UserDetailsVM ViewModel = this.DataContext as UserDetailsVM;
            switch (e.Action)
            {
                case MessageAction.Global_Close:
                    Close();
                    break;
                case MessageAction.UserDetails_Updated:
                    {
                        MessageBox.Show("Saved.", Constants.ApplicationName, MessageBoxButton.OK,
                            MessageBoxImage.Information);
                        this.Close();
                    }
                    break;
                case MessageAction.UserDetails_ConfirmClear:
                    {
                        // The view model clears only on Yes. Answering No leaves all values
                        // untouched and keeps the dialog open.
                        if (MessageBox.Show("Are you sure you wish to clear all persisted values?", 
                            Constants.ApplicationName, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                        {
                            ViewModel.OnClear();
                        }
                    }
                    break;
                case MessageAction.UserDetails_Cleared:
                    {
                        MessageBox.Show("Cleared.", Constants.ApplicationName, MessageBoxButton.OK,
                            MessageBoxImage.Information);
                        this.Close();
                    }
                    break;
                case MessageAction.Global_FutureDoB:
                    // Only a notice; the dialog stays open so the date can be corrected.
                    MessageBox.Show(Constants.FutureDoB, Constants.ApplicationName, MessageBoxButton.OK,
                    MessageBoxImage.Information);
                    break;
                default:
                    break;
            }


        }
    }
}
