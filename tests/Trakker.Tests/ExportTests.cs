/*
 * Tests the PDF export path. The list view model asks for the export dialog, the export view model
 * writes the file and remembers its folder, and two refusals send a single warning message
 * instead. The success test runs the proceed command under CatchingContext and then inflates the
 * PDF's compressed streams so it can search the drawn text. Every test shares the one live
 * database that TestSupport opens, so names are made unique and the empty-list test first deletes
 * every medication.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Trakker.BaseClasses;
using Trakker.Globals;
using Trakker.Model;
using Trakker.ViewModels;
using Xunit;

namespace Trakker.Tests
{
    public class ExportTests
    {
        public ExportTests()
        {
            TestSupport.Start();
        }

        /// <summary>
        /// Runs the view model's continuations on the pool and keeps what an async void method
        /// throws, so that the shell hand-off that Mono refuses does not end the test host.
        /// </summary>
        private sealed class CatchingContext : SynchronizationContext
        {
            /// <summary>
            /// Completed by the first exception that any posted callback throws; TrySetResult drops
            /// any later ones.
            /// </summary>
            public readonly TaskCompletionSource<Exception> Thrown = new TaskCompletionSource<Exception>();

            /// <summary>
            /// Continuations are queued here rather than run inline, so each runs on a pool thread.
            /// </summary>
            public override void Post(SendOrPostCallback d, object state)
            {
                ThreadPool.QueueUserWorkItem(_ =>
                {
                    // Making this context current again on the pool thread means awaits inside the
                    // callback capture it, so a throw after a later await is caught here too.
                    SetSynchronizationContext(this);
                    try
                    {
                        d(state);
                    }
                    catch (Exception ex)
                    {
                        // Catching here keeps the throw from reaching the thread pool, where an
                        // unhandled exception would end the process.
                        Thrown.TrySetResult(ex);
                    }
                });
            }
        }

        /// <summary>
        /// The PDF's compressed streams, inflated, as Latin-1 text.
        /// </summary>
        private static string PdfText(string file)
        {
            // Latin-1 maps each byte to one char and back, so string offsets equal byte offsets
            // and GetBytes restores the exact compressed bytes.
            string raw = Latin1.GetString(File.ReadAllBytes(file));
            var text = new StringBuilder(raw);
            // Each match is a stream dictionary ending in "stream" and a line break, and it ends
            // where the stream data starts. Only a /Length written as a literal number matches.
            // The raw text stays at the front of the result, so uncompressed content is searched
            // too.
            foreach (Match m in Regex.Matches(raw, @"/Length (\d+)[^>]*>>\s*stream\r?\n"))
            {
                // For example, /Length 120 skips the two header bytes and hands the next 118 to
                // DeflateStream.
                int length = int.Parse(m.Groups[1].Value);
                // Two bytes of zlib header come before the deflate data.
                using (var inflate = new DeflateStream(new MemoryStream(Latin1.GetBytes(raw.Substring(m.Index + m.Length + 2, length - 2))), CompressionMode.Decompress))
                using (var reader = new StreamReader(inflate, Latin1))
                {
                    text.Append(reader.ReadToEnd());
                }
            }
            return text.ToString();
        }

        private static readonly Encoding Latin1 = Encoding.GetEncoding(28591);

        /// <summary>
        /// Swaps the ambient context only for this call, so continuations captured during it post
        /// to the given context; the previous context comes back even if the action throws.
        /// </summary>
        private static void RunWith(SynchronizationContext context, Action action)
        {
            SynchronizationContext previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(context);
            try
            {
                action();
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previous);
            }
        }

        [Fact]
        public async Task ExportWritesThePatientAndAllThreeListsAndRemembersTheFolder()
        {
            // The asserts on the two parts of the user's name show that the export draws text word
            // by word, so spaces are removed to keep each medication name one Tj string.
            string past = TestSupport.UniqueName("Past").Replace(" ", "");
            string current = TestSupport.UniqueName("Current").Replace(" ", "");
            string future = TestSupport.UniqueName("Future").Replace(" ", "");
            // One medication ended two days ago, one has default dates and one starts in three
            // days, so each of the three lists holds an entry.
            await TestSupport.SaveNew(past, DateTime.Today.AddDays(-9), DateTime.Today.AddDays(-2));
            await TestSupport.SaveNew(current);
            await TestSupport.SaveNew(future, DateTime.Today.AddDays(3));

            var meds = await TestSupport.Lists();
            // Subscribed before Execute, so a launch request sent during the call is not missed;
            // no dialog opens, and the test builds the ExportVM itself.
            var launch = meds.Next(MessageAction.Medlist_Export);
            meds.ExportCommand.Execute(null);
            await launch.Within();

            string folder = Path.Combine(TestSupport.ConfigHome, "export-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string file = Path.Combine(folder, "record.pdf");
            // Stored before the ExportVM is constructed, so the patient name in the PDF comes from
            // the saved preferences.
            UserSettings settings = DatabaseManager.DataModel.ReadUserPreferences();
            settings.Name = "Ada Lovelace";
            DatabaseManager.DataModel.UpdateUserSettings(settings);
            var export = new ExportVM { SelectedFileName = file };
            var context = new CatchingContext();
            var closed = export.Next(MessageAction.Global_Close);
            RunWith(context, () => export.ProceedCommand.Execute(null));
            // Mono cannot hand the PDF to a desktop handler; on Windows the window closes instead.
            if (await Task.WhenAny(closed, context.Thrown.Task).Within() == context.Thrown.Task)
            {
                // Any other exception type fails the test, so only a failed hand-off of the
                // finished file is tolerated.
                Assert.IsType<Win32Exception>(await context.Thrown.Task);
            }

            // Runs after either outcome, so the file must already be complete when close or the
            // hand-off failure arrives.
            string text = PdfText(file);
            Assert.StartsWith("%PDF", text);
            Assert.Contains("(Ada) Tj", text);
            Assert.Contains("(Lovelace) Tj", text);
            Assert.Contains("(" + past + ") Tj", text);
            Assert.Contains("(" + current + ") Tj", text);
            Assert.Contains("(" + future + ") Tj", text);
            // The chosen file's folder becomes the stored default, and a fresh ExportVM starts
            // there.
            Assert.Equal(folder, DatabaseManager.DataModel.ReadDefaultExportFolder());
            Assert.Equal(folder, new ExportVM().InitialFolder);
        }

        [Fact]
        public void ExportRefusesAFutureDateOfBirth()
        {
            // A unique path under the test folder, so File.Exists below can only see a file that
            // this test wrote.
            string file = Path.Combine(TestSupport.ConfigHome, Guid.NewGuid().ToString("N") + ".pdf");
            var export = new ExportVM { DateOfBirth = DateTime.Today.AddDays(1), SelectedFileName = file };
            // Listening begins after construction, so only messages from the proceed command are
            // counted.
            var sent = export.Sent();
            export.ProceedCommand.Execute(null);

            // Assert.Single requires exactly one message: the refusal, with no close after it.
            Assert.Equal(MessageAction.Global_FutureDoB, Assert.Single(sent));
            Assert.False(File.Exists(file));
        }

        [Fact]
        public async Task ExportWithNoMedicationOnlyWarns()
        {
            // Removes every stored medication, including those that other tests saved in the
            // shared database, so the export finds nothing.
            foreach (var med in await DatabaseManager.DataModel.ReadAllMeds())
            {
                await DatabaseManager.DataModel.DeleteMed(med.Id);
            }
            var meds = await TestSupport.Lists();
            var sent = meds.Sent();
            meds.ExportCommand.Execute(null);

            // Exactly one message and no launch request, so the export dialog is never asked for.
            Assert.Equal(MessageAction.Medlist_NoExportData, Assert.Single(sent));
        }
    }
}
