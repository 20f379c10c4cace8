/*
 * Holds one row from the future-meds procedure, with its integer Id and dates.
 */
namespace Trakker.Model
{
    using System;
    
    public class ReadUserMedsFuture_Result
    {
        public int Id { get; set; }
        public Nullable<System.DateTime> StartDate { get; set; }
        public Nullable<System.DateTime> EndDate { get; set; }
        public string Name { get; set; }
        public string Notes { get; set; }
    }
}
