/*
 * Holds the user's personal details and folder preferences, and checks the date of birth as a flag
 * set.
 */
using System;

namespace Trakker.Model
{
    [Flags]
    public enum UserInvalidities
    {
        Valid = 0,
        InvalidDob = 1 << 0
    }

    public class UserSettings
    {
        public string Name { get; set; }
        public DateTime? DateOfBirth { get; set; }
        public string NINumber { get; set; }
        public string NHSNumber { get; set; }
        public ApprovalAuthority Approver { get; set; }
        public string DefaultExportFolder { get; set; }
        public string DefaultUpgradeFolder { get; set; }

        public UserInvalidities IsValid()
        {
            UserInvalidities invalidities = UserInvalidities.Valid;

            // Comparing with the start of tomorrow lets any time today pass. A null DateOfBirth
            // makes the lifted comparison false, so it counts as valid.
            if (DateOfBirth >= DateTime.Today.AddDays(1))
            {
                invalidities |= UserInvalidities.InvalidDob;
            }

            return invalidities;
        }
    }
}
