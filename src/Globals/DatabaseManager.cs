/*
 * Holds the one application-wide database model, which the static constructor prepares on first
 * use of the class. It builds a per-user, per-version file path and seeds that file from a
 * template beside the executable if it is missing. It then loads the SQLite model. A failed seed
 * ends the process, and the model is disposed at process exit.
 */
using System;
using System.IO;
using Trakker.Model;
using Trakker.Resources;

namespace Trakker.Globals
{
    public static class DatabaseManager
    {
        /// <summary>
        /// Assigned once by the static constructor and shared by every caller.
        /// </summary>
        public static TrakkerDatabase DataModel;


        #region Session constants

        public static string DatabasePath { get; private set; }
        public static string DatabaseStem { get; private set; }
        public static string DatabaseSuffix { get; private set; }

        public static string TemplateDataBase { get; private set; }

        #endregion


        #region Construction

        static DatabaseManager()
        {
            // Destroy checks DataModel for null, so this handler does nothing if the model was
            // never created.
            AppDomain.CurrentDomain.ProcessExit += Destroy;

            DatabasePath = GetDatabasePath();
            DatabaseStem = Constants.ApplicationName;
            DatabaseSuffix = ".db";

#pragma warning disable IDE1006 // Naming Styles unfortunate acronym in name
            TemplateDataBase = System.IO.Path.Combine(GetCurrentPath(), "template.db");
#pragma warning restore IDE1006 // Naming Styles

            // Construct file names as above
            string databaseFile = Path.Combine(DatabasePath, DatabaseStem + DatabaseSuffix);

            // The path includes the application version, so a new version starts from the template
            // instead of reusing an older version's file.
            if (!File.Exists(databaseFile))
            {
                // Presumably this is an initial install so don't immediately kybosh the process
                // Check for the template database, which, if present, suggests a first run is occurring            
                try
                {
                    if (!File.Exists(TemplateDataBase))
                    {
                        throw new FileNotFoundException("Database file not present, and no template found");
                    }

                    CreateTargetDatabase(TemplateDataBase, databaseFile);
                    if (!File.Exists(databaseFile))
                    {
                        throw new FileNotFoundException("Database copy failed");
                    }
                }
                catch
                {
                    // Any failure ends the process with exit code -1 instead of continuing without
                    // a database, whether the template is missing or the copy left no file.
                    Environment.Exit(-1);
                }
            }

            DataModel = new DataModel_SQLite();
            // Reached only when the file already existed or the copy produced it.
            DataModel.Load(databaseFile);
        }

        private static void Destroy(object sender, EventArgs e)
        {
            if (DataModel != null)
            {
                DataModel.Dispose();
            }
        }

        // Return a valid path for current user data for the current PC        
        private static string GetDatabasePath()
        {
            // The nested Combine calls give ApplicationData\company\name\version.
            return System.IO.Path.Combine(System.IO.Path.Combine(System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Constants.ApplicationCompany), Constants.ApplicationName), Constants.ApplicationVersion);
        }


        private static void CreateTargetDatabase(string source, string target)
        {
            // CreateDirectory makes every missing level and does nothing for levels that already
            // exist. File.Copy without overwrite throws if the target already exists.
            System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(target));
            System.IO.File.Copy(source, target);
        }

        // Return Current path for startup program (mostly for access to sample file(s))
        private static string GetCurrentPath()
        {
            return AppDomain.CurrentDomain.BaseDirectory;
        }

        #endregion
    }
}
