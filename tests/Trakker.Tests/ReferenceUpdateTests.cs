/*
 * Tests swapping in a new reference database while keeping the user's data, through the two view
 * models that the window joins. RefMedsUpdSelVM checks and accepts the chosen file, and
 * RefMedUpdCtrlrVM reads its properties and runs the update. A successful update leaves a numbered
 * backup of the live file and writes over the program's template. Update and the failure test
 * therefore re-open the live file and restore the template bytes, so later tests see the original
 * list. The failure test calls CopyNewDB directly to check that a throw leaves the live file byte
 * for byte.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Trakker.BaseClasses;
using Trakker.Globals;
using Trakker.Model;
using Trakker.ViewModels;
using Xunit;

namespace Trakker.Tests
{
    public class ReferenceUpdateTests
    {
        public ReferenceUpdateTests()
        {
            TestSupport.Start();
        }

        /// <summary>
        /// A newer reference database: template.db with one more name and one more update.
        /// </summary>
        private static string NewerDatabase(string newName)
        {
            string file = Path.Combine(TestSupport.ConfigHome, Guid.NewGuid().ToString("N") + ".db");
            File.Copy(DatabaseManager.TemplateDataBase, file);
            // Adds one name under authority 1 and one update row, so the new file's count is the
            // template's plus one and its label is "Newer list".
            using (var connection = new SQLiteConnection("URI=file:" + file))
            using (var command = new SQLiteCommand("INSERT INTO ReferenceMeds(Name, AuthorityId) VALUES (@name, 1); INSERT INTO RefMedUpdates(Label, FileTime) VALUES ('Newer list', 1798761600);", connection))
            {
                connection.Open();
                command.Parameters.AddWithValue("@name", newName);
                command.ExecuteNonQuery();
            }
            return file;
        }

        private static string Backup(int number)
        {
            // Backups sit beside the live file, named with the stem and a five-digit number: 7
            // gives ".00007".
            return Path.Combine(DatabaseManager.DatabasePath, DatabaseManager.DatabaseStem + "." + number.ToString("D5"));
        }

        /// <summary>
        /// Chooses the file in RefMedUpdSel, then begins in RefMedUpdCtrlr, as Meds.xaml.cs joins
        /// them, and re-opens the live file once Complete arrives. The program's template is put
        /// back afterwards, as the update overwrites it.
        /// </summary>
        private static async Task<RefMedUpdCtrlrVM> Update(string file)
        {
            var select = new RefMedsUpdSelVM { SelectedFileName = file };
            // Sent when the selection view model accepts the file; the window would then open the
            // controller.
            var proceed = select.Next(MessageAction.RefMedsUpdate_Proceed);
            select.ProceedCommand.Execute(null);
            await proceed.Within();

            // Read before Begin, since the update writes over the template.
            byte[] template = File.ReadAllBytes(DatabaseManager.TemplateDataBase);
            // Setting SelectedFile reads the file's properties, and CanParse is false when they
            // cannot be read, as AFileThatIsNoReferenceDatabaseCannotBegin shows.
            var control = new RefMedUpdCtrlrVM { SelectedFile = select.SelectedFileName };
            Assert.True(control.CanParse);
            var complete = control.Next(MessageAction.RefMedsUpdate_Complete);
            control.BeginCommand.Execute(null);
            try
            {
                await complete.Within();
            }
            finally
            {
                // In finally, so that even a timeout re-opens the live file and restores the
                // template for the tests that follow.
                DatabaseManager.DataModel.Load(TestSupport.LiveFile);
                File.WriteAllBytes(DatabaseManager.TemplateDataBase, template);
            }
            return control;
        }

        [Fact]
        public async Task UpdateBringsTheNewListAndKeepsTheUsersRecord()
        {
            string med = TestSupport.UniqueName("Kept");
            await TestSupport.SaveNew(med);
            UserSettings settings = DatabaseManager.DataModel.ReadUserPreferences();
            settings.Name = TestSupport.UniqueName("Kept user");
            DatabaseManager.DataModel.UpdateUserSettings(settings);
            // The first free backup number, found before the update, is the one the update should
            // take; First throws if 0 to 99 are all used.
            int backup = Enumerable.Range(0, 100).First(n => !File.Exists(Backup(n)));
            // PrepareNewDB reports the template's name count as text; the newer file should report
            // one more.
            int count = int.Parse(DatabaseManager.DataModel.PrepareNewDB(DatabaseManager.TemplateDataBase).Count);
            string newName = TestSupport.UniqueName("Newdrug");
            string file = NewerDatabase(newName);

            var control = await Update(file);

            Assert.Equal("Newer list", control.NewDatabaseProperties.Label);
            Assert.Equal((count + 1).ToString(), control.NewDatabaseProperties.Count);
            Assert.True(control.ParsingComplete);
            Assert.False(control.ParsingInProgress);
            // The chosen file's folder becomes the default download folder.
            Assert.Equal(Path.GetDirectoryName(file), DatabaseManager.DataModel.ReadDefaultDownloadFolder());
            // Finding the new name under authority 1 shows that the live database now holds the
            // new list.
            Assert.Equal(new[] { newName }, await DatabaseManager.DataModel.MedSearch(new ApprovalAuthority { Id = "1" }, newName));
            // The user's medication and stored name both survive the change of file.
            Assert.Contains(await DatabaseManager.DataModel.ReadAllMeds(), m => m.Name == med);
            Assert.Equal(settings.Name, DatabaseManager.DataModel.ReadUserPreferences().Name);
            Assert.True(File.Exists(Backup(backup)));
        }

        /// <summary>
        /// An update that fails part way throws and leaves the live file, and the user's record in
        /// it, as it was: the chosen file is gone by the time the update begins, or it holds the
        /// reference tables but no UserMeds table to carry the user's medications into.
        /// </summary>
        [Fact]
        public async Task AFailedUpdateKeepsTheLiveFile()
        {
            string med = TestSupport.UniqueName("Kept");
            await TestSupport.SaveNew(med);
            // Made and then deleted, so the path no longer exists when the copy begins.
            string gone = NewerDatabase(TestSupport.UniqueName("Gone"));
            File.Delete(gone);
            // A valid reference file with its UserMeds table dropped, so carrying the user's
            // medications over fails part way.
            string noUserMeds = NewerDatabase(TestSupport.UniqueName("Alone"));
            using (var connection = new SQLiteConnection("URI=file:" + noUserMeds))
            using (var command = new SQLiteCommand("DROP TABLE UserMeds;", connection))
            {
                connection.Open();
                command.ExecuteNonQuery();
            }

            foreach (string file in new[] { gone, noUserMeds })
            {
                // Both files are read before each attempt, so the live file can be compared and
                // the template restored.
                byte[] live = File.ReadAllBytes(TestSupport.LiveFile);
                byte[] template = File.ReadAllBytes(DatabaseManager.TemplateDataBase);
                try
                {
                    // Any exception type passes; what matters is that the call throws.
                    await Assert.ThrowsAnyAsync<Exception>(() => DatabaseManager.DataModel.CopyNewDB(DatabaseManager.DatabasePath, DatabaseManager.DatabaseStem, DatabaseManager.DatabaseSuffix, DatabaseManager.TemplateDataBase, file));
                }
                finally
                {
                    DatabaseManager.DataModel.Load(TestSupport.LiveFile);
                    File.WriteAllBytes(DatabaseManager.TemplateDataBase, template);
                }
                // Byte-for-byte equality shows that the failed update changed nothing in the live
                // file.
                Assert.Equal(live, File.ReadAllBytes(TestSupport.LiveFile));
            }
            Assert.Contains(await DatabaseManager.DataModel.ReadAllMeds(), m => m.Name == med);
        }

        [Fact]
        public void AMissingFileIsRefused()
        {
            // A refused file must leave the stored download folder as it was.
            string before = DatabaseManager.DataModel.ReadDefaultDownloadFolder();
            var select = new RefMedsUpdSelVM { SelectedFileName = Path.Combine(TestSupport.ConfigHome, "missing", "none.db") };
            var sent = select.Sent();
            select.ProceedCommand.Execute(null);

            // Exactly one message, the refusal, with no Proceed after it.
            Assert.Equal(MessageAction.RefMedUpdate_FileNotExist, Assert.Single(sent));
            Assert.Equal(before, DatabaseManager.DataModel.ReadDefaultDownloadFolder());
        }

        [Fact]
        public void AFileThatIsNoReferenceDatabaseCannotBegin()
        {
            // Plain text under a .db name, so its database properties cannot be read.
            string file = Path.Combine(TestSupport.ConfigHome, Guid.NewGuid().ToString("N") + ".db");
            File.WriteAllText(file, "not a database");

            var control = new RefMedUpdCtrlrVM { SelectedFile = file };

            Assert.Null(control.NewDatabaseProperties);
            Assert.False(control.CanParse);
        }

        [Fact]
        public async Task TheBackupTakesTheNextFreeNumber()
        {
            // Makes sure number 0 is taken and 1 is free, so the update below should write backup
            // 1.
            if (!File.Exists(Backup(0)))
            {
                File.WriteAllText(Backup(0), "older backup");
            }
            Assert.False(File.Exists(Backup(1)));

            await Update(NewerDatabase(TestSupport.UniqueName("Nextdrug")));

            Assert.True(File.Exists(Backup(1)));
        }
    }
}
