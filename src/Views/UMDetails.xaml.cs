/*
 * A medication-details dialog driven by messages from its MedDetailsVM. Load passes a medication
 * token to the view model before the dialog is shown. Busy and Normal messages swap the reference
 * list for a wait animation and back. Other messages copy a selected reference medication into the
 * entry box or show validation warnings. Ending a medication opens a second dialog, seeded from
 * the view model. Its choice is applied only if that dialog returns true.
 */
using System;
using System.Windows;
using Trakker.ViewModels;
using Trakker.BaseClasses;
using Trakker.Resources;

namespace Trakker.Views
{
    /// <summary>
    /// Interaction logic for UMDetails.xaml
    /// </summary>
    public partial class UMDetails : ViewBase
    {
        public UMDetails()
        {
            InitializeComponent();
        }

        protected override void OnMessageReceived(object sender, MessageEventArgs e)
        {
            if (e == null) throw new ArgumentNullException("e");
            // This local is named DataContext, so for the rest of the method that name means the
            // cast view model, not the window property.
            MedDetailsVM DataContext = this.DataContext as MedDetailsVM;

            switch (e.Action)
            {
                case MessageAction.Global_Busy:
                    // Hidden, not Collapsed, so the list keeps its layout space while the
                    // animation shows.
                    lstReferenceMeds.Visibility = Visibility.Hidden;
                    aniWait.Visibility = Visibility.Visible;
                    break;
                case MessageAction.Global_Normal:
                    aniWait.Visibility = Visibility.Hidden;
                    lstReferenceMeds.Visibility = Visibility.Visible;
                    break;
                case MessageAction.MedDetails_AdoptReferenceMed:
                    txtMedEntry.Text = DataContext.SelectedReferenceMed;
                    break;
                case MessageAction.MedDetails_ShortName:
                    MessageBox.Show(Constants.MedDetails_NameLength, Constants.ApplicationName, MessageBoxButton.OK,
                        MessageBoxImage.Warning);
                    break;
                case MessageAction.MedDetails_Dates:
                    MessageBox.Show(Constants.MedDetails_InvDates, Constants.ApplicationName, MessageBoxButton.OK,
                        MessageBoxImage.Warning);
                    break;
                case MessageAction.MadDetails_ConfirmDelete:
                    UMEnd EndDlg = new UMEnd();
                    // Both values are pushed into the end dialog before it opens, so it starts
                    // with the view model's minimum date and current end date.
                    EndDlg.MinimumDate = DataContext.MinimumAllowedEndDate;
                    EndDlg.EndDate = DataContext.EndDate;
                    // Only a true result applies the closure type and end date that the user
                    // chose. Any other result discards them.
                    if (EndDlg.ShowDialog() == true)
                        DataContext.TerminateMed(EndDlg.ActualDialogResult, EndDlg.EndDate);
                    EndDlg = null;
                    break;
                case MessageAction.Global_Close:
                    Close();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Must run before ShowDialog. It needs DataContext to be a MedDetailsVM, which the XAML
        /// provides.
        /// </summary>
        public void Load(string token)
        {
            (this.DataContext as MedDetailsVM).Load(token);
        }
    }
}
