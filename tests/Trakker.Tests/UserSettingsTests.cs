/*
 * Tests that the user-details view model saves settings to DatabaseManager.DataModel, refuses a
 * future date of birth, and clears only after confirmation. xUnit builds the class anew for each
 * test, so every test snapshots the stored preferences in the constructor and restores them in
 * Dispose. Assertions check the messages collected by Sent() and re-read the stored settings.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Trakker.BaseClasses;
using Trakker.Globals;
using Trakker.Model;
using Trakker.ViewModels;
using Xunit;

namespace Trakker.Tests
{
    public class UserSettingsTests : IDisposable
    {
        private readonly UserSettings original;

        public UserSettingsTests()
        {
            TestSupport.Start();
            original = DatabaseManager.DataModel.ReadUserPreferences();
        }

        // The other jobs search with the stored authority, so each test puts the settings back.
        public void Dispose()
        {
            DatabaseManager.DataModel.UpdateUserSettings(original);
        }

        [Fact]
        public void SaveStoresTheSettingsThatTheDialogShows()
        {
            var details = new UserDetailsVM();
            details.Name = "Grace Hopper";
            details.DateOfBirth = new DateTime(1966, 12, 9);
            details.NINumber = "QQ123456C";
            details.NHSNumber = "943 476 5919";
            details.Approver = details.Approvers.Find("2");
            // Taken before the command runs so the list holds the save's messages; Assert.Single
            // fails if there is not exactly one.
            var sent = details.Sent();
            details.SaveCommand.Execute(null);
            Assert.Equal(MessageAction.UserDetails_Updated, Assert.Single(sent));

            // A fresh instance shows the values came back from storage, not from the first object.
            var shown = new UserDetailsVM();
            Assert.Equal("Grace Hopper", shown.Name);
            Assert.Equal(new DateTime(1966, 12, 9), shown.DateOfBirth);
            Assert.Equal("QQ123456C", shown.NINumber);
            Assert.Equal("943 476 5919", shown.NHSNumber);
            Assert.Equal("2", shown.Approver.Id);
        }

        [Fact]
        public void AFutureDateOfBirthIsRefusedAndNothingIsStored()
        {
            var details = new UserDetailsVM();
            details.Name = TestSupport.UniqueName("Future");
            // Tomorrow is always in the future whenever the test runs.
            details.DateOfBirth = DateTime.Today.AddDays(1);
            var sent = details.Sent();
            details.SaveCommand.Execute(null);

            Assert.Equal(MessageAction.Global_FutureDoB, Assert.Single(sent));
            // The stored name still matches the snapshot, so the refused save wrote nothing.
            Assert.Equal(original.Name, DatabaseManager.DataModel.ReadUserPreferences().Name);
        }

        [Fact]
        public void ClearStoresNothingUntilOnClear()
        {
            var details = new UserDetailsVM { Name = "Alan Turing", DateOfBirth = new DateTime(1972, 6, 23) };
            details.SaveCommand.Execute(null);

            // Taken after the save, so sent[0] is the confirm request and sent[1] the cleared
            // message.
            var sent = details.Sent();
            details.ClearCommand.Execute(null);
            Assert.Equal(MessageAction.UserDetails_ConfirmClear, Assert.Single(sent));
            Assert.Equal("Alan Turing", DatabaseManager.DataModel.ReadUserPreferences().Name);

            // Calling OnClear directly acts as the confirmed answer.
            details.OnClear();
            Assert.Equal(MessageAction.UserDetails_Cleared, sent[1]);
            UserSettings cleared = DatabaseManager.DataModel.ReadUserPreferences();
            // The name is emptied to an empty string, while the date and approver become null.
            Assert.Equal(string.Empty, cleared.Name);
            Assert.Null(cleared.DateOfBirth);
            Assert.Null(cleared.Approver);
        }
    }
}
