/*
 * Pair of nullable start and end dates; either may be left unset.
 */
using System;

namespace Zalrivel.Sitefinity.Utils.Objects
{
    public class DateRange
    {
        public DateTime? Start { get; set; }
        public DateTime? End { get; set; }
    }
}
