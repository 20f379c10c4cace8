/*
 * The main medication list window, which opens the other dialogs in response to view-model
 * messages. Each dialog is shown modally, so the handler blocks until it closes. After the
 * medication-details and reference-update dialogs close, the view model reloads its list, so any
 * changes show up. Other messages open the user settings, export and about windows, or warn that
 * there is nothing to export.
 */
using System;
using System.Windows;
using Trakker.ViewModels;
using Trakker.BaseClasses;
using Trakker.Resources;

namespace Trakker.Views
{
    /// <summary>
    /// Interaction logic for Meds.xaml
    /// </summary>
    public partial class Meds : ViewBase
    {
        public Meds()
        {
            InitializeComponent();
        }

        protected override void OnMessageReceived(object sender, MessageEventArgs e)
        {
            if (e == null) throw new ArgumentNullException("e");
MedsVM ViewModel = this.DataContext as MedsVM;
            switch (e.Action)
            {
                case MessageAction.MedDetails_Launch:
                    UMDetails medDetails = new UMDetails();
                    // Arguments carries the token of an existing medication. With no arguments,
                    // the details dialog opens without loading anything.
                    if (e.Arguments != null) medDetails.Load(e.Arguments.ToString());
                    medDetails.ShowDialog();
                    // Runs after the modal dialog has closed, so the list reflects whatever the
                    // dialog saved.
                    ViewModel.RefreshMeds();
                    medDetails = null;
                    break;
                case MessageAction.Medlist_UserSettings:
                    UserDetails userDetails = new UserDetails();
                    userDetails.ShowDialog();
                    break;
                case MessageAction.Medlist_NoExportData:
                    MessageBox.Show(Constants.NoMeds, Constants.ApplicationName, MessageBoxButton.OK,
                        MessageBoxImage.Warning);
                    break;
                case MessageAction.Medlist_Export:
                    Export export = new Export();
                    export.ShowDialog();
                    break;
                case MessageAction.Medlist_About:
                    About about = new About();
                    about.ShowDialog();
                    break;
                case MessageAction.Medlist_Update:
                    RefMedUpdSel selDlg = new RefMedUpdSel();
                    // The update runs only when the selection dialog returns true, which it does
                    // only after Proceed has stored a file.
                    if (selDlg.ShowDialog() == true)
                    {
                        RefMedUpdCtrlr ctrDlg = new RefMedUpdCtrlr();
                        ctrDlg.SelectedFile = selDlg.SelectedFile;
                        ctrDlg.ShowDialog();
                    }
                    selDlg = null;
                    // Refreshes even when the selection was cancelled. A completed update exits
                    // the process first, so this line is not reached in that case.
                    ViewModel.RefreshMeds();
                    break;
                case MessageAction.Global_Close:
                    this.Close();
                    break;
                case MessageAction.Global_FutureDoB:
                    // Received here, but no warning is shown from this window.
                    break;
                default:
                    break;
            }
        }
    }
}
