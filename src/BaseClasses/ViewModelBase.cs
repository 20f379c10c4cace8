using System;
using System.ComponentModel;

namespace Trakker.BaseClasses
{
    /// <summary>
    /// Base of every view model. ViewBase subscribes to VMMessage when its window loads.
    /// </summary>
    public abstract class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public event EventHandler<MessageEventArgs> VMMessage;

        /// <summary>
        /// A null or empty name tells the bindings that every property changed.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected void VMNotification(MessageAction action)
        {
            VMNotification(new MessageEventArgs { Action = action });
        }

        protected void VMNotification(MessageEventArgs args)
        {
            VMMessage?.Invoke(this, args);
        }
    }
}
