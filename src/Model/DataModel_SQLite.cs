/*
 * Stores and reads a user's medication records, user settings and the authorities' reference
 * medicine lists in a SQLite file, as the SQLite form of TrakkerDatabase. Load opens one
 * connection, held in a field, and the instance's queries and updates run on it. Every statement
 * on the UserMeds and Users tables filters by DefaultUser, except the one in ReadAllMeds. The med
 * list reads build SQL and pass it to ReadMeds, which maps rows to UserMed objects; med dates are
 * kept as Unix seconds and read back in local time, while date of birth is kept as a Julian day
 * number. CopyNewDB replaces the live file with a selected reference database, carrying meds and
 * settings across through a staging copy, and leaves the connection released, so Load must be
 * called again.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Threading.Tasks;

namespace Trakker.Model
{
    /// <summary>
    /// Provides the backing store for the 'Trakker' medication record system using SQLite storage
    /// </summary>
    /// <seealso cref="TrakkerDatabase"/>
    class DataModel_SQLite : TrakkerDatabase
    {
        /// <summary>
        /// The SQLite connection used to access the database.
        /// </summary>
        private SQLiteConnection connection;

        /// <summary>
        /// Convert a .NET DateTime into theWindows UNIX time, for the purposes of storage in a database.
        /// This conversion does not change the timezone from whatever was on the variable.
        /// </summary>
        /// <param name="dt">.NET DateTime variable for conversion</param>
        /// <returns>Windows UNIX value</returns>
        private static long GetUnixTime(DateTime dt)
        {
            // convert to windows unix time
            return new DateTimeOffset(dt).ToUnixTimeSeconds();
        }

        /// <summary>
        /// Convert a string date into a .NET DateTime
        /// </summary>
        /// <param name="s">string, in format "yyyy-mm-dd"</param>
        /// <returns>A .NET DateTime equivalent</returns>
        private static DateTime GetDateTime(string s)
        {
            // Text such as "1980-03-07" splits into "1980", "03" and "07", which become year 1980,
            // month 3, day 7; ReadUserPreferences passes the output of SQLite's date(), which has
            // this shape.
            string[] bits = s.Split('-');

            if (bits.Length != 3)
            {
                throw new ArgumentException("Date does not comprise year, month and day elements");
            }

            // int.Parse throws FormatException for a part that is not a number, and the DateTime
            // constructor throws ArgumentOutOfRangeException for an impossible date such as month
            // 13, so bad text never yields a value.
            int year = int.Parse(bits[0]);
            int month = int.Parse(bits[1]);
            int day = int.Parse(bits[2]);

            // The result has no time of day and DateTimeKind.Unspecified.
            DateTime result = new DateTime(year, month, day);
            return result;
        }

        /// <summary>
        /// Looks up an authority by its exact name and returns its Id; the scalar comes back as an
        /// object and is turned to text and then parsed to an int.
        /// </summary>
        private int GetAuthorityId(string s)
        {
            string query;
            int returnValue;

            query = "SELECT Id FROM Authorities WHERE Name = @name;";

            using (SQLiteCommand command = new SQLiteCommand(query, connection))
            {
                command.Parameters.AddWithValue("@name", s);

                object result = command.ExecuteScalar();

                returnValue = int.Parse(result.ToString());
            }

            return returnValue;
        }


        /// <summary>
        /// Ensures that the database connection on the parameter, is viable
        /// </summary>
        /// <param name="conn">Connection to check</param>
        /// <exception cref="ArgumentException">Potential exceptions for null, or not-open connections</exception>
        private void CheckConnection(SQLiteConnection conn)
        {
            // Null means Load has not run, or CopyNewDB has released the connection; in both cases
            // Load must be called before further queries.
            if (conn == null)
            {
                throw new ArgumentException("The connection has not been created. You need to call 'Load' before using this library.");
            }

            // This catches a connection that was created but is not open.
            if (conn.State != System.Data.ConnectionState.Open)
            {
                throw new ArgumentException("The connection is not open!");
            }
        }

        /// <summary>
        /// Query the current database connection with a reader, and handle the resulting
        /// values, to return a list of medications
        /// </summary>
        /// <param name="queryText">The SQL Statement to query against the database</param>
        /// <returns>IEnumerable of UserMed, from the read database</returns>
        private async Task<IEnumerable<UserMed>> ReadMeds(string queryText)
        {
            List<UserMed> returnValue;

            returnValue = new List<UserMed>();

            // The check runs before any work is queued, so no thread-pool work starts when there
            // is no open connection.
            CheckConnection(connection);

            // The reader runs on a thread-pool thread but uses the single shared connection; rows
            // go into a list local to this call, which is returned only after the task finishes.
            await Task.Run(() =>
            {
                using (SQLiteCommand command = new SQLiteCommand(queryText, connection))
                {
                    using (SQLiteDataReader reader = command.ExecuteReader())
                    {
                        // Columns are read by position, so every query passed in must select Id,
                        // StartDate, EndDate, Name and Notes in exactly that order.
                        while (reader.Read())
                        {
                            UserMed candidate = new UserMed();

                            // Id is an integer in the table and is turned into text, the form that
                            // DeleteMed, ReadUserMed and UpdateMed take as their token or id.
                            candidate.Id = reader.GetInt32(0).ToString();
                            // A NULL date stays null rather than becoming a default DateTime, so
                            // callers can tell an open-ended med from a dated one.
                            if (!reader.IsDBNull(1))
                            {
                                long unixTime;
                                unixTime = reader.GetInt64(1);

                                // Stored values are whole seconds since 1970-01-01 UTC, written by
                                // GetUnixTime. FromUnixTimeSeconds gives the UTC clock time and
                                // ToLocalTime shifts it into this machine's zone, so a local 08:00
                                // saved in a UTC+1 zone is stored as 07:00 UTC and read back as
                                // 08:00. Sub-second parts are lost when the value is stored.
                                DateTime dt = DateTimeOffset.FromUnixTimeSeconds(unixTime).DateTime.ToLocalTime();
                                candidate.StartDate = dt;
                            }
                            else
                            {
                                candidate.StartDate = null;
                            }
                            if (!reader.IsDBNull(2))
                            {
                                long unixTime;
                                unixTime = reader.GetInt64(2);

                                DateTime dt = DateTimeOffset.FromUnixTimeSeconds(unixTime).DateTime.ToLocalTime();
                                candidate.EndDate = dt;
                            }
                            else
                            {
                                candidate.EndDate = null;
                            }
                            // Name is read without a NULL check, so the column is expected to be
                            // filled; surrounding whitespace is trimmed here and on Notes.
                            candidate.Name = reader.GetString(3).Trim();
                            if (!reader.IsDBNull(4))
                            {
                                candidate.Notes = reader.GetString(4).Trim();
                            }
                            else
                            {
                                // A NULL note becomes an empty string, which matches the writes:
                                // they store an empty note as NULL.
                                candidate.Notes = string.Empty;
                            }

                            returnValue.Add(candidate);
                        }
                    }
                }
            });

            return returnValue;
        }

        /// <summary>
        /// Loads the database at the available given location, and initialises the
        /// database connection
        /// </summary>
        /// <param name="fileName">filename and path of the database</param>
        /// <exception cref="ArgumentException">Exception thrown if file is not present</exception>
        public override void Load(string fileName)
        {
            // make sure the filename exists...
            if (!System.IO.File.Exists(fileName))
            {
                // The check comes first because, by default, opening a SQLite connection to a
                // missing file creates a new, empty database instead of failing.
                throw new ArgumentException("The specified database does not exist.");
            }

            // The opened connection is kept in the field and used by the instance's queries until
            // Dispose runs or CopyNewDB releases it.
            string connectionString = "URI=file:" + fileName;
            connection = new SQLiteConnection(connectionString);
            connection.Open();
        }
        
        /// <summary>
        /// Closes the connection if it is open, then disposes it, and discards any exception; the
        /// field keeps its reference, so CopyNewDB sets it to null itself afterwards.
        /// </summary>
        public override void Dispose()
        {
            if (connection != null)
            {
                try
                {
                    if (connection.State == System.Data.ConnectionState.Open)
                    {
                        connection.Close();
                    }
                    connection.Dispose();
                }
                catch
                {
                    // connection is closed
                }
            }
        }

        /// <summary>
        /// The returned task completes once the insert is written.
        /// </summary>
        public override async Task CreateMed(UserMed med)
        {
            // Delegates to the form that takes a connection, so the same insert can also target
            // the staging database in CopyNewDB.
            await CreateMedForConnection(connection, med);
        }

        /// <summary>
        /// Inserts one med for DefaultUser on the given connection; med.Id is not written, so the
        /// new row's Id comes from the database.
        /// </summary>
        private async Task CreateMedForConnection(SQLiteConnection conn, UserMed med)
        {
            CheckConnection(conn);

            await Task.Run(() =>
            {
                using (var cmd = new SQLiteCommand(conn))
                {
                    cmd.CommandText = "INSERT INTO UserMeds(UserId, StartDate, EndDate, Name, Notes) VALUES(@userId, @startDate, @endDate, @name, @notes)";
                    cmd.Parameters.Clear();
                    cmd.Parameters.AddWithValue("@userId", DefaultUser);
                    cmd.Parameters.AddWithValue("@name", med.Name);
                    // A missing date is bound as DBNull, giving a NULL column that ReadMeds turns
                    // back into null; a present date is stored as Unix seconds.
                    if (med.StartDate.HasValue)
                    {
                        cmd.Parameters.AddWithValue("@startDate", GetUnixTime(med.StartDate.Value));
                    }
                    else
                    {
                        cmd.Parameters.AddWithValue("@startDate", System.DBNull.Value);
                    }
                    if (med.EndDate.HasValue)
                    {
                        cmd.Parameters.AddWithValue("@endDate", GetUnixTime(med.EndDate.Value));
                    }
                    else
                    {
                        cmd.Parameters.AddWithValue("@endDate", System.DBNull.Value);
                    }
                    // Null and empty notes are both stored as NULL.
                    if (String.IsNullOrEmpty(med.Notes))
                    {
                        cmd.Parameters.AddWithValue("@notes", System.DBNull.Value);
                    }
                    else
                    {
                        cmd.Parameters.AddWithValue("@notes", med.Notes);
                    }
                    cmd.Prepare();

                    cmd.ExecuteNonQuery();
                }
            });
        }


        /// <summary>
        /// Removes the med whose Id matches token, looking only among DefaultUser's rows; a token
        /// that matches nothing deletes nothing and raises no error.
        /// </summary>
        public async override Task DeleteMed(string token)
        {
            CheckConnection(connection);

            await Task.Run(() =>
            {
                using (var cmd = new SQLiteCommand(connection))
                {
                    cmd.CommandText = "DELETE FROM UserMeds WHERE UserId = @userId AND Id = @medId";
                    cmd.Parameters.Clear();
                    cmd.Parameters.AddWithValue("@userId", DefaultUser);
                    cmd.Parameters.AddWithValue("@medId", token);
                    cmd.Prepare();
                    cmd.ExecuteNonQuery();
                }
            });
        }

        public override async Task<IEnumerable<string>> MedSearch(ApprovalAuthority authority, string searchTerm)
        {
            CheckConnection(connection);

            string query;
            // The term is wrapped in % on both sides, so it can match anywhere in the name;
            // SQLite's LIKE ignores case for ASCII letters by default, so "para" finds
            // "Paracetamol". Results are limited to one authority's list and sorted by name.
            query = "SELECT Name FROM ReferenceMeds WHERE Name LIKE '%' || @searchTerm || '%' AND AuthorityId = @authorityId ORDER BY Name";
            // The authority's Id is read before any query runs, so authority must not be null.
            string authorityId = authority.Id;

            List<string> results = new List<string>();
            await Task.Run(() =>
            {
                using (SQLiteCommand command = new SQLiteCommand(query, connection))
                {
                    // A null term becomes empty, and the pattern '%%' then matches every name on
                    // the authority's list.
                    command.Parameters.AddWithValue("@searchTerm", searchTerm ?? string.Empty);
                    command.Parameters.AddWithValue("@authorityId", authorityId);

                    using (SQLiteDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            results.Add(reader.GetString(0).Trim());
                        }
                    }
                }
            });

            return results;
        }

        public override Task<IEnumerable<UserMed>> ReadCurrentMeds(DateTime? presentDay)
        {
            // convert the date parameter to the start of the day
            // e.g. 2020-09-09 23:59 = 2020-09-09T00:00.0000 
            if (!presentDay.HasValue)
            {
                throw new ArgumentNullException("PresentDay");
            }

            // For example, presentDay 2020-09-09 15:30 gives startOfTomorrow 2020-09-10 00:00
            // local. A med counts as current when it is neither future nor past: it has no start
            // or starts before that instant, and has no end or ends at or after startOfDay.
            DateTime startOfDay = presentDay.Value.Date;
            DateTime startOfTomorrow = startOfDay.AddDays(1);

            string queryText = "SELECT Id, StartDate, EndDate, Name, Notes ";
            // The user id and both time bounds are numbers written straight into the SQL text
            // rather than bound as parameters.
            queryText = queryText + "FROM UserMeds WHERE UserId = " + DefaultUser.ToString() + " ";
            queryText = queryText + "AND ((StartDate IS NULL) OR (StartDate < " + GetUnixTime(startOfTomorrow).ToString() + ")) ";
            queryText = queryText + "AND ((EndDate IS NULL) OR (EndDate >= " + GetUnixTime(startOfDay).ToString() + ")) ";
            // In SQLite's ascending order NULLs sort first, so meds with no start date come before
            // dated ones.
            queryText = queryText + "ORDER BY StartDate, EndDate;";

            // ReadMeds maps the five selected columns, which are listed in the order it reads
            // them.
            return ReadMeds(queryText);
        }

        public override Task<IEnumerable<UserMed>> ReadFutureMeds(DateTime? presentDay)
        {
            // convert the date parameter to the start of the day
            // e.g. 2020-09-09 23:59 = 2020-09-09T00:00.0000 
            if (!presentDay.HasValue)
            {
                throw new ArgumentNullException("PresentDay");
            }

            DateTime startOfDay = presentDay.Value.Date;
            DateTime startOfNextDay = startOfDay.AddDays(1);

            string queryText = "SELECT Id, StartDate, EndDate, Name, Notes ";
            queryText = queryText + "FROM UserMeds WHERE UserId = " + DefaultUser.ToString() + " ";
            // The bound is the start of the next day, so a med starting later today counts as
            // current, not future. For presentDay 2020-09-09 15:30, only a StartDate at or after
            // 2020-09-10 00:00 local qualifies, and a med with no start date is never future.
            queryText = queryText + "AND ((StartDate IS NOT NULL) AND (StartDate >= " + GetUnixTime(startOfNextDay).ToString() + ")) ";
            queryText = queryText + "ORDER BY StartDate, EndDate;";

            return ReadMeds(queryText);
        }

        public override Task<IEnumerable<UserMed>> ReadPastMeds(DateTime? presentDay)
        {
            // convert the date parameter to the start of the day
            // e.g. 2020-09-09 23:59 = 2020-09-09T00:00.0000 
            if (!presentDay.HasValue)
            {
                throw new ArgumentNullException("PresentDay");
            }

            DateTime startOfDay = presentDay.Value.Date;

            string queryText = "SELECT Id, StartDate, EndDate, Name, Notes FROM UserMeds ";
            queryText = queryText + "WHERE UserId = " + DefaultUser.ToString() + " ";
            // Only an end before today's midnight counts as past. A med ending 2020-09-09 10:00 is
            // still current on 2020-09-09, and a med with no end date is never past.
            queryText = queryText + "AND ((EndDate IS NOT NULL) AND (EndDate < " + GetUnixTime(startOfDay).ToString() + ")) ";
            queryText = queryText + "ORDER BY StartDate, EndDate;";

            return ReadMeds(queryText);
        }

        public override Task<IEnumerable<UserMed>> ReadAllMeds()
        {
            // Unlike the other list reads, this has no UserId filter and no ORDER BY, so it
            // returns every user's rows in whatever order SQLite yields; CopyNewDB uses it to
            // capture the data before the file is replaced.
            string queryText = "SELECT Id, StartDate, EndDate, Name, Notes FROM UserMeds; ";

            return ReadMeds(queryText);
        }

        /// <summary>
        /// A synchronous lookup of one of DefaultUser's meds by id; it returns null when no row
        /// matches, and otherwise reads only the first row.
        /// </summary>
        public override UserMed ReadUserMed(string id)
        {
            UserMed result = null;

            CheckConnection(connection);
            using (var cmd = new SQLiteCommand(connection))
            {
                cmd.CommandText = "SELECT Id, StartDate, EndDate, Name, Notes FROM UserMeds WHERE UserId = @userId AND Id = @MedId";
                cmd.Parameters.Clear();
                cmd.Parameters.AddWithValue("@userId", DefaultUser);
                cmd.Parameters.AddWithValue("@MedId", id);
                cmd.Prepare();

                using (SQLiteDataReader reader = cmd.ExecuteReader())
                {
                    // there should only actually be one record here
                    if (reader.HasRows)
                    {
                        // Read is needed to move onto the first row; HasRows alone does not
                        // position the reader.
                        reader.Read();

                        result = new UserMed();

                        // Same column mapping as ReadMeds: Id to text, NULL dates to null, a
                        // trimmed name, and NULL notes to an empty string.
                        result.Id = reader.GetInt32(0).ToString();
                        if (!reader.IsDBNull(1))
                        {
                            long unixTime;
                            unixTime = reader.GetInt64(1);

                            DateTime dt = DateTimeOffset.FromUnixTimeSeconds(unixTime).DateTime.ToLocalTime();
                            result.StartDate = dt;
                        }
                        else
                        {
                            result.StartDate = null;
                        }
                        if (!reader.IsDBNull(2))
                        {
                            long unixTime;
                            unixTime = reader.GetInt64(2);

                            DateTime dt = DateTimeOffset.FromUnixTimeSeconds(unixTime).DateTime.ToLocalTime();
                            result.EndDate = dt;
                        }
                        else
                        {
                            result.EndDate = null;
                        }
                        result.Name = reader.GetString(3).Trim();
                        if (!reader.IsDBNull(4))
                        {
                            result.Notes = reader.GetString(4).Trim();
                        }
                        else
                        {
                            result.Notes = string.Empty;
                        }
                    }
                }
            }

            return result;
        }


        /// <summary>
        /// Overwrites StartDate, EndDate, Name and Notes of DefaultUser's med with this token.
        /// Dates left null and empty notes clear the stored values; a token with no match changes
        /// nothing.
        /// </summary>
        public async override Task UpdateMed(string token, UserMed med)
        {
            CheckConnection(connection);

            await Task.Run(() =>
            {
                using (var cmd = new SQLiteCommand(connection))
                {
                    cmd.CommandText = "UPDATE UserMeds SET StartDate = @startDate, EndDate = @endDate, Name = @name, Notes = @notes WHERE UserMeds.UserId = @userId AND UserMeds.Id = @medId";
                    cmd.Parameters.Clear();
                    cmd.Parameters.AddWithValue("@userId", DefaultUser);
                    cmd.Parameters.AddWithValue("@medId", token);
                    cmd.Parameters.AddWithValue("@name", med.Name);
                    if (med.StartDate.HasValue)
                    {
                        cmd.Parameters.AddWithValue("@startDate", GetUnixTime(med.StartDate.Value));
                    }
                    else
                    {
                        cmd.Parameters.AddWithValue("@startDate", System.DBNull.Value);
                    }
                    if (med.EndDate.HasValue)
                    {
                        cmd.Parameters.AddWithValue("@endDate", GetUnixTime(med.EndDate.Value));
                    }
                    else
                    {
                        cmd.Parameters.AddWithValue("@endDate", System.DBNull.Value);
                    }
                    if (String.IsNullOrEmpty(med.Notes))
                    {
                        cmd.Parameters.AddWithValue("@notes", System.DBNull.Value);
                    }
                    else
                    {
                        cmd.Parameters.AddWithValue("@notes", med.Notes);
                    }
                    cmd.Prepare();
                    cmd.ExecuteNonQuery();
                }
            });
        }

        /// <summary>
        /// Changes only EndDate. Passing null makes the med open-ended again, so it is no longer
        /// past and ReadCurrentMeds can list it.
        /// </summary>
        public async override Task UpdateMed(string token, DateTime? endDate)
        {
            CheckConnection(connection);

            await Task.Run(() =>
            {
                using (var cmd = new SQLiteCommand(connection))
                {
                    cmd.CommandText = "UPDATE UserMeds SET EndDate = @endDate WHERE UserId = @userId AND Id = @medId";
                    cmd.Parameters.Clear();
                    cmd.Parameters.AddWithValue("@userId", DefaultUser);
                    cmd.Parameters.AddWithValue("@medId", token);
                    if (endDate.HasValue)
                    {
                        cmd.Parameters.AddWithValue("@endDate", GetUnixTime(endDate.Value));
                    }
                    else
                    {
                        cmd.Parameters.AddWithValue("@endDate", System.DBNull.Value);
                    }
                    cmd.Prepare();
                    cmd.ExecuteNonQuery();
                }
            });
        }


        /// <summary>
        /// Inspects a candidate database file on its own short-lived connection, leaving the shared
        /// one untouched, and reports its latest reference-list update and how many reference meds
        /// it holds.
        /// </summary>
        public override UpdateDatabaseProperties PrepareNewDB(string orgFileName)
        {
            string connectionString;

            // make sure the filename exists...
            if (!System.IO.File.Exists(orgFileName))
            {
                throw new ArgumentException("The specified database does not exist.");
            }

            connectionString = "URI=file:" + orgFileName;


            UpdateDatabaseProperties result = null;
            using (SQLiteConnection sqlc = new SQLiteConnection(connectionString))
            {
                // Any failure while opening or querying, such as a file that is not a database or
                // lacks these tables, makes the method return null instead of throwing; only a
                // missing file throws, from the check above.
                try
                {
                    result = new UpdateDatabaseProperties();

                    sqlc.Open();

                    string myLastEvent;
                    myLastEvent = "SELECT Label, FileTime FROM RefMedUpdates ORDER BY FileTime DESC LIMIt 1;";

                    using (SQLiteCommand readLastEventCmd = new SQLiteCommand(myLastEvent, sqlc))
                    {
                        using (SQLiteDataReader reader = readLastEventCmd.ExecuteReader())
                        {
                            // With no RefMedUpdates rows, Label and Timestamp keep whatever
                            // defaults UpdateDatabaseProperties gives them.
                            if (reader.HasRows)
                            {
                                reader.Read();
                                long unixTime;
                                // FileTime holds Unix seconds, like the med dates, and is
                                // converted to local time the same way.
                                unixTime = reader.GetInt64(1);

                                DateTime dt = DateTimeOffset.FromUnixTimeSeconds(unixTime).DateTime.ToLocalTime();
                                result.Label = reader.GetString(0);
                                result.Timestamp = dt;
                            }
                        }
                    }


                    string countQry;

                    countQry = "SELECT COUNT(Name) FROM ReferenceMeds;";

                    using (SQLiteCommand countCmd = new SQLiteCommand(countQry, sqlc))
                    {
                        var count = countCmd.ExecuteScalar();

                        // COUNT(Name) counts the rows whose Name is not NULL; the number is kept
                        // as text.
                        result.Count = count.ToString();
                    }

                    sqlc.Close();
                }
                catch (Exception)
                {
                    result = null;
                }

                return result;
            }
        }

        /// <summary>
        /// Replaces the live database with a selected reference file while keeping the user's meds
        /// and settings. The steps must run in this order: read the data, close and null the shared
        /// connection so the live file can be overwritten, back the live file up under a fresh
        /// numbered name, copy the selected file to a .tmp staging file and from there to
        /// templatePath, write the saved data into staging, then copy staging over the live file.
        /// Load must be called again afterwards, including after an exception raised past the
        /// release.
        /// </summary>
        public async override Task CopyNewDB(string dataPath, string databaseStem, string databaseSuffix, string templatePath, string selectedFilePath)
        {
            int EventLogCode;
            string EventLogMessage;

            EventLogCode = 101;
            EventLogMessage = "Upgrade Started";
            EventLogWriter.LogInformation(EventLogMessage, EventLogCode);


            // Both reads must happen here, while the shared connection is still open; after this
            // only the captured list and settings remain.
            IEnumerable<UserMed> allUserMeds = await ReadAllMeds();
            UserSettings currentUserSettings = ReadUserPreferences();

            this.Dispose();     // shut the current database connection

            // With the field null, CheckConnection reports that Load is needed if anything uses
            // this instance before it is reopened.
            connection = null;  // release this connection handle

            string databaseName;
            databaseName = databaseStem + databaseSuffix;

            string backupName;
            backupName = databaseStem + ".";         // dot character
            // For stem "meds", with meds.00000 present and meds.00001 free, the backup name
            // becomes "meds.00001".
            backupName = backupName + GetNextSuffix(dataPath, databaseStem);

            string stagingFileName;
            stagingFileName = databaseStem + ".tmp";

            string DatabasePath;
            string BackupFilePath;
            string StagingFilePath;

            // The database, backup and staging files all live in dataPath; templatePath and
            // selectedFilePath are used as given.
            DatabasePath = System.IO.Path.Combine(dataPath, databaseName);
            BackupFilePath = System.IO.Path.Combine(dataPath, backupName);
            StagingFilePath = Path.Combine(dataPath, stagingFileName);

            EventLogCode = 102;
            EventLogMessage = "Determined database: " + DatabasePath;
            EventLogWriter.LogInformation(EventLogMessage, EventLogCode);

            EventLogCode = 103;
            EventLogMessage = "Backup database: " + BackupFilePath;
            EventLogWriter.LogInformation(EventLogMessage, EventLogCode);

            EventLogCode = 104;
            EventLogMessage = "Staging database: " + StagingFilePath;
            EventLogWriter.LogInformation(EventLogMessage, EventLogCode);


            // verify existing database exists
            if (!System.IO.File.Exists(DatabasePath))
            {
                throw new System.Data.DataException("Invalid Database Filename");
            }

            // verify destination database
            if (System.IO.File.Exists(BackupFilePath))
            {
                throw new System.Data.DataException("Invalid Backup Filename");
            }

            EventLogCode = 105;
            EventLogMessage = "Copying from database to backup";
            // The backup is made before anything is overwritten; if it fails the method stops and
            // the live file is unchanged.
            if (!AuditedFileCopy(DatabasePath, BackupFilePath, EventLogMessage, EventLogCode))
            {
                throw new System.Data.DataException("Backup copy failed");
            }


            EventLogCode = 106;
            EventLogMessage = "Copying from Selected File to Staging";
            // The new file goes to staging first, so the live database is not touched until the
            // carried-over data has been written.
            if (!AuditedFileCopy(selectedFilePath, StagingFilePath, EventLogMessage, EventLogCode))
            {
                throw new System.Data.DataException("Selected file copy failed");
            }

            EventLogCode = 107;
            EventLogMessage = "Copying from Staging to Template";
            // The template gets the reference file before any user data is added; the result of
            // this copy does not stop the upgrade, so a failure shows only in the log.
            AuditedFileCopy(StagingFilePath, templatePath, EventLogMessage, EventLogCode);

            try
            {
                EventLogCode = 108;
                EventLogMessage = "Copying current data to Staging Database";

                string connectionString;

                connectionString = "URI=file:" + StagingFilePath;

                // A separate connection to the staging file receives the captured rows, each
                // inserted again under DefaultUser by CreateMedForConnection, and then the
                // captured settings; null settings leave the staging Users row as it came.
                using (SQLiteConnection sqlc = new SQLiteConnection(connectionString))
                {
                    sqlc.Open();
                    foreach (UserMed um in allUserMeds)
                    {
                        await CreateMedForConnection(sqlc, um);
                    }

                    UpdateUserSettingsForConnection(sqlc, currentUserSettings);

                    sqlc.Close();
                }

                EventLogWriter.LogInformation(EventLogMessage, EventLogCode);
            }
            catch (Exception)
            {
                // A failure while carrying data over is logged and rethrown, so the staging file
                // does not replace the live database below.
                EventLogWriter.LogError(EventLogMessage, EventLogCode);
                throw;
            }



            EventLogCode = 109;
            EventLogMessage = "Copying Staging to Live database";
            // Overwrites the live file with the filled staging file; AuditedFileCopy deletes the
            // old live file first, and its result does not stop the method.
            AuditedFileCopy(StagingFilePath, DatabasePath, EventLogMessage, EventLogCode);
        }


        /// <summary>
        /// Tries five-digit suffixes from 00000 upward and returns the first for which stem + "." +
        /// suffix does not exist in path. If every name through 99998 exists, the loop stops when
        /// the counter reaches 99999 and returns "99998", which exists, so the backup check in
        /// CopyNewDB then throws.
        /// </summary>
        private string GetNextSuffix(string path, string stem)
        {
            long numberSuffix;
            bool found;
            string suffixString;

            numberSuffix = 0;
            found = false;
            suffixString = string.Empty;

            do
            {
                // "D5" pads with zeros, so 7 becomes "00007".
                suffixString = numberSuffix.ToString("D5");

                if (System.IO.File.Exists(Path.Combine(path, stem + "." + suffixString)))
                {
                    numberSuffix++;
                }
                else
                {
                    found = true;
                }
            } while ((!found) && (numberSuffix < 99999));

            return suffixString;
        }

        /// <summary>
        /// Copies a file and reports the outcome as a bool instead of throwing for the checked
        /// failures: a missing source, a destination that is still there after deletion, an
        /// exception from File.Copy, or no destination afterwards. Each failure is logged as an
        /// error under eventCode, and success is logged as information.
        /// </summary>
        private bool AuditedFileCopy(string from, string to, string eventMessage, int eventCode)
        {
            if (!File.Exists(from))
            {
                EventLogWriter.LogError("Source file does not exist: " + from, eventCode);
                return false;
            }

            // An existing destination is deleted first, so the final existence check cannot
            // mistake an old file for the new copy.
            if (File.Exists(to))
            {
                File.Delete(to);
            }

            if (File.Exists(to))
            {
                EventLogWriter.LogError("Destination file still exists, after attempted delete", eventCode);
                return false;
            }

            try
            {
                File.Copy(from, to, true);
            }
            catch 
            {
                EventLogWriter.LogError("File Copy operation threw an exception", eventCode);
                return false;
            }

            if(!File.Exists(to))
            {
                EventLogWriter.LogError("Even following Copy operation, dest file does not exist", eventCode);
                return false;
            }
            EventLogWriter.LogInformation("Copy successful", eventCode);
            return true;
        }

        public override UserSettings ReadUserPreferences()
        {
            UserSettings returnValue = null;

            CheckConnection(connection);
            using (var cmd = new SQLiteCommand(connection))
            {
                // date() turns the Julian day number written by UpdateUserSettingsForConnection
                // back into "YYYY-MM-DD" text for GetDateTime; the LEFT OUTER JOIN keeps the user
                // row when no authority matches, leaving columns 4 and 5 NULL.
                cmd.CommandText = "SELECT Users.Name, date(DateOfBirth), NINumber, NHSNumber, Authorities.Id, Authorities.Name, DefaultExportFolder, DefaultDownloadFolder FROM Users LEFT OUTER JOIN Authorities ON Authorities.Id = Users.Authority WHERE Users.Id = @userId";
                cmd.Parameters.Clear();
                cmd.Parameters.AddWithValue("@userId", DefaultUser);
                cmd.Prepare();

                using (SQLiteDataReader reader = cmd.ExecuteReader())
                {
                    // there should only actually be one record here
                    if (reader.HasRows)
                    {
                        reader.Read();

                        returnValue = new UserSettings();

                        // Each NULL text column becomes an empty string rather than null.
                        if (!reader.IsDBNull(0))
                        {
                            returnValue.Name = reader.GetString(0);
                        }
                        else
                        {
                            returnValue.Name = string.Empty;
                        }
                        if (reader.IsDBNull(1))
                        {
                            returnValue.DateOfBirth = null;
                        }
                        else
                        {
                            returnValue.DateOfBirth = GetDateTime(reader.GetString(1));
                        }
                        if (!reader.IsDBNull(2))
                        {
                            returnValue.NINumber = reader.GetString(2);
                        }
                        else
                        {
                            returnValue.NINumber = string.Empty;
                        }
                        if (!reader.IsDBNull(3))
                        {
                            returnValue.NHSNumber = reader.GetString(3);
                        }
                        else
                        {
                            returnValue.NHSNumber = string.Empty;
                        }
                        // With no joined authority, Approver is null; otherwise its Id becomes
                        // text and its Name is read from the joined row.
                        if (reader.IsDBNull(4))
                        {
                            // empty authority!
                            returnValue.Approver = null;
                        }
                        else
                        {
                            returnValue.Approver = new ApprovalAuthority();
                            returnValue.Approver.Id = reader.GetInt32(4).ToString();
                            returnValue.Approver.Name = reader.GetString(5);
                        }
                        if (!reader.IsDBNull(6))
                        {
                            returnValue.DefaultExportFolder = reader.GetString(6);
                        }
                        else
                        {
                            returnValue.DefaultExportFolder = string.Empty;
                        }

                        if (!reader.IsDBNull(7))
                        {
                            // The DefaultDownloadFolder column fills DefaultUpgradeFolder, and
                            // UpdateUserSettingsForConnection writes that property back to the
                            // same column.
                            returnValue.DefaultUpgradeFolder = reader.GetString(7);
                        }
                        else
                        {
                            returnValue.DefaultUpgradeFolder = string.Empty;
                        }
                    }
                }
            }

            return returnValue;
        }


        public override void UpdateUserSettings(UserSettings settings)
        {
            // Writes to the shared connection; CopyNewDB calls the connection form directly to
            // write into the staging file.
            UpdateUserSettingsForConnection(connection, settings);
        }

        private void UpdateUserSettingsForConnection(SQLiteConnection c, UserSettings settings)
        {
            // Null settings are a no-op, so CopyNewDB can pass on a missing preferences row
            // unchanged.
            if (settings == null)
            {
                return;
            }

            CheckConnection(c);
            using (var cmd = new SQLiteCommand(c))
            {
                // Every column is overwritten in one statement, so the settings object must carry
                // all values, not only the changed ones.
                cmd.CommandText = "UPDATE Users SET Name = @name, DateOfBirth = julianday(@dob), NINumber = @nino, NHSNumber = @nhsno, Authority = @auth, DefaultExportFolder = @defexp, DefaultDownloadFolder = @defupg WHERE Users.Id = @userId";
                cmd.Parameters.Clear();
                cmd.Parameters.AddWithValue("@userId", DefaultUser);
                cmd.Parameters.AddWithValue("@name", settings.Name);
                cmd.Parameters.AddWithValue("@nino", settings.NINumber);
                cmd.Parameters.AddWithValue("@nhsno", settings.NHSNumber);
                cmd.Parameters.AddWithValue("@defexp", settings.DefaultExportFolder);
                cmd.Parameters.AddWithValue("@defupg", settings.DefaultUpgradeFolder);
                if (settings.Approver != null)
                {
                    cmd.Parameters.AddWithValue("@auth", settings.Approver.Id);
                }
                else
                {
                    cmd.Parameters.AddWithValue("@auth", System.DBNull.Value);
                }
                if (settings.DateOfBirth.HasValue)
                {
                    // The date goes in as "yyyy-MM-dd" text and julianday() stores it as a Julian
                    // day number, so 2000-01-01 becomes 2451544.5; ReadUserPreferences reverses
                    // this with date().
                    cmd.Parameters.AddWithValue("@dob", settings.DateOfBirth.Value.ToString("yyyy-MM-dd"));
                }
                else
                {
                    cmd.Parameters.AddWithValue("@dob", System.DBNull.Value);
                }
                cmd.Prepare();
                cmd.ExecuteNonQuery();
            }
        }

        public override ApprovalAuthorities ReadMedAuthorities()
        {
            ApprovalAuthorities result = new ApprovalAuthorities();

            CheckConnection(connection);
            // Lists every authority ordered by Id, with Id as text and Name trimmed; these Ids are
            // what MedSearch filters on and what Users.Authority holds.
            using (SQLiteCommand command = new SQLiteCommand("SELECT Id, Name FROM Authorities ORDER By Id;", connection))
            {
                using (SQLiteDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        ApprovalAuthority candidate;

                        candidate = new ApprovalAuthority();
                        candidate.Id = reader.GetInt32(0).ToString();
                        candidate.Name = reader.GetString(1).Trim();

                        result.Add(candidate);
                    }
                }
            }

            return result;
        }

        public override string ReadDefaultDownloadFolder()
        {
            string sqlText;
            string result;

            sqlText = "SELECT DefaultDownloadFolder FROM Users WHERE Id = ";

            // DefaultUser is written into the SQL text rather than bound as a parameter.
            using (SQLiteCommand command = new SQLiteCommand(sqlText + DefaultUser.ToString() + ";", connection))
            {
                // ExecuteScalar gives null when DefaultUser has no row, handled below; a NULL
                // column comes back as DBNull, whose ToString is empty, so both cases end as an
                // empty string.
                object value = command.ExecuteScalar();

                if (value != null)
                {
                    result = value.ToString();
                }
                else
                {
                    result = string.Empty;
                }
            }

            return result;
        }

        /// <summary>
        /// Updates only this column for DefaultUser; a missing user row changes nothing.
        /// </summary>
        public override void UpdateDefaultDownloadFolder(string s)
        {
            CheckConnection(connection);
            using (var cmd = new SQLiteCommand(connection))
            {
                cmd.CommandText = "UPDATE Users SET DefaultDownloadFolder = @folder WHERE Users.Id = @userId";
                cmd.Parameters.Clear();
                cmd.Parameters.AddWithValue("@userId", DefaultUser);
                cmd.Parameters.AddWithValue("@folder", s);
                cmd.Prepare();
                cmd.ExecuteNonQuery();
            }
        }

        public override string ReadDefaultExportFolder()
        {
            string sqlText;
            string result;

            sqlText = "SELECT DefaultExportFolder FROM Users WHERE Id = ";

            using (SQLiteCommand command = new SQLiteCommand(sqlText + DefaultUser.ToString() + ";", connection))
            {
                // As in ReadDefaultDownloadFolder, a missing row gives null and a NULL column
                // gives DBNull, and both end as an empty string.
                object value = command.ExecuteScalar();

                if (value != null)
                {
                    result = value.ToString();
                }
                else
                {
                    result = string.Empty;
                }
            }

            return result;
        }

        /// <summary>
        /// Updates only the export folder column for DefaultUser; a missing user row changes
        /// nothing.
        /// </summary>
        public override void UpdateDefaultExportFolder(string s)
        {
            CheckConnection(connection);
            using (var cmd = new SQLiteCommand(connection))
            {
                cmd.CommandText = "UPDATE Users SET DefaultExportFolder = @folder WHERE Users.Id = @userId";
                cmd.Parameters.Clear();
                cmd.Parameters.AddWithValue("@userId", DefaultUser);
                cmd.Parameters.AddWithValue("@folder", s);
                cmd.Prepare();
                cmd.ExecuteNonQuery();
            }
        }

        public override IEnumerable<TrakkerEvent> ReadRefMedHistory()
        {
            string queryText;
            List<TrakkerEvent> returnValue;

            // Newest update first by FileTime, the same order PrepareNewDB uses to pick the
            // latest.
            queryText = "SELECT Label, FileTime FROM RefMedUpdates ORDER BY FileTime DESC";

            returnValue = new List<TrakkerEvent>();

            CheckConnection(connection);

            using (SQLiteCommand command = new SQLiteCommand(queryText, connection))
            {
                using (SQLiteDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        TrakkerEvent candidate = new TrakkerEvent();

                        candidate.Name = reader.GetString(0).Trim();

                        long unixTime;
                        // FileTime holds Unix seconds and is converted to local time as in
                        // ReadMeds.
                        unixTime = reader.GetInt64(1);

                        DateTime dt = DateTimeOffset.FromUnixTimeSeconds(unixTime).DateTime.ToLocalTime();
                        candidate.TimsStamp = dt;

                        returnValue.Add(candidate);
                    }
                }
            }

            return returnValue;
        }
    }
}
