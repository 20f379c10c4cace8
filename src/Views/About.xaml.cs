/*
 * A dialog window that shows the About content from its XAML and ignores every message it
 * receives.
 */
using System.Windows;
using Trakker.BaseClasses;

namespace Trakker.Views
{
    /// <summary>
    /// Interaction logic for About.xaml
    /// </summary>
    public partial class About : ViewBase
    {
        public About()
        {
            InitializeComponent();
        }

        protected override void OnMessageReceived(object sender, MessageEventArgs e)
        {
        }
    }
}
