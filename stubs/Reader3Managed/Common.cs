// Stand-in for the reader maker's library: the infrared EPD reader on a serial port and the
// dosimeter lying on it. The reader's port name is the path of a JSON file that stands for the
// dosimeter (see SimulatedEpd.cs). Only the members that DosiBase calls are here.
using System;
using System.Collections.Generic;

namespace Reader3Managed.Common
{
    public delegate void CompletionCallback(CompletionToken token);

    /// <summary>
    /// Names one queued command; after Commit it holds the command's result or its failure.
    /// </summary>
    public class CompletionToken
    {
        internal object Result;
        internal Exception Error;
    }

    public enum EpdType
    {
        Mk2BetaGammaEpd,
        Mk2GammaEpd,
        Mk2NeutronEpd,
        Mk3BetaGammaEpd,
        Mk3GammaEpd,
        Mk3NeutronEpd
    }

    public enum EpdGeneration
    {
        Gen2,
        Gen3
    }

    public enum MeasurementId
    {
        Default,
        Two,
        Three,
        Four
    }

    public enum WearerIdType
    {
        Primary,
        Secondary,
        Tertiary,
        Name
    }

    public enum AlarmThresholdId
    {
        Primary,
        Secondary,
        Tertiary,
        Quaternary
    }

    [Flags]
    public enum OperatingStatusFlags : uint
    {
        None = 0,
        EpdOn = 1 << 0,
        EpdIssued = 1 << 1,
        DetectorTestRequested = 1 << 2,
        DetectorTestPassed = 1 << 3,
        TelemetryOn = 1 << 4,
        TelemetryConnected = 1 << 5,
        CalibrationDue = 1 << 6,
        CalibrationInProgress = 1 << 7,
        GainAdjustable = 1 << 8,
        GainAdjusted = 1 << 9,
        ReducedRateOverrange = 1 << 10,
        DoseWriteEnabled = 1 << 11,
        ClearOnOnEnabled = 1 << 12,
        Golden = 1 << 13,
        ProtectedSession = 1 << 14,
        ResponderEnabled = 1 << 15,
        ResponderTriggered = 1 << 16,
        AlkalineFitted = 1 << 17,
        DeepSleep = 1 << 18,
        CovertMode = 1 << 19,
        PulsedModeEnabled = 1 << 20,
        PulsedModeActive = 1 << 21,
        PulsedModeIndustrial = 1 << 22,
        ManufacturerLockoutActive = 1 << 23
    }

    /// <summary>
    /// The names under which DosiBase tests the on/off and issued bits.
    /// </summary>
    public static class OperatingStatus
    {
        public const OperatingStatusFlags IsIssued = OperatingStatusFlags.EpdIssued;
        public const OperatingStatusFlags OnOffStatus = OperatingStatusFlags.EpdOn;
    }

    [Flags]
    public enum FaultStatusFlags : uint
    {
        None = 0,
        NotInitialized = 1 << 0,
        BadThreshold = 1 << 1,
        BadSensitivities = 1 << 2,
        DetectorTestFail = 1 << 3,
        NotCalibrated = 1 << 4,
        EepromFailure = 1 << 5,
        ErrorLogged = 1 << 6,
        EpdFaulty = 1 << 7,
        TimeInvalid = 1 << 8,
        EarlyCommsTermination = 1 << 9,
        SounderFailure = 1 << 10,
        ResetWhileIssued = 1 << 11,
        DisabledBySystem = 1 << 12,
        RadioFail = 1 << 13,
        BatteryCritical = 1 << 14
    }

    [Flags]
    public enum AlarmStatusFlags : uint
    {
        None = 0,
        DoseWarning = 1 << 0,
        DoseAlarm = 1 << 1,
        DoseOverrange = 1 << 2,
        TotalDoseOverrange = 1 << 3,
        RateWarning = 1 << 4,
        RateAlarm = 1 << 5,
        RateOverrange = 1 << 6,
        PulseOverrange = 1 << 7,
        LatchedRateWarning = 1 << 8,
        LatchedRateAlarm = 1 << 9,
        LatchedRateOverrange = 1 << 10,
        LatchedPulseOverrange = 1 << 11,
        StayTimeExceeded = 1 << 12,
        ReturnForRead = 1 << 13,
        AbuseAlarm = 1 << 14,
        LowBattery = 1 << 15,
        TelemetryAlert = 1 << 16
    }

    public class EpdId
    {
        public uint Id { get; set; }
        public EpdGeneration Gen { get; set; }
    }

    public class DiscoveryEventArgs : EventArgs
    {
        public List<EpdId> DiscoveredEpds { get; set; }
    }

    public class ConnectEventArgs : EventArgs
    {
        public EpdId EpdId { get; set; }
    }

    public interface IEpdTime
    {
        DateTime Utc { get; }
    }

    public class EpdTime : IEpdTime
    {
        public EpdTime(DateTime utc)
        {
            Utc = utc;
        }

        public DateTime Utc { get; }
    }

    public class DoseValue
    {
        public MeasurementId Id { get; set; }
        public float Value { get; set; }
    }

    public class PeakDoseRate
    {
        public MeasurementId Id { get; set; }
        public float Value { get; set; }
        public EpdTime PeakTimeUtc { get; set; }
    }

    public class EventLogEntry
    {
        public uint EventId { get; set; }
        public EpdTime Time { get; set; }
    }

    public class DoseProfileRecordBase
    {
        public uint Id { get; set; }
        public EpdTime TimeStamp { get; set; }
        public float Value { get; set; }
    }

    public class DoseProfileDoseRecord : DoseProfileRecordBase
    {
    }

    public class DoseProfileEventRecord : DoseProfileRecordBase
    {
        public string EventDecoded { get; set; }
    }

    public class DoseProfileConfig
    {
        public ushort Interval { get; set; }
        public float DoseIncrement { get; set; }
        public MeasurementId[] Measurands { get; set; }
    }

    public class AlarmThresholdData
    {
        public AlarmThresholdData(AlarmThresholdId id, float value)
        {
            Id = id;
            Value = value;
        }

        public AlarmThresholdId Id { get; }
        public float Value { get; }
    }

    public class AlarmThresholds
    {
        public AlarmThresholds(MeasurementId id)
        {
            Id = id;
        }

        public MeasurementId Id { get; }
        public List<AlarmThresholdData> Thresholds { get; } = new List<AlarmThresholdData>();
    }

    public class EpdStatus
    {
        public OperatingStatusFlags OperatingStatus { get; set; }
        public FaultStatusFlags FaultStatus { get; set; }
        public AlarmStatusFlags AlarmStatus { get; set; }
        public uint IssueCount { get; set; }
        public uint FaultCode { get; set; }
        public string FaultCodeDecoded { get; set; }
        public uint DoseAlarms { get; set; }
    }

    public interface IEpdStack
    {
        event EventHandler<DiscoveryEventArgs> EpdsDiscovered;

        void Open(string port);
        void Close();
        void StartDiscovery();
        IEpdInterface CreateEpd(EpdId id);
        void ReleaseEpd(IEpdInterface epd);
    }

    public static class StackFactory
    {
        public static IEpdStack CreateInterface()
        {
            return new SimulatedStack();
        }
    }

    public interface IEpdInterface
    {
        event EventHandler<ConnectEventArgs> Connected;
        event EventHandler<ConnectEventArgs> Disconnected;

        void Connect(bool exclusive);
        void Commit();

        CompletionToken BeginReadEpdType(CompletionCallback callback);
        void EndReadEpdType(CompletionToken token, out EpdType type);
        CompletionToken BeginReadEpdSerialNum(CompletionCallback callback);
        void EndReadEpdSerialNum(CompletionToken token, out uint serialNumber);
        CompletionToken BeginReadEpdIdentities(CompletionCallback callback);
        void EndReadEpdIdentities(CompletionToken token, out uint epdId, out EpdType epdType, out uint canBusGroup,
                                  out Version hardwareVersion, out Version firmwareVersion, out string canBusNodeName);
        CompletionToken BeginReadWearerId(WearerIdType type, CompletionCallback callback);
        void EndReadWearerId(CompletionToken token, out string wearerId, out WearerIdType type);
        CompletionToken BeginWriteWearerId(WearerIdType type, string wearerId, CompletionCallback callback);
        void EndWriteWearerId(CompletionToken token);
        CompletionToken BeginReadStatus(CompletionCallback callback);
        void EndReadStatus(CompletionToken token, out EpdStatus status);
        CompletionToken BeginReadEventLog(int first, int count, CompletionCallback callback);
        void EndReadEventLog(CompletionToken token, out EventLogEntry[] entries);
        CompletionToken BeginReadRealTimeClock(CompletionCallback callback);
        void EndReadRealTimeClock(CompletionToken token, out IEpdTime time);
        CompletionToken BeginReadDoses(MeasurementId[] ids, CompletionCallback callback);
        void EndReadDoses(CompletionToken token, out DoseValue[] doses, out IEpdTime time);
        CompletionToken BeginReadPeakRates(MeasurementId[] ids, CompletionCallback callback);
        void EndReadPeakRates(CompletionToken token, out PeakDoseRate[] peakRates);
        CompletionToken BeginReadDoseProfileByTime(DateTime from, DateTime to, CompletionCallback callback);
        void EndReadDoseProfile(CompletionToken token, out DoseProfileRecordBase[] records);
        CompletionToken BeginReadFactoryCalDate(CompletionCallback callback);
        void EndReadFactoryCalDate(CompletionToken token, out DateTime date);
        CompletionToken BeginReadCalDueDate(CompletionCallback callback);
        void EndReadCalDueDate(CompletionToken token, out DateTime date);
        CompletionToken BeginWriteAlarmThresholds(AlarmThresholds thresholds, CompletionCallback callback);
        void EndWriteAlarmThresholds(CompletionToken token);
        void EndReadAlarmThresholds(CompletionToken token, out AlarmThresholds thresholds);
        CompletionToken BeginWriteEpdOnOffState(bool on, CompletionCallback callback);
        void EndWriteEpdOnOffState(CompletionToken token);
        CompletionToken BeginIssueEPD(CompletionCallback callback);
        void EndIssueEPD(CompletionToken token);
        CompletionToken BeginDeissueEPD(CompletionCallback callback);
        void EndDeissueEPD(CompletionToken token);
        CompletionToken BeginClearDose(CompletionCallback callback);
        void EndClearDose(CompletionToken token);
        CompletionToken BeginClearTotalDose(CompletionCallback callback);
        void EndClearTotalDose(CompletionToken token);
        CompletionToken BeginClearPeakRates(CompletionCallback callback);
        void EndClearPeakRates(CompletionToken token);
    }
}
