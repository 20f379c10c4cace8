/*
 * Returned by PrepareNewDB: a label, a timestamp and a count kept as text.
 */
using System;

namespace Trakker.Model
{
    public class UpdateDatabaseProperties
    {
        public string Label { get; set; }
        public DateTime Timestamp { get; set; }
        public string Count { get; set; }
    }
}
