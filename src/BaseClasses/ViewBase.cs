/*
 * A window base that links itself to its view model after loading, sending the model's VMMessage
 * events to the subclass's OnMessageReceived.
 */
using System.Windows;

namespace Trakker.BaseClasses
{
    public abstract class ViewBase : Window
    {
        protected ViewBase()
        {
            Loaded += ViewBase_Loaded;
        }

        private void ViewBase_Loaded(object sender, RoutedEventArgs e)
        {
            // DataContext is read at Loaded, so a context set after construction is still picked
            // up. A context that is not a ViewModelBase leaves the window unsubscribed.
            BaseVM = DataContext as ViewModelBase;
            if (BaseVM != null)
            {
                BaseVM.VMMessage += OnMessageReceived;
            }
        }

        protected abstract void OnMessageReceived(object sender, MessageEventArgs e);

        // Property declarations
        // *** Hook to standard VM ***
        private ViewModelBase BaseVM { get; set; }
    }
}
