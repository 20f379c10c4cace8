/*
 * Drives the medication dialogs through their view models alone, joining them the way the window
 * code does. A message from one view model stands for opening the next window, so the test builds
 * that view model and passes on what the message carried. Each step subscribes to the message it
 * expects before running the command, so a message sent during the call is not missed. The tests
 * cover adding with a reference name, editing, ending or deleting, refused input, searching within
 * one authority, and how start and end dates place a medication in the past, current or future
 * list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Trakker.BaseClasses;
using Trakker.Globals;
using Trakker.Model;
using Trakker.ViewModels;
using Xunit;

namespace Trakker.Tests
{
    public class MedicationTests
    {
        public MedicationTests()
        {
            TestSupport.Start();
        }

        /// <summary>
        /// Selects the medication in the main window and opens its details, as Meds.xaml.cs does.
        /// </summary>
        private static async Task<MedDetailsVM> Open(string name)
        {
            var meds = await TestSupport.Lists();
            // Single fails the test if the unique name sits in no list or in several.
            meds.SelectedMed = meds.UserMedsCurrent.Concat(meds.UserMedsPast).Concat(meds.UserMedsFuture).Single(m => m.Name == name);
            var launch = meds.Next(MessageAction.MedDetails_Launch);
            meds.ViewDetailsCommand.Execute(null);
            var details = new MedDetailsVM();
            // The launch message's Arguments, as text, identify the medication to load; the test
            // passes them on unread.
            details.Load((await launch.Within()).Arguments.ToString());
            return details;
        }

        /// <summary>
        /// Remove in the details dialog, then the end dialog's choice, as UMDetails.xaml.cs joins them.
        /// </summary>
        private static async Task End(MedDetailsVM details, Func<UserMedEndDateVM, System.Windows.Input.ICommand> choice, DateTime endDate)
        {
            // Remove sends a confirmation request; the ending itself is left to TerminateMed, fed
            // by the end dialog's result.
            var confirm = details.Next(MessageAction.MadDetails_ConfirmDelete);
            details.RemoveCommand.Execute(null);
            await confirm.Within();

            // The end dialog gets the earliest end that the details allow, which the Omeprazole
            // test expects to equal the start date.
            var end = new UserMedEndDateVM { MinimumEndDate = details.MinimumAllowedEndDate, EndDate = endDate };
            var endClosed = end.Next(MessageAction.Global_Close);
            // Either choice closes the end dialog, after which its ClosureType and EndDate hold
            // what is passed back to the details view model.
            choice(end).Execute(null);
            await endClosed.Within();

            var closed = details.Next(MessageAction.Global_Close);
            // TerminateMed applies the choice and closes the details dialog, and the test waits
            // for that close before reading the lists again.
            details.TerminateMed(end.ClosureType, end.EndDate);
            await closed.Within();
        }

        private static async Task<string> ListsHolding(string name)
        {
            // Reads fresh lists and names every list holding the name, so a name in two lists
            // gives "past,current" and a deleted one gives an empty string.
            var meds = await TestSupport.Lists();
            var lists = new List<string>();
            if (meds.UserMedsPast.Any(m => m.Name == name)) lists.Add("past");
            if (meds.UserMedsCurrent.Any(m => m.Name == name)) lists.Add("current");
            if (meds.UserMedsFuture.Any(m => m.Name == name)) lists.Add("future");
            return string.Join(",", lists);
        }

        [Fact]
        public async Task AddAdoptsASearchedReferenceName()
        {
            var details = new MedDetailsVM();
            // A new details view model starts on the authority whose Id is "1".
            Assert.Equal("1", details.SelectedApprover.Id);
            // The only expected match is Paracetamol, so the search finds text inside a name and
            // not just at its start.
            details.SearchTerm = "cetam";
            // Here Global_Normal marks the end of the search.
            var found = details.Next(MessageAction.Global_Normal);
            details.MedSearchCommand.Execute(null);
            await found.Within();
            Assert.Equal(new[] { "Paracetamol" }, details.MedSearchResults);

            details.SelectedReferenceMed = "Paracetamol";
            // The saved name below shows that the selected reference name was taken over as the
            // medication name.
            var adopted = details.Next(MessageAction.MedDetails_AdoptReferenceMed);
            details.MedSelectCommand.Execute(null);
            await adopted.Within();
            string notes = TestSupport.UniqueName("two a day");
            details.Notes = notes;
            details.CustomStartDate = true;
            details.StartDate = DateTime.Today.AddDays(-3);
            var closed = details.Next(MessageAction.Global_Close);
            details.SaveCommand.Execute(null);
            await closed.Within();

            var meds = await TestSupport.Lists();
            // The unique notes pick the row, since a medication named Paracetamol may already be
            // stored by another test.
            var saved = meds.UserMedsCurrent.Single(m => m.Notes == notes);
            Assert.Equal("Paracetamol", saved.Name);
            Assert.Equal(DateTime.Today.AddDays(-3), saved.StartDate);
            Assert.Null(saved.EndDate);
        }

        [Fact]
        public async Task EditLoadsTheMedicationAndSavesTheChange()
        {
            string name = TestSupport.UniqueName("Ibuprofen");
            await TestSupport.SaveNew(name, DateTime.Today.AddDays(-5));

            var details = await Open(name);
            Assert.Equal(name, details.SearchTerm);
            // A stored start date turns CustomStartDate on, and an empty end date leaves
            // CustomEndDate off.
            Assert.True(details.CustomStartDate);
            Assert.Equal(DateTime.Today.AddDays(-5), details.StartDate);
            Assert.False(details.CustomEndDate);
            Assert.True(details.CanDelete);

            string renamed = TestSupport.UniqueName("Ibuprofen 400mg");
            // The name is edited through SearchTerm, the same field that the search reads.
            details.SearchTerm = renamed;
            details.Notes = "with food";
            details.CustomEndDate = true;
            details.EndDate = DateTime.Today.AddDays(10);
            var closed = details.Next(MessageAction.Global_Close);
            details.SaveCommand.Execute(null);
            await closed.Within();

            var meds = await TestSupport.Lists();
            // The old name is gone, so the save changed the existing row instead of adding a
            // second one.
            Assert.DoesNotContain(meds.UserMedsCurrent, m => m.Name == name);
            var saved = meds.UserMedsCurrent.Single(m => m.Name == renamed);
            Assert.Equal("with food", saved.Notes);
            Assert.Equal(DateTime.Today.AddDays(10), saved.EndDate);
        }

        [Fact]
        public async Task SettingAnEndDateMovesTheMedicationToThePast()
        {
            string name = TestSupport.UniqueName("Omeprazole");
            await TestSupport.SaveNew(name, DateTime.Today.AddDays(-20));

            var details = await Open(name);
            Assert.Equal(DateTime.Today.AddDays(-20), details.MinimumAllowedEndDate);
            // Ending yesterday should move the medication to the past list, whereas an end of
            // today still counts as current in EachMedicationFallsInOneList.
            await End(details, end => end.SetEndDateCommand, DateTime.Today.AddDays(-1));

            Assert.Equal("past", await ListsHolding(name));
            Assert.Equal(DateTime.Today.AddDays(-1), (await TestSupport.Lists()).UserMedsPast.Single(m => m.Name == name).EndDate);
        }

        [Fact]
        public async Task DeleteRemovesTheMedication()
        {
            string name = TestSupport.UniqueName("Atorvastatin");
            await TestSupport.SaveNew(name);

            var details = await Open(name);
            await End(details, end => end.DeleteMedCommand, DateTime.Today);

            // Choosing delete in the end dialog leaves the name in none of the three lists.
            Assert.Equal(string.Empty, await ListsHolding(name));
        }

        /// <summary>
        /// Names of zero or two characters break the three-character rule; a long enough name with
        /// an end one day before its start breaks the dates rule.
        /// </summary>
        [Theory]
        [InlineData("", false, MessageAction.MedDetails_ShortName)]
        [InlineData("ab", false, MessageAction.MedDetails_ShortName)]
        [InlineData("Metformin", true, MessageAction.MedDetails_Dates)]
        public async Task RefusedEntriesSendTheirMessageAndStoreNothing(string name, bool endBeforeStart, MessageAction expected)
        {
            // Counting rows before and after shows nothing was stored, whatever other tests left
            // in the shared database.
            int before = (await DatabaseManager.DataModel.ReadAllMeds()).Count();
            var details = new MedDetailsVM { SearchTerm = name };
            if (endBeforeStart)
            {
                details.CustomStartDate = true;
                details.StartDate = DateTime.Today;
                details.CustomEndDate = true;
                details.EndDate = DateTime.Today.AddDays(-1);
            }
            var sent = details.Sent();
            details.SaveCommand.Execute(null);

            // Exactly one message, the refusal, with no Global_Close after it.
            Assert.Equal(expected, Assert.Single(sent));
            Assert.Equal(before, (await DatabaseManager.DataModel.ReadAllMeds()).Count());
        }

        [Fact]
        public async Task SearchKeepsToTheChosenAuthority()
        {
            var details = new MedDetailsVM();
            // Authority "3" is chosen before searching, so the results below may hold only its
            // names.
            details.SelectedApprover = details.Approvers.Find("3");
            details.SearchTerm = "in";
            var found = details.Next(MessageAction.Global_Normal);
            details.MedSearchCommand.Execute(null);
            await found.Within();
            // The search term "in" would match names under other authorities too, so these four,
            // in this order, show the search keeps to the chosen authority.
            Assert.Equal(new[] { "Acetaminophen", "Amoxicillin", "Lisinopril", "Simvastatin" }, details.MedSearchResults);
        }

        /// <summary>
        /// Start today with no end is current; start tomorrow is future; with the default start, an
        /// end yesterday is past while an end today or tomorrow is still current.
        /// </summary>
        [Theory]
        [InlineData(0, null, "current")]
        [InlineData(1, null, "future")]
        [InlineData(null, -1, "past")]
        [InlineData(null, 0, "current")]
        [InlineData(null, 1, "current")]
        public async Task EachMedicationFallsInOneList(int? startInDays, int? endInDays, string expected)
        {
            string name = TestSupport.UniqueName("Ramipril");
            // A null offset leaves that date's Custom flag off in SaveNew, so the dialog's default
            // applies.
            await TestSupport.SaveNew(name, startInDays.HasValue ? DateTime.Today.AddDays(startInDays.Value) : (DateTime?)null,
                endInDays.HasValue ? DateTime.Today.AddDays(endInDays.Value) : (DateTime?)null);

            Assert.Equal(expected, await ListsHolding(name));
        }
    }
}
