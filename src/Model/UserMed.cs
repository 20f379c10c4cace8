/*
 * Models one medication a user records, with optional start and end dates, and reports its errors
 * as combinable flags.
 */
using System;

namespace Trakker.Model
{
    [Flags]
    public enum UserMedInvalidities
    {
        Valid = 0,
        AbsentName = 1 << 0,
        ShortName = 1 << 1,
        DatesInReverse = 1 << 2
    }

    public class UserMed
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Notes { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }

        /// <summary>
        /// Collects every problem instead of stopping at the first. For example, a two-letter name
        /// whose start is after its end gives ShortName | DatesInReverse.
        /// </summary>
        public UserMedInvalidities IsValid()
        {
            UserMedInvalidities invalidities = UserMedInvalidities.Valid;

            // A missing name is reported only as AbsentName, never also as ShortName.
            if (String.IsNullOrEmpty(Name))
            {
                invalidities |= UserMedInvalidities.AbsentName;
            }
            else if (Name.Length < 3)
            {
                invalidities |= UserMedInvalidities.ShortName;
            }

            // Open-ended ranges pass, because the order is checked only when both dates are set.
            if (StartDate != null && EndDate != null && StartDate > EndDate)
            {
                invalidities |= UserMedInvalidities.DatesInReverse;
            }

            return invalidities;
        }
    }
}
