namespace Trakker.Resources
{
    public static class Constants
    {
        public const string ApplicationName = "Trakker";
        public const string ApplicationCompany = "Trakker";

        /// <summary>
        /// The assembly's version, as AboutVM shows it. DatabaseManager keeps one data folder per
        /// version.
        /// </summary>
        public static readonly string ApplicationVersion = typeof(Constants).Assembly.GetName().Version.ToString();

        // Both formats give text that DateTime.Parse reads back in the invariant culture.
        public const string ApplicationDateFormat = "yyyy-MM-dd";
        public const string ApplicationDateTimeFormat = "yyyy-MM-dd HH:mm";

        public const string FutureDoB = "The date of birth cannot be in the future.";
        public const string NoMeds = "There are no medications to export.";
        public const string UpgradeComplete = "The reference medicines have been updated. The program will now close; please start it again.";
        public const string FileNotExist = "The selected file does not exist.";
        public const string MedDetails_NameLength = "The medication name must be at least three characters long.";
        public const string MedDetails_InvDates = "The end date cannot be before the start date.";
    }
}
