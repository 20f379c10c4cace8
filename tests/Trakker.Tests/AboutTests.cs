/*
 * Checks that the about view model shows the assembly's version and the update history newest
 * first. It writes straight to the live database an update row whose FileTime exceeds every
 * existing one, then expects that row to head the list.
 */
using System.Data.SQLite;
using System.Linq;
using Trakker.ViewModels;
using Xunit;

namespace Trakker.Tests
{
    public class AboutTests
    {
        public AboutTests()
        {
            TestSupport.Start();
        }

        [Fact]
        public void AboutShowsTheVersionAndTheHistoryNewestFirst()
        {
            string label = TestSupport.UniqueName("Later list");
            using (var connection = new SQLiteConnection("URI=file:" + TestSupport.LiveFile))
            using (var command = new SQLiteCommand("INSERT INTO RefMedUpdates(Label, FileTime) VALUES (@label, (SELECT MAX(FileTime) FROM RefMedUpdates) + 86400)", connection))
            {
                connection.Open();
                command.Parameters.AddWithValue("@label", label);
                command.ExecuteNonQuery();
            }

            var about = new AboutVM();
            Assert.Equal(typeof(AboutVM).Assembly.GetName().Version.ToString(), about.Version);
            Assert.Equal(label, about.Events.First().Name);
            Assert.Contains(about.Events, e => e.Name == "Initial reference list");
        }
    }
}
