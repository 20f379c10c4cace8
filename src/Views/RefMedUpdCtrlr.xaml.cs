/*
 * A progress window for updating reference medications from a chosen database file. The caller
 * sets SelectedFile before showing it, and the setter hands the path to the view model. Busy
 * messages switch to a wait cursor. Completion restores the cursor, reports success and ends the
 * whole application.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Trakker.ViewModels;
using Trakker.BaseClasses;
using Trakker.Resources;

namespace Trakker.Views
{
    /// <summary>
    /// Interaction logic for RefMedUpdCtrlr.xaml
    /// </summary>
    public partial class RefMedUpdCtrlr :ViewBase
    {
        private RefMedUpdCtrlrVM MyVM;
        private string selectedFile;
        public RefMedUpdCtrlr()
        {
            InitializeComponent();
            // The view model must come from the XAML. The constructor throws if
            // InitializeComponent did not set a RefMedUpdCtrlrVM as DataContext.
            MyVM = this.DataContext as RefMedUpdCtrlrVM;
            if (MyVM == null) throw new ArgumentException("VM");
        }
        public string SelectedFile
        {
            set
            {
                selectedFile = value;
                // The path is kept both locally and in the view model. It must be set before
                // ShowDialog, as the view model reads it from there.
                MyVM.SelectedFile = value;
            }
            get { return selectedFile; }
        }


        protected override void OnMessageReceived(object sender, MessageEventArgs e)
        {
            if (e == null) throw new ArgumentNullException("e");
            switch (e.Action)
            {
                case MessageAction.Global_Busy:
                    this.Cursor = Cursors.Wait;
                    break;
                case MessageAction.RefMedsUpdate_Complete:
                    this.Cursor = Cursors.Arrow;
                    MessageBox.Show(Constants.UpgradeComplete, Constants.ApplicationName, MessageBoxButton.OK, MessageBoxImage.Information);
                    // Terminates the process with exit code 0, so the break below is never reached
                    // and the window never returns to its caller.
                    System.Environment.Exit(0);
                    break;
                default:
                    break;
            }
        }
    }
}
