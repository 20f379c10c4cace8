using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Threading.Tasks;
using Trakker.BaseClasses;
using Trakker.Globals;
using Trakker.ViewModels;
using Xunit;

namespace Trakker.Tests
{
    /// <summary>
    /// Points the per-user data folder at a fresh temporary folder before DatabaseManager's first
    /// use. Every test class calls Start in its constructor.
    /// </summary>
    internal static class TestSupport
    {
        public static readonly string ConfigHome = Path.Combine(Path.GetTempPath(), "trakker-tests-" + Guid.NewGuid().ToString("N"));

        static TestSupport()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", ConfigHome);
        }

        /// <summary>
        /// The live database file that DatabaseManager opened.
        /// </summary>
        public static string LiveFile => Path.Combine(DatabaseManager.DatabasePath, DatabaseManager.DatabaseStem + DatabaseManager.DatabaseSuffix);

        public static void Start()
        {
            // Touching DatabaseManager runs its static constructor, which opens the live file.
            Assert.NotNull(DatabaseManager.DataModel);
        }

        /// <summary>
        /// A MedsVM made as Meds.xaml makes it, once its lists are read.
        /// </summary>
        public static async Task<MedsVM> Lists()
        {
            var meds = new MedsVM();
            var refreshed = meds.Refreshed();
            // UserMedsFuture is the last list that RefreshMeds sets.
            if (meds.UserMedsFuture == null)
            {
                await refreshed.Within();
            }
            return meds;
        }

        /// <summary>
        /// Saves a new medication through the details dialog, as New in the main window does.
        /// </summary>
        public static async Task SaveNew(string name, DateTime? start = null, DateTime? end = null)
        {
            var details = new MedDetailsVM { SearchTerm = name };
            if (start.HasValue)
            {
                details.CustomStartDate = true;
                details.StartDate = start.Value;
            }
            if (end.HasValue)
            {
                details.CustomEndDate = true;
                details.EndDate = end.Value;
            }
            var closed = details.Next(MessageAction.Global_Close);
            details.SaveCommand.Execute(null);
            await closed.Within();
        }

        public static string UniqueName(string stem)
        {
            return stem + " " + Guid.NewGuid().ToString("N").Substring(0, 8);
        }

        /// <summary>
        /// Collects every message that the view model sends from now on.
        /// </summary>
        public static List<MessageAction> Sent(this ViewModelBase vm)
        {
            var sent = new List<MessageAction>();
            vm.VMMessage += (s, e) => sent.Add(e.Action);
            return sent;
        }

        /// <summary>
        /// Completes with the next message of the given action that the view model sends.
        /// </summary>
        public static Task<MessageEventArgs> Next(this ViewModelBase vm, MessageAction action)
        {
            var done = new TaskCompletionSource<MessageEventArgs>();
            EventHandler<MessageEventArgs> handler = null;
            handler = (s, e) =>
            {
                if (e.Action == action)
                {
                    vm.VMMessage -= handler;
                    done.TrySetResult(e);
                }
            };
            vm.VMMessage += handler;
            return done.Task;
        }

        /// <summary>
        /// Completes when the view model refreshes all its bindings.
        /// </summary>
        public static Task Refreshed(this INotifyPropertyChanged vm)
        {
            var done = new TaskCompletionSource<bool>();
            PropertyChangedEventHandler handler = null;
            handler = (s, e) =>
            {
                if (string.IsNullOrEmpty(e.PropertyName))
                {
                    vm.PropertyChanged -= handler;
                    done.TrySetResult(true);
                }
            };
            vm.PropertyChanged += handler;
            return done.Task;
        }

        public static async Task<T> Within<T>(this Task<T> task)
        {
            Assert.True(await Task.WhenAny(task, Task.Delay(20000)) == task, "timed out");
            return await task;
        }

        public static async Task Within(this Task task)
        {
            Assert.True(await Task.WhenAny(task, Task.Delay(20000)) == task, "timed out");
            await task;
        }
    }
}
