/*
 * A modal dialog that chooses the database file for a reference-medication update. On request it
 * shows an open-file dialog and stores the choice in the view model. It warns when the view model
 * reports a missing file. On Proceed it copies the chosen path into SelectedFile and closes with a
 * true result. The caller checks that result before it reads the path.
 */
using System;
using System.Windows;
using Trakker.BaseClasses;
using Trakker.ViewModels;
using Microsoft.Win32;
using Trakker.Resources;

namespace Trakker.Views
{
    /// <summary>
    /// Interaction logic for RefMedUpdSel.xaml
    /// </summary>
    public partial class RefMedUpdSel : ViewBase
    {
        /// <summary>
        /// Set only on Proceed, so after a cancelled dialog it keeps its earlier value, null on a
        /// new instance.
        /// </summary>
        public string SelectedFile { set; get; }
        public RefMedUpdSel()
        {
            InitializeComponent();
        }

        protected override void OnMessageReceived(object sender, MessageEventArgs e)
        {
            if (e == null) throw new ArgumentNullException("e");
            RefMedsUpdSelVM VM = this.DataContext as RefMedsUpdSelVM;

            switch (e.Action)
            {
                case MessageAction.RefMedsUpdate_SelectFile:
                    OpenFileDialog ofd = new OpenFileDialog();
                    // Database files are the default filter. CheckFileExists and CheckPathExists
                    // stop the dialog from accepting a path that is not there.
                    ofd.Filter = "Meditrak Databases (*.db)|*.db|All files (*.*)|*.*";
                    ofd.CheckFileExists = true;
                    ofd.CheckPathExists = true;
                    ofd.Multiselect = false;
                    ofd.InitialDirectory = VM.InitialFolder;
                    if (ofd.ShowDialog() == true)
                    {
                        VM.SelectedFileName = ofd.FileName;
                    }
                    break;
                case MessageAction.RefMedUpdate_FileNotExist:
                    MessageBox.Show(Constants.FileNotExist, Constants.ApplicationName, MessageBoxButton.OK,
                        MessageBoxImage.Warning);
                    break;
                case MessageAction.RefMedsUpdate_Proceed:
                    SelectedFile = VM.SelectedFileName;
                    // Setting DialogResult makes the ShowDialog call return true, which tells the
                    // caller to start the update.
                    DialogResult = true;
                    Close();
                    break;
                default: break;
            }
        }
    }
}
