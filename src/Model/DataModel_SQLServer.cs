/*
 * Reads and writes a user's medications in SQL Server by calling the stored-procedure wrappers on
 * MeditrakEntities. Every method opens its own context in a using block and disposes it before
 * returning, so no connection or state is shared between calls. The async methods run the blocking
 * database call inside Task.Run and await it. Every call is scoped to DefaultUser, and string
 * tokens go through ParseId to become the med id the procedures take. The read methods copy each
 * procedure row into a new UserMed, turning the integer Id into the string token that the update
 * and delete methods later accept.
 */
using System;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using System.Data.Entity;

namespace Trakker.Model
{
    /// <summary>
    /// Provides the ability to read and write Trakker data from SQL Server.
    /// </summary>
    public abstract class DataModel_SQLServer : TrakkerDatabase
    {
        #region Medication Searches
        
        /// <summary>
        /// Returns a collection of matching medication names
        /// </summary>
        /// <param name="authority">Approval Authority</param>
        /// <param name="searchTerm">Search term to match in database.</param>
        public override async Task<IEnumerable<string>> MedSearch(ApprovalAuthority authority, string searchTerm)
        {
            // result is assigned inside the lambda and read only after the await completes, so the
            // caller always gets the finished list.
            List<string> result = null;
            await Task.Run(() =>
            {
                using (var entities = new MeditrakEntities())
                {
                    // ToList reads every row while the context is still open; the streamed
                    // ObjectResult cannot be read after the using block disposes the context.
                    result = entities.ReadReferenceMeds(searchTerm).ToList();
                }
            });
            return result;
        }

        #endregion

        #region Meds CRUD

        /// <summary>
        /// Create a new store medication
        /// </summary>
        /// <param name="med"></param>
        public override async Task CreateMed(UserMed med)
        {
            // Task.Run moves the synchronous stored-procedure call onto a thread-pool thread, so
            // the awaiting caller is not blocked.
            await Task.Run(() =>
            {
                using (var entities = new MeditrakEntities())
                {
                    // The new row is always created for DefaultUser, and med.Id is not sent; null
                    // name, notes or dates reach the procedure as database NULLs.
                    entities.CreateUserMed(DefaultUser, med.Name, med.Notes, med.StartDate, med.EndDate);
                }
            });
            return;
        }
        /// <summary>
        /// Update a stored med
        /// </summary>
        /// <param name="token"></param>
        /// <param name="med"></param>
        public override async Task UpdateMed(string token, UserMed med)
        {
            await Task.Run(() =>
            {
                using (var entities = new MeditrakEntities())
                {
                    // Every field of the stored med is sent together, so a null Name, Notes or
                    // date on med is passed as a database NULL rather than being skipped.
                    entities.UpdateUserMed(DefaultUser, ParseId(token), med.Name, med.Notes, med.StartDate, med.EndDate);
                }
            });
        }
        /// <summary>
        /// Update End Date to existing Med
        /// </summary>
        /// <param name="token"></param>
        /// <param name="endDate"></param>
        public override async Task UpdateMed(string token, DateTime? endDate)
        {
            await Task.Run(() =>
            {
                using (var entities = new MeditrakEntities())
                {
                    // Only the end date is sent; a null endDate goes to the procedure as a
                    // database NULL.
                    entities.UpdateUserMedEndDate(DefaultUser, ParseId(token), endDate);
                }
            });
            return;
        }
        /// <summary>
        /// Delete a stored med
        /// </summary>
        /// <param name="token"></param>
        public override async Task DeleteMed(string token)
        {
            await Task.Run(() =>
            {
                using (var entities = new MeditrakEntities())
                {
                    // Both DefaultUser and the parsed id are passed, so the procedure gets the
                    // owning user along with the med id.
                    entities.DeleteUserMed(DefaultUser, ParseId(token));
                }
            });
            return;
        }
        #endregion

        #region Meds Calendar View

        /// <summary>
        /// Query for Current Meds
        /// </summary>
        /// <param name="presentDay">Present Day to point for filtering 'Current' Meds.</param>
        public override async Task<IEnumerable<UserMed>> ReadCurrentMeds(DateTime? presentDay)
        {
            // Filled on the worker thread inside Task.Run, then copied into an
            // ObservableCollection once the await completes.
            var result = new Collection<UserMed>();
            await Task.Run(() =>
            {
                using (var entities = new MeditrakEntities())
                {
                    // Whether a med counts as current is decided inside the stored procedure from
                    // presentDay; a null presentDay is sent as NULL.
                    var results = entities.ReadUserMedsPresent(DefaultUser, presentDay);
                    // The loop must stay inside the using block because enumerating the
                    // ObjectResult pulls rows from the open context.
                    foreach (var item in results)
                    {
                        UserMed med = new UserMed();
                        // The integer key becomes the string token that UpdateMed and DeleteMed
                        // later hand to ParseId.
                        med.Id = item.Id.ToString();
                        med.Name = item.Name;
                        med.Notes = item.Notes;
                        med.StartDate = item.StartDate;
                        med.EndDate = item.EndDate;

                        result.Add(med);
                    }
                }
            });
            // A new ObservableCollection is built from the finished list; the declared return type
            // is still IEnumerable.
            return new ObservableCollection<UserMed>(result);
        }

        /// <summary>
        /// Query for Past Meds
        /// </summary>
        /// <param name="presentDay">Present Day to point for filtering 'Past' Meds.</param>
        public override async Task<IEnumerable<UserMed>> ReadPastMeds(DateTime? presentDay)
        {
            var result = new Collection<UserMed>();
            await Task.Run(() =>
            {
                using (var entities = new MeditrakEntities())
                {
                    // Same mapping as ReadCurrentMeds; only the procedure that picks past meds
                    // differs.
                    var results = entities.ReadUserMedsPast(DefaultUser, presentDay);
                    foreach (var item in results)
                    {
                        UserMed med = new UserMed();
                        med.Id = item.Id.ToString();
                        med.Name = item.Name;
                        med.Notes = item.Notes;
                        med.StartDate = item.StartDate;
                        med.EndDate = item.EndDate;

                        result.Add(med);
                    }
                }
            });
            return new ObservableCollection<UserMed>(result);
        }

        /// <summary>
        /// Query for Future Meds
        /// </summary>
        /// <param name="presentDay">Present Day to point for filtering 'Future' Meds.</param>
        public override async Task<IEnumerable<UserMed>> ReadFutureMeds(DateTime? presentDay)
        {
            var result = new Collection<UserMed>();
            await Task.Run(() =>
            {
                using (var entities = new MeditrakEntities())
                {
                    // Same mapping again, using the procedure that picks future meds.
                    var results = entities.ReadUserMedsFuture(DefaultUser, presentDay);
                    foreach (var item in results)
                    {
                        UserMed med = new UserMed();
                        med.Id = item.Id.ToString();
                        med.Name = item.Name;
                        med.Notes = item.Notes;
                        med.StartDate = item.StartDate;
                        med.EndDate = item.EndDate;

                        result.Add(med);
                    }
                }
            });
            return new ObservableCollection<UserMed>(result);
        }
        #endregion

        /// <summary>
        /// Synchronous, unlike the other methods, so it blocks the calling thread for the whole
        /// database round trip.
        /// </summary>
        public override UserMed ReadUserMed(string id)
        {
            UserMed med = null;
            using (var entities = new MeditrakEntities())
            {
                var results = entities.ReadUserMed(DefaultUser, ParseId(id));
                // med is created whenever results is non-null; if no rows come back, the returned
                // UserMed has Id unset and every other field left at its default.
                if (results != null)
                {
                    med = new UserMed();
                    // Each row overwrites the same object, so when several rows are returned the
                    // last one's values are kept.
                    foreach (var item in results)
                    {
                        // Id is copied from the argument because ReadUserMed_Result has no Id
                        // column.
                        med.Id = id;
                        med.Name = item.Name;
                        med.Notes = item.Notes;
                        med.StartDate = item.StartDate;
                        med.EndDate = item.EndDate;
                    }
                }
            }

            return med;
        }
    }
}
