/*
 * Holds one row from the single-med read procedure; it has no Id column.
 */
namespace Trakker.Model
{
    using System;
    
    public class ReadUserMed_Result
    {
        public Nullable<System.DateTime> StartDate { get; set; }
        public Nullable<System.DateTime> EndDate { get; set; }
        public string Name { get; set; }
        public string Notes { get; set; }
    }
}
