/*
 * Declares the storage contract the application uses for medications, user settings, folder
 * preferences and reference-medication history. Medication reads and writes are asynchronous,
 * while settings and folders are handled synchronously. Load and Dispose do nothing by default, so
 * a subclass overrides them only when it opens or holds resources.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Trakker.Model
{
    public abstract class TrakkerDatabase : IDisposable
    {
        /// <summary>
        /// A fixed user id available to subclasses.
        /// </summary>
        protected const int DefaultUser = 1;


        public abstract Task<IEnumerable<string>> MedSearch(ApprovalAuthority authority, string searchTerm);
        public abstract UserMed ReadUserMed(string id);
        public abstract Task CreateMed(UserMed med);
        public abstract Task UpdateMed(string token, UserMed med);
        /// <summary>
        /// This overload takes only an end date instead of a whole UserMed.
        /// </summary>
        public abstract Task UpdateMed(string token, DateTime? endDate);
        public abstract Task DeleteMed(string token);
        public abstract Task<IEnumerable<UserMed>> ReadCurrentMeds(DateTime? presentDay);
        public abstract Task<IEnumerable<UserMed>> ReadPastMeds(DateTime? presentDay);
        public abstract Task<IEnumerable<UserMed>> ReadFutureMeds(DateTime? presentDay);
        public abstract Task<IEnumerable<UserMed>> ReadAllMeds();

        public abstract UpdateDatabaseProperties PrepareNewDB(string orgFileName);
        public abstract Task CopyNewDB(string dataPath, string databaseStem, string databaseSuffix, string templatePath, string selectedFilePath);

        public abstract UserSettings ReadUserPreferences();
        public abstract void UpdateUserSettings(UserSettings settings);

        public abstract ApprovalAuthorities ReadMedAuthorities();

        public abstract string ReadDefaultDownloadFolder();
        public abstract void UpdateDefaultDownloadFolder(string s);
        public abstract string ReadDefaultExportFolder();
        public abstract void UpdateDefaultExportFolder(string s);

        public abstract IEnumerable<TrakkerEvent> ReadRefMedHistory();


        public virtual void Load(string databaseId) { }


        public virtual void Dispose() { }

        /// <summary>
        /// int.Parse throws FormatException for non-numeric text and ArgumentNullException for
        /// null, so this method never returns null.
        /// </summary>
        protected int? ParseId(string id)
        {
            return int.Parse(id);
        }
    }
}
