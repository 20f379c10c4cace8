/*
 * A small modal dialog for ending a medication. All its properties pass straight through to the
 * UserMedEndDateVM in DataContext, so the values live only in that view model. A close message
 * sets a true dialog result, which lets the caller read the closure type and end date.
 */
using System;
using System.Windows;
using Trakker.ViewModels;
using Trakker.BaseClasses;

namespace Trakker.Views
{
    /// <summary>
    /// Interaction logic for UMEnd.xaml
    /// </summary>
    public partial class UMEnd : ViewBase
    {
        public UMEnd()
        {
            InitializeComponent();
        }

        protected override void OnMessageReceived(object sender, MessageEventArgs e)
        {
            if (e == null) throw new ArgumentNullException("e");
            if (e.Action == MessageAction.Global_Close)
            {
                // Setting DialogResult on a modal window closes it and makes ShowDialog return
                // true.
                DialogResult = true;
            }
        }

        /// <summary>
        /// The earliest end date allowed, with null meaning no lower bound is set.
        /// </summary>
        public DateTime? MinimumDate
        {
            get { return (this.DataContext as UserMedEndDateVM).MinimumEndDate; }
            set { (this.DataContext as UserMedEndDateVM).MinimumEndDate = value; }
        }

        public UserMedClosureType ActualDialogResult
        {
            get { return ((DataContext as UserMedEndDateVM).ClosureType); }
        }

        public DateTime EndDate
        {
            get { return (this.DataContext as UserMedEndDateVM).EndDate; }
            set { (this.DataContext as UserMedEndDateVM).EndDate = value; }
        }
    }
}
