/*
 * Checks the first start in the fresh folder that TestSupport names in XDG_CONFIG_HOME. The data
 * folder should be company, application and version under it, holding Trakker.db, and a medication
 * saved with default dates should appear in the current list.
 */
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Trakker.BaseClasses;
using Trakker.Globals;
using Trakker.Resources;
using Trakker.ViewModels;
using Xunit;

namespace Trakker.Tests
{
    public class StartTests
    {
        public StartTests()
        {
            TestSupport.Start();
        }

        [Fact]
        public async Task FirstStartCopiesTemplateAndListsASavedMedication()
        {
            // Built from ConfigHome, so the data folder must lie under the test's temporary
            // folder.
            string expectedFolder = Path.Combine(TestSupport.ConfigHome, Constants.ApplicationCompany, Constants.ApplicationName, Constants.ApplicationVersion);
            Assert.Equal(expectedFolder, DatabaseManager.DatabasePath);
            Assert.True(File.Exists(Path.Combine(expectedFolder, "Trakker.db")));

            string name = TestSupport.UniqueName("Paracetamol");
            var details = new MedDetailsVM();
            details.SearchTerm = name;
            var closed = details.Next(MessageAction.Global_Close);
            details.SaveCommand.Execute(null);
            await closed.Within();

            var meds = await TestSupport.Lists();
            Assert.Contains(meds.UserMedsCurrent, m => m.Name == name);
        }
    }
}
