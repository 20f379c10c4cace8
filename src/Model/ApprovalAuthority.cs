using System.Collections.Generic;

namespace Trakker.Model
{
    /// <summary>
    /// An approval authority. The Id is the database key held as text.
    /// </summary>
    public class ApprovalAuthority
    {
        public string Id { get; set; }
        public string Name { get; set; }
    }

    public class ApprovalAuthorities : List<ApprovalAuthority>
    {
        /// <summary>
        /// Returns the authority with the given Id, or null when there is none.
        /// </summary>
        public ApprovalAuthority Find(string id)
        {
            return Find(a => a.Id == id);
        }
    }
}
