/*
 * Holds four numbered dose readings, each with a peak value and the time of that peak, as plain
 * settable properties with no checks or computation linking them.
 */
using System;

namespace DosiBase.Classes
{
    class EPDValues
    {
        #region Properties

        public decimal Dose1 { get; set; }
        public decimal Dose2 { get; set; }
        public decimal Dose3 { get; set; }
        public decimal Dose4 { get; set; }


        public decimal Dose1Peak { get; set; }
        public decimal Dose2Peak { get; set; }
        public decimal Dose3Peak { get; set; }
        public decimal Dose4Peak { get; set; }


        /// <summary>
        /// Each timestamp stays DateTime.MinValue until it is set, because DateTime is a value
        /// type.
        /// </summary>
        public DateTime Dose1PeakTimeUTC { get; set; }
        public DateTime Dose2PeakTimeUTC { get; set; }
        public DateTime Dose3PeakTimeUTC { get; set; }
        public DateTime Dose4PeakTimeUTC { get; set; }

        #endregion Properties

    }
}
