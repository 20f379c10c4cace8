namespace Trakker.ViewModels
{
    using System.Collections.ObjectModel;
    using System.Reflection;

    using Trakker.BaseClasses;
    using Trakker.Model;

    using Trakker.Globals;

    /// <summary>
    /// VM for the about window.
    /// </summary>
    public class AboutVM : ViewModelBase
    {
        /// <summary>
        /// Gets the version of the application.
        /// </summary>
        /// <value>The version as a <see cref="string"/>.</value>
        public string Version { get; private set; }

        /// <summary>
        /// Gets the collection of events in reference medicine's history.
        /// </summary>
        /// <value>A collection of <see cref="TrakkerEvent"/>s.</value>
        public ObservableCollection<TrakkerEvent> Events { get; private set; }

        /// <summary>
        /// Initialises a new instance of the <see cref="AboutVM"/> class.
        /// </summary>
        public AboutVM()
        {
            Version = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            // The history is read once here; events recorded later appear only in a new instance.
            Events = new ObservableCollection<TrakkerEvent>(DatabaseManager.DataModel.ReadRefMedHistory());
        }
    }
}
