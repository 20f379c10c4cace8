/*
 * An export dialog that reacts to messages from its view model, which it reads from DataContext.
 * It can close itself, ask the user for a target file, or warn about a future date of birth. When
 * the user picks a file, the path is written back to the view model. This lets the export itself
 * use the chosen path.
 */
using System;
using System.Windows;
using Trakker.ViewModels;
using Trakker.BaseClasses;
using Trakker.Resources;
using Microsoft.Win32;

namespace Trakker.Views
{
    /// <summary>
    /// Interaction logic for Export.xaml
    /// </summary>
    public partial class Export : ViewBase
    {
        public Export()
        {
            InitializeComponent();
        }


        protected override void OnMessageReceived(object sender, MessageEventArgs e)
        {
            if (e == null) throw new ArgumentNullException("e");
            // Read once per message; only the file-selection case uses it.
            ExportVM ViewModel = this.DataContext as ExportVM;

            switch (e.Action)
            {
                case MessageAction.Global_Close:
                    this.Close();
                    break;
                case MessageAction.Export_SelectFile:
                    SaveFileDialog sfd = new SaveFileDialog();
                    // PDF is the first filter entry, so the dialog starts with PDF files selected.
                    sfd.Filter = "PDF file (*.pdf)|*.pdf|All files (*.*)|*.*";
                    sfd.InitialDirectory = ViewModel.InitialFolder;
                    // ShowDialog returns true only when the user confirms, so cancelling leaves
                    // the view model's file name as it was.
                    if (sfd.ShowDialog() == true)
                    {
                        ViewModel.SelectedFileName = sfd.FileName;
                    }
                    break;
                case MessageAction.Global_FutureDoB:
                    MessageBox.Show(Constants.FutureDoB, Constants.ApplicationName, MessageBoxButton.OK,
                    MessageBoxImage.Information);
                    break;
                default: break;
            }
        }
    }
}
