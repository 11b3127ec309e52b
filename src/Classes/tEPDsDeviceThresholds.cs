/*
 * Holds one database row of threshold settings, which ReadEpdDeviceThreshold fills through Dapper
 * by matching column names. Every limit is nullable, so a NULL column stays apart from zero. The
 * sixteen doubles form four groups of four: dose alarm, dose warning, rate alarm and rate warning,
 * each over the same four Hp prefixes.
 */
namespace DosiBase.Classes
{
    /// <summary>
    /// One row of tThresholds: the alarm thresholds of a task.
    /// </summary>
    public class tEPDsDeviceThresholds
    {
        public int Id { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public int? Priority { get; set; }
        public string Type { get; set; }

        public double? Hp10DoseAlarm { get; set; }
        public double? Hp07DoseAlarm { get; set; }
        public double? Hp10GDoseAlarm { get; set; }
        public double? Hp10NDoseAlarm { get; set; }

        public double? Hp10DoseWarning { get; set; }
        public double? Hp07DoseWarning { get; set; }
        public double? Hp10GDoseWarning { get; set; }
        public double? Hp10NDoseWarning { get; set; }

        public double? Hp10RateAlarm { get; set; }
        public double? Hp07RateAlarm { get; set; }
        public double? Hp10GRateAlarm { get; set; }
        public double? Hp10NRateAlarm { get; set; }

        public double? Hp10RateWarning { get; set; }
        public double? Hp07RateWarning { get; set; }
        public double? Hp10GRateWarning { get; set; }
        public double? Hp10NRateWarning { get; set; }

        /// <summary>
        /// StayTime is the only integer limit and, like the others, is null when its column is
        /// NULL.
        /// </summary>
        public int? StayTime { get; set; }
    }
}
