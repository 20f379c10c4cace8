/*
 * A named event with its timestamp, read back as reference-medication history.
 */
using System;

namespace Trakker.Model
{
    public class TrakkerEvent
    {
        public string Name { get; set; }
        public DateTime TimsStamp { get; set; }
    }
}
