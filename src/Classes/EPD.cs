/*
 * Wraps one dosimeter reached through a reader on a COM port and turns the reader stack's
 * asynchronous Begin/End requests into blocking calls. Each public operation creates a fresh
 * AutoResetEvent, queues one or more Begin requests with a completion callback, sends them with
 * Commit and waits on the event with a fixed timeout. The callback calls the matching End method,
 * stores the result in a field and signals the event. Public methods return those fields whether
 * or not the wait timed out. A single flag, set by a failing callback or a disconnect, silences
 * every later callback, and the reader stack itself is a process-wide object held by Program and
 * created by the first instance.
 */
using System;
using System.Management;
using System.Threading;
using Reader3Managed.Common;
using Reader3Managed.Mk3;
using EventLogEntry = Reader3Managed.Common.EventLogEntry;

namespace DosiBase.Classes
{
    /// <summary>
    /// If the constructor returned early, _epd stays null and every operation method throws
    /// NullReferenceException at its first call on it; InitDevice fills the type, wearer and
    /// version fields that Issue and the getters rely on.
    /// </summary>
    internal class EPD
    {

        #region "Stop Handles"
        /// <summary>
        /// One handle per device operation. Each is replaced by a new unsignalled event at the
        /// start of its operation, and its callback signals whichever event the field holds at the
        /// moment the callback runs.
        /// </summary>
        private AutoResetEvent _stopHandleReadEpdType;
        private AutoResetEvent _stopHandleReadWearerIdPrimary;
        private AutoResetEvent _stopHandleReadWearerIdName;
        private AutoResetEvent _stopHandleReadDoses;
        private AutoResetEvent _stopHandleReadPeakRates;
        private AutoResetEvent _stopHandleReadDoseProfileDoseBase;
        private AutoResetEvent _stopHandleClearDose;
        private AutoResetEvent _stopHandleClearTotalDose;
        private AutoResetEvent _stopHandleClearPeakRates;
        private AutoResetEvent _stopHandleDeissueEPD;
        private AutoResetEvent _stopHandleWriteWearerId;
        private AutoResetEvent _stopHandleWriteTaskId;
        private AutoResetEvent _stopHandleReadTaskId;
        private AutoResetEvent _stopHandleReadEventLog;
        private AutoResetEvent _stopHandleIssueEPD;
        private AutoResetEvent _stopHandleReadStatus;
        private AutoResetEvent _stopHandleWriteEpdOnOffState;
        private AutoResetEvent _stopHandleRealTimeClock;
        private AutoResetEvent _stopHandleRealTimeClockWrite;
        private AutoResetEvent _stopHandleReadEpdIdentities;
        private AutoResetEvent _stopHandleWriteAlarmThresholds;
        private AutoResetEvent _stopHandleReadAlarmThresholds;
        private AutoResetEvent _stopHandleReadFactoryCalDate;
        private AutoResetEvent _stopHandleReadCalDueDate;
        private AutoResetEvent _stopHandleReadDoseProfileConfiguration;
        private AutoResetEvent _stopWriteDoseProfileConfigInterval;
        private AutoResetEvent _stopWriteDoseProfileConfigIncremental;
        private AutoResetEvent _stopWriteDoseProfileConfigProfileMeasurands;
        private AutoResetEvent _stopReadEpdSerialNum;
        #endregion

        /// <summary>
        /// _epd is set once by the constructor from discovery; _epd3 is the same object cast to the
        /// Mk3 interface and is reassigned before each Mk3 request, because the Mk3 callbacks read
        /// it.
        /// </summary>
        private IEpdInterface _epd;
        private IEpdMk3Interface _epd3;

        /// <summary>
        /// Filled by InitDevice; both stay empty strings if the wearer reads never complete.
        /// </summary>
        private string _wearerID = "";
        private string _wearerName = "";

        /// <summary>
        /// Set together by ReadEpdTypeComplete during InitDevice and null until that read
        /// completes; Issue branches on _EPDTypeName.
        /// </summary>
        private string _EPDType;
        private string _EPDTypeName;
        /// <summary>
        /// Copied from the stack's discovery result in the constructor; stays 0 when the
        /// constructor returns early.
        /// </summary>
        private uint _deviceID;
        /// <summary>
        /// DeIssue resets both arrays to empty before its reads, so a read that never completes
        /// yields no channels rather than ones from an earlier call.
        /// </summary>
        private DoseValue[] _doseValues = new DoseValue[] { };
        private PeakDoseRate[] _peakDoseRates = new PeakDoseRate[] { };
        /// <summary>
        /// Overwritten by every completed status read and never cleared, so it holds the latest
        /// snapshot from any earlier call on this instance.
        /// </summary>
        private EpdStatus _epdStatus;
        private IEpdTime _epdTime;
        private EventLogEntry[] _epdLogs;
        private string _epdtask;
        private DoseProfileRecordBase[] _doseProfileRecordBase = new DoseProfileRecordBase[] { };
        /// <summary>
        /// Decides whether GetTask and the task ID and clock steps of Issue send their Mk3 requests
        /// at all.
        /// </summary>
        private EpdGeneration _gen;

        /// <summary>
        /// Version strings come from ReadEpdIdentitiesComplete during InitDevice; the two dates and
        /// the profile configuration are filled by their own read methods below.
        /// </summary>
        string _HardVersion = "";
        string _SoftVersion = "";
        DateTime _FactoryCalDate;
        DateTime _CalDueDate;
        DoseProfileConfig _ProfileConfiguration;
        AlarmThresholds _thresholds;

        /// <summary>
        /// Serial number returned by GetSerialNumber; 0 until a read completes.
        /// </summary>
        uint _epdId;

        /// <summary>
        /// Once set, nothing in this class clears it. Every later completion callback then returns
        /// before signalling its handle, so each wait on this instance runs to its full timeout and
        /// the getters return whatever their fields already hold; DeIssue throws instead.
        /// </summary>
        private bool _skipJob;

        /// <summary>
        /// Opens the shared reader stack on the given port only when no instance has done so yet;
        /// later instances reuse it and ignore comPort. When no device is connected or discovery
        /// returns null, the constructor returns before subscribing to connection events and before
        /// copying the discovery ID and generation.
        /// </summary>
        public EPD(string comPort)
        {
            if (Program.EpdStack == null)
            {
                try
                {
                    Program.EpdStack = new EdpStack(comPort);
                }
                catch (Exception e)
                {
                    Program.WriteLog(e.Message);
                    // The underlying message is logged and the exception kept as the inner one;
                    // the thrown message names the port that failed.
                    throw new EpdReaderException("EPD adapter could not be found. " + Environment.NewLine +
                                                " Failed to open " + comPort, e);
                }
            }
            _epd = Program.EpdStack.Discover();
            // Either early return skips the event subscriptions, so disconnect handling never runs
            // for this instance.
            if (!Program.EpdStack.EpdConnected) return;
            if (_epd == null) return;
            _epd.Disconnected += EpdDisconnecting;
            _epd.Connected += EpdConnecting;

            _deviceID = Program.EpdStack.DiscoveryId.Id;
            _gen = Program.EpdStack.DiscoveryId.Gen;
        }

        /// <summary>
        /// Runs when the stack reports the device gone. Setting _skipJob first makes every callback
        /// still pending on this instance return without signalling, so blocked waits end only by
        /// timeout. The stack is then marked disconnected, allowed to autosense again and asked to
        /// reset the device and connection by the ID carried in the event args.
        /// </summary>
        void EpdDisconnecting(object sender, ConnectEventArgs e)
        {
            _skipJob = true;
            Program.EpdStack.EpdConnected = false;
            Program.EpdStack.AllowAutosense = true;
            Program.EpdStack.ResetEpdAndConnection(e.EpdId.Id);
        }
        /// <summary>
        /// On reconnect only autosense is re-enabled; _skipJob is left set, so this instance stays
        /// silenced.
        /// </summary>
        void EpdConnecting(object sender, ConnectEventArgs e)
        {
            Program.EpdStack.AllowAutosense = true;
        }

        /// <summary>
        /// Asks the shared stack whether _deviceID is among its known devices; ExistEpdInList
        /// queries it afresh on every read.
        /// </summary>
        private bool ReadEpdFromList()
        {
            return Program.EpdStack.ExistInEpdList(_deviceID);
        }

        public bool ExistEpdInList
        {
            get
            {
                return ReadEpdFromList();
            }
        }
        public string HardVersion
        {
            get
            {
                return this._HardVersion;
            }
        }
        public string SoftVersion
        {
            get
            {
                return this._SoftVersion;
            }
        }
        public string EPDType
        {
            get
            {
                return _EPDType;
            }
        }
        public string EPDTypeName
        {
            get
            {
                return _EPDTypeName;
            }
        }
        public uint DeviceID
        {
            get
            {
                return _deviceID;
            }
        }
        public string WearerID
        {
            get
            {
                return _wearerID;
            }
        }

        public string WearerName
        {
            get
            {
                return _wearerName;
            }
        }

        public EpdGeneration Gen
        {
            get
            {
                return _gen;
            }
        }

        /// <summary>
        /// Fails fast when the device is no longer listed. The four reads are queued and sent by
        /// one Commit, then waited on one after another for up to one second each, so the call
        /// blocks at most about four seconds. Any read that misses its timeout leaves its field as
        /// it was: empty wearer strings, null type and empty version strings.
        /// </summary>
        public void InitDevice()
        {
            if (!ExistEpdInList)
            {
                throw new EpdReaderException(Program.Translate("EPD not found!")
                                             + Environment.NewLine +
                                             Program.Translate(
                                                 "Please verify that dosimeter is attached to the reader device."));
            }


            _stopHandleReadEpdType = new AutoResetEvent(false);
            _stopHandleReadWearerIdPrimary = new AutoResetEvent(false);
            _stopHandleReadWearerIdName = new AutoResetEvent(false);
            _stopHandleReadEpdIdentities = new AutoResetEvent(false);

            _epd.BeginReadEpdType(ReadEpdTypeComplete);
            _epd.BeginReadWearerId(WearerIdType.Primary, ReadWearerIdPrimaryComplete);
            _epd.BeginReadWearerId(WearerIdType.Name, ReadWearerIdNameComplete);
            _epd.BeginReadEpdIdentities(ReadEpdIdentitiesComplete);
            _epd.Commit();



            _stopHandleReadEpdType.WaitOne(1000);
            _stopHandleReadWearerIdPrimary.WaitOne(1000);
            _stopHandleReadWearerIdName.WaitOne(1000);
            _stopHandleReadEpdIdentities.WaitOne(1000);
        }

        /// <summary>
        /// Returns the stored status; after a timeout this is the snapshot from an earlier read, or
        /// null if none has completed.
        /// </summary>
        public EpdStatus GetStatus()
        {
            _stopHandleReadStatus = new AutoResetEvent(false);
            _epd.BeginReadStatus(ReadStatusComplete);
            _epd.Commit();

            _stopHandleReadStatus.WaitOne(2000);

            return _epdStatus;
        }

        /// <summary>
        /// Only Gen3 devices are asked for the task name; other generations get null without any
        /// request. A timed-out read returns the previously stored task string, which is null
        /// before the first completed read.
        /// </summary>
        public string GetTask()
        {
            if (_gen == EpdGeneration.Gen3)
            {
                _epd3 = (IEpdMk3Interface)_epd;
                _stopHandleReadTaskId = new AutoResetEvent(false);
                _epd3.BeginReadTaskId(TaskIdType.TaskName,ReadTaskIdComplete);
                _epd.Commit();
                _stopHandleReadTaskId.WaitOne(2000);

                return _epdtask;
            }
            else
                return null;
        }

        /// <summary>
        /// Pattern shared by the callbacks below: return at once if _skipJob is set, otherwise call
        /// End, store its out values and signal the handle. An exception from End sets _skipJob
        /// without signalling, so the waiting caller runs to its full timeout.
        /// </summary>
        private void ReadTaskIdComplete(CompletionToken token)
        {
            if (_skipJob)
                return;

            try
            {
                TaskIdType t;
                // The TaskIdType returned alongside is discarded; only the name string is kept.
                _epd3.EndReadTaskId(token, out _epdtask, out t);
                _stopHandleReadTaskId.Set();
            }
            catch
            {
                _skipJob = true;
            }
        }

        /// <summary>
        /// Returns null until a read has completed on this instance, otherwise the latest stored
        /// entries.
        /// </summary>
        public EventLogEntry[] ReadEventLog()
        {
            _stopHandleReadEventLog = new AutoResetEvent(false);
            _epd.BeginReadEventLog(0, 10, ReadEventLogComplete);
            _epd.Commit();
            _stopHandleReadEventLog.WaitOne(2000);

            return _epdLogs;
        }

        private void ReadEventLogComplete(CompletionToken token)
        {
            if (_skipJob)
                return;

            try
            {
                _epd.EndReadEventLog(token, out _epdLogs);
                _stopHandleReadEventLog.Set();
            }
            catch
            {
                _skipJob = true;
            }
        }

        /// <summary>
        /// Returns null until a clock read has completed; after a timeout it returns the time from
        /// an earlier read.
        /// </summary>
        public IEpdTime GetTime()
        {
            _stopHandleRealTimeClock = new AutoResetEvent(false);
            _epd.BeginReadRealTimeClock(ReadRealTimeClockComplete);
            _epd.Commit();
            _stopHandleRealTimeClock.WaitOne(2000);
            return _epdTime;
        }

        private void ReadRealTimeClockComplete(CompletionToken token)
        {
            if (_skipJob)
                return;

            try
            {
                _epd.EndReadRealTimeClock(token, out _epdTime);
                _stopHandleRealTimeClock.Set();
            }
            catch
            {
                _skipJob = true;
            }
        }

        /// <summary>
        /// Returns 0 until a read completes; after a timeout, the value from an earlier read on
        /// this instance.
        /// </summary>
        public uint GetSerialNumber()
        {
            _stopReadEpdSerialNum = new AutoResetEvent(false);
            _epd.BeginReadEpdSerialNum(ReadEpdSerialNumComplete);
            _epd.Commit();
            _stopReadEpdSerialNum.WaitOne(2000);

            return _epdId;
        }

        private void ReadEpdSerialNumComplete(CompletionToken token)
        {
            if (_skipJob)
                return;

            try
            {
                _epd.EndReadEpdSerialNum(token, out _epdId);
                _stopReadEpdSerialNum.Set();
            }
            catch
            {
                _skipJob = true;
            }
        }

        /// <summary>
        /// Casts without a generation check, so a device object that does not implement
        /// IEpdMk3Interface throws InvalidCastException here. It commits through _epd3, which is
        /// the same object as _epd.
        /// </summary>
        public DoseProfileConfig ReadDoseProfileConfiguration()
        {
            _epd3 = (IEpdMk3Interface)_epd;

            _stopHandleReadDoseProfileConfiguration = new AutoResetEvent(false);
            _epd3.BeginReadDoseProfileConfiguration(ReadDoseProfileConfigurationComplete);
            _epd3.Commit();
            _stopHandleReadDoseProfileConfiguration.WaitOne(2000);
            return _ProfileConfiguration;
        }

        private void ReadDoseProfileConfigurationComplete(CompletionToken token)
        {
            if (_skipJob)
                return;

            try
            {
                _epd3.EndReadDoseProfileConfiguration(token, out _ProfileConfiguration);
                _stopHandleReadDoseProfileConfiguration.Set();
            }
            catch
            {
                _skipJob = true;
            }
        }

        /// <summary>
        /// Writes the host's local time (DateTime.Now, not UTC) to the device clock, with the same
        /// unchecked cast as ReadDoseProfileConfiguration. Nothing reports whether the write
        /// completed within the one-second wait.
        /// </summary>
        public void TimeSync()
        {
            _epd3 = (IEpdMk3Interface)_epd;

            _stopHandleRealTimeClockWrite = new AutoResetEvent(false);
            DateTime d = DateTime.Now;
            _epd3.BeginWriteRealTimeClock(d, WriteRealTimeClockComplete);
            _epd3.Commit();
            _stopHandleRealTimeClockWrite.WaitOne(1000);
        }

        private void WriteRealTimeClockComplete(CompletionToken token)
        {
            if (_skipJob)
                return;

            try
            {
                _epd3.EndWriteRealTimeClock(token);

                _stopHandleRealTimeClockWrite.Set();
            }
            catch
            {
                _skipJob = true;
            }
        }

        /// <summary>
        /// Sends interval, dose increment and measurand list as three separately committed
        /// requests, each awaited for up to a second before the next is queued, so they reach the
        /// device in that order. If an earlier write fails, the later ones are still sent but their
        /// callbacks return without signalling, costing a full second each.
        /// </summary>
        public void WriteDoseProfileConfig(UInt16 Interval, float doseIncrement, MeasurementId[] ids)
        {
            _epd3 = (IEpdMk3Interface)_epd;

            _stopWriteDoseProfileConfigInterval = new AutoResetEvent(false);
            _epd3.BeginWriteDoseProfileInterval(Interval, WriteDoseProfileConfigIntervalComplete);
            _epd3.Commit();
            _stopWriteDoseProfileConfigInterval.WaitOne(1000);

            _stopWriteDoseProfileConfigIncremental = new AutoResetEvent(false);
            _epd3.BeginWriteDoseProfileDoseIncrement(doseIncrement, WriteDoseProfileConfigIncrementalComplete);
            _epd3.Commit();
            _stopWriteDoseProfileConfigIncremental.WaitOne(1000);

            _stopWriteDoseProfileConfigProfileMeasurands = new AutoResetEvent(false);
            _epd3.BeginWriteDoseProfileMeasurands(ids, WriteDoseProfileConfigMeasurandsComplete);
            _epd3.Commit();
            _stopWriteDoseProfileConfigProfileMeasurands.WaitOne(1000);
        }

        private void WriteDoseProfileConfigIntervalComplete(CompletionToken token)
        {
            if (_skipJob)
                return;

            try
            {
                _epd3.EndWriteDoseProfileInterval(token);

                _stopWriteDoseProfileConfigInterval.Set();
            }
            catch
            {
                _skipJob = true;
            }
        }

        private void WriteDoseProfileConfigIncrementalComplete(CompletionToken token)
        {
            if (_skipJob)
                return;

            try
            {
                _epd3.EndWriteDoseProfileDoseIncrement(token);

                _stopWriteDoseProfileConfigIncremental.Set();
            }
            catch
            {
                _skipJob = true;
            }
        }

        private void WriteDoseProfileConfigMeasurandsComplete(CompletionToken token)
        {
            if (_skipJob)
                return;

            try
            {
                _epd3.EndWriteDoseProfileMeasurands(token);

                _stopWriteDoseProfileConfigProfileMeasurands.Set();
            }
            catch
            {
                _skipJob = true;
            }
        }

        /// <summary>
        /// All three clear requests are sent before the first wait starts, so blocking is bounded
        /// by about three seconds in total. Issue calls this before writing wearer IDs.
        /// </summary>
        public void ClearDoses()
        {
            _stopHandleClearDose = new AutoResetEvent(false);
            _epd.BeginClearDose(ClearDoseComplete);
            _epd.Commit();

            _stopHandleClearTotalDose = new AutoResetEvent(false);
            _epd.BeginClearTotalDose(ClearTotalDoseComplete);
            _epd.Commit();

            _stopHandleClearPeakRates = new AutoResetEvent(false);
            _epd.BeginClearPeakRates(ClearPeakRatesComplete);
            _epd.Commit();

            _stopHandleClearDose.WaitOne(1000);
            _stopHandleClearTotalDose.WaitOne(1000);
            _stopHandleClearPeakRates.WaitOne(1000);
        }

        private void ClearDoseComplete(CompletionToken token)
        {
            if (_skipJob)
                return;

            try
            {
                _epd.EndClearDose(token);

                _stopHandleClearDose.Set();
            }
            catch
            {
                _skipJob = true;
            }
        }
        private void ClearTotalDoseComplete(CompletionToken token)
        {
            if (_skipJob)
                return;

            try
            {
                _epd.EndClearTotalDose(token);

                _stopHandleClearTotalDose.Set();
            }
            catch
            {
                _skipJob = true;
            }
        }
        private void ClearPeakRatesComplete(CompletionToken token)
        {
            if (_skipJob)
                return;

            try
            {
                _epd.EndClearPeakRates(token);

                _stopHandleClearPeakRates.Set();
            }
            catch
            {
                _skipJob = true;
            }
        }

        /// <summary>
        /// Both date reads wait up to five seconds and return DateTime.MinValue when no read has
        /// completed on this instance.
        /// </summary>
        public DateTime FactoryCalDate()
        {
            _stopHandleReadFactoryCalDate = new AutoResetEvent(false);
            _epd.BeginReadFactoryCalDate(ReadFactoryCalDateComplete);
            _epd.Commit();

            _stopHandleReadFactoryCalDate.WaitOne(5000);
            return _FactoryCalDate;
        }

        public DateTime CalDueDate()
        {
            _stopHandleReadCalDueDate = new AutoResetEvent(false);
            _epd.BeginReadCalDueDate(ReadCalDueDateComplete);
            _epd.Commit();

            _stopHandleReadCalDueDate.WaitOne(5000);
            return _CalDueDate;
        }

        /// <summary>
        /// Requests dose profile records from IssuedDate up to the current local time. The array is
        /// reset to empty first, so a read that does not complete within five seconds returns an
        /// empty array instead of an earlier profile.
        /// </summary>
        public DoseProfileRecordBase[] GetProfile(DateTime IssuedDate)
        {
            _doseProfileRecordBase = new DoseProfileRecordBase[] { };

            _stopHandleReadDoseProfileDoseBase = new AutoResetEvent(false);
            _epd.BeginReadDoseProfileByTime(IssuedDate, DateTime.Now, ReadDoseProfileComplete);
            _epd.Commit();

            _stopHandleReadDoseProfileDoseBase.WaitOne(5000);

            return _doseProfileRecordBase;
        }

        /// <summary>
        /// Reads final doses and peak rates, maps them onto four fixed channels, then de-issues and
        /// switches the device off based on a fresh status read. Only the dose reads feed the
        /// returned values; failures in the later de-issue or switch-off steps are not reported to
        /// the caller.
        /// </summary>
        public EPDValues DeIssue()
        {
            _doseValues = new DoseValue[] { };
            _peakDoseRates = new PeakDoseRate[] { };
            EPDValues epdValues = new EPDValues();
            // The same empty ID array is passed to both reads; the switches below sort whatever
            // entries come back by their Id.
            MeasurementId[] ids = new MeasurementId[] { };

            _stopHandleReadDoses = new AutoResetEvent(false);
            _stopHandleReadPeakRates = new AutoResetEvent(false);
            _epd.BeginReadDoses(ids, ReadDosesComplete);
            _epd.BeginReadPeakRates(ids, ReadPeakRatesComplete);

            _epd.Commit();

            _stopHandleReadDoses.WaitOne(2000);
            _stopHandleReadPeakRates.WaitOne(2000);
            // Because _skipJob is never cleared, this also throws after a disconnect or a failure
            // in any earlier call on this instance, and no de-issue is sent. A plain timeout
            // without a failure does not throw and yields zero values.
            if (_skipJob)
            {
                throw new EpdReaderException(Program.Translate("Doses could not be read from dosimeter") + " " + _deviceID);
            }

            // Channels absent from the reads keep zero dose, zero peak and the fixed placeholder
            // peak time set below.
            epdValues.Dose1 = decimal.Zero;
            epdValues.Dose2 = decimal.Zero;
            epdValues.Dose3 = decimal.Zero;
            epdValues.Dose4 = decimal.Zero;

            epdValues.Dose1Peak = decimal.Zero;
            epdValues.Dose2Peak = decimal.Zero;
            epdValues.Dose3Peak = decimal.Zero;
            epdValues.Dose4Peak = decimal.Zero;

            epdValues.Dose1PeakTimeUTC = new DateTime(1753, 1, 1);
            epdValues.Dose2PeakTimeUTC = new DateTime(1753, 1, 1);
            epdValues.Dose3PeakTimeUTC = new DateTime(1753, 1, 1);
            epdValues.Dose4PeakTimeUTC = new DateTime(1753, 1, 1);

            // Default, Two, Three and Four map to Dose1 to Dose4; any other Id is ignored and a
            // repeated Id overwrites the earlier entry. Example: entries (Two, 0.5) and (Default,
            // 1.2) give Dose1 = 1.2, Dose2 = 0.5 and Dose3 = Dose4 = 0.
            foreach (DoseValue item in _doseValues)
            {
                switch (item.Id)
                {
                    case MeasurementId.Default:
                        epdValues.Dose1 = (decimal)item.Value;
                        break;
                    case MeasurementId.Two:
                        epdValues.Dose2 = (decimal)item.Value;
                        break;
                    case MeasurementId.Three:
                        epdValues.Dose3 = (decimal)item.Value;
                        break;
                    case MeasurementId.Four:
                        epdValues.Dose4 = (decimal)item.Value;
                        break;
                }
            }

            // Peak entries use the same mapping and also take the UTC peak time from each entry.
            foreach (PeakDoseRate item in _peakDoseRates)
            {
                switch (item.Id)
                {
                    case MeasurementId.Default:
                        epdValues.Dose1Peak = (decimal)item.Value;
                        epdValues.Dose1PeakTimeUTC = item.PeakTimeUtc.Utc;
                        break;
                    case MeasurementId.Two:
                        epdValues.Dose2Peak = (decimal)item.Value;
                        epdValues.Dose2PeakTimeUTC = item.PeakTimeUtc.Utc;
                        break;
                    case MeasurementId.Three:
                        epdValues.Dose3Peak = (decimal)item.Value;
                        epdValues.Dose3PeakTimeUTC = item.PeakTimeUtc.Utc;
                        break;
                    case MeasurementId.Four:
                        epdValues.Dose4Peak = (decimal)item.Value;
                        epdValues.Dose4PeakTimeUTC = item.PeakTimeUtc.Utc;
                        break;
                }
            }

            // _epdStatus is not cleared before this read, so if it times out the two decisions
            // below use the snapshot from an earlier read on this instance.
            _stopHandleReadStatus = new AutoResetEvent(false);
            _epd.BeginReadStatus(ReadStatusComplete);
            _epd.Commit();

            _stopHandleReadStatus.WaitOne(1500);

            // De-issue is sent when the device reports itself issued, or when no status read has
            // completed on this instance. Switch-off below uses the same snapshot.
            if (_epdStatus == null || (_epdStatus.OperatingStatus & OperatingStatus.IsIssued) != 0)
            {
                _stopHandleDeissueEPD = new AutoResetEvent(false);
                _epd.BeginDeissueEPD(DeissueEPDComplete);
                _epd.Commit();

                _stopHandleDeissueEPD.WaitOne(1000);
            }

            // The device is switched off when it reports being on or its status is unknown. A device
            // that reports itself off is left untouched.
            if (_epdStatus == null || (_epdStatus.OperatingStatus & OperatingStatus.OnOffStatus) != 0)
            {
                _stopHandleWriteEpdOnOffState = new AutoResetEvent(false);
                _epd.BeginWriteEpdOnOffState(false, WriteEpdOnOffStateComplete);
                _epd.Commit();
                _stopHandleWriteEpdOnOffState.WaitOne(1000);
            }
            return epdValues;
        }

        /// <summary>
        /// Prepares the device for a new wearer and issues it in a fixed order: read status, switch
        /// on if off, de-issue if issued, clear doses, write four wearer IDs, optionally set the
        /// clock, write thresholds and task IDs, then issue. Returns -1 only when no status has
        /// ever been read on this instance; otherwise returns 0 whether or not the later steps
        /// completed.
        /// </summary>
        public int Issue(string wearerID, string wearerID2, string wearerID3, string wearerName, tEPDsDeviceThresholds DeviceThreshold)
        {
            _stopHandleReadStatus = new AutoResetEvent(false);
            _epd.BeginReadStatus(ReadStatusComplete);
            _epd.Commit();

            _stopHandleReadStatus.WaitOne(1500);

            // A status stored by an earlier call still passes this check, because the field is
            // never reset.
            if (_epdStatus == null)
                return -1;

            // Both this and the de-issue decision use the status read above; it is not re-read
            // after switching on.
            if ((_epdStatus.OperatingStatus & OperatingStatus.OnOffStatus) == 0)
            {
                _stopHandleWriteEpdOnOffState = new AutoResetEvent(false);
                _epd.BeginWriteEpdOnOffState(true, WriteEpdOnOffStateComplete);

                _epd.Commit();
                _stopHandleWriteEpdOnOffState.WaitOne(1000);
            }
            if ((_epdStatus.OperatingStatus & OperatingStatus.IsIssued) != 0)
            {
                _stopHandleDeissueEPD = new AutoResetEvent(false);
                _epd.BeginDeissueEPD(DeissueEPDComplete);
                _epd.Commit();

                _stopHandleDeissueEPD.WaitOne(2000);
            }

            ClearDoses();

            // All four wearer ID writes share one handle. An AutoResetEvent stays signalled only
            // until one wait consumes it, so this wait returns once the first completion signals
            // and does not wait for the other three.
            _stopHandleWriteWearerId = new AutoResetEvent(false);
            _epd.BeginWriteWearerId(WearerIdType.Primary, wearerID, WriteWearerIdComplete);
            _epd.BeginWriteWearerId(WearerIdType.Name, wearerName, WriteWearerIdComplete);
            _epd.BeginWriteWearerId(WearerIdType.Secondary, wearerID2, WriteWearerIdComplete);
            _epd.BeginWriteWearerId(WearerIdType.Tertiary, wearerID3, WriteWearerIdComplete);
            _epd.Commit();

            _stopHandleWriteWearerId.WaitOne(2000);

            // The clock is written only for Gen3 devices and only when the program-level
            // WriteRealTimeClock setting is on; it uses local time, as TimeSync does.
            if (_gen == EpdGeneration.Gen3)
            {
                if (Program.WriteRealTimeClock)
                {
                    _epd3 = (IEpdMk3Interface)_epd;
                    DateTime d = DateTime.Now;
                    _stopHandleRealTimeClockWrite = new AutoResetEvent(false);
                    _epd3.BeginWriteRealTimeClock(d, WriteRealTimeClockComplete);
                    _epd3.Commit();
                    _stopHandleRealTimeClockWrite.WaitOne(2000);
                }
            }

            // Without a threshold set, no alarm thresholds or task IDs are written and the device
            // goes straight to issuing.
            if (DeviceThreshold != null)
            {

                // Each set holds four entries in the same order: Primary is the dose alarm,
                // Secondary the dose warning, Tertiary the rate alarm and Quaternary the rate
                // warning, each cast to float. Default carries the Hp10 values, Two Hp07, Three
                // Hp10G and Four Hp10N.
                AlarmThresholds GammaThresholds = new AlarmThresholds(MeasurementId.Default);
                GammaThresholds.Thresholds.Add(new Mk3AlarmThresholdData(AlarmThresholdId.Primary, (float)DeviceThreshold.Hp10DoseAlarm.Value));
                GammaThresholds.Thresholds.Add(new Mk3AlarmThresholdData(AlarmThresholdId.Secondary, (float)DeviceThreshold.Hp10DoseWarning.Value));
                GammaThresholds.Thresholds.Add(new Mk3AlarmThresholdData(AlarmThresholdId.Tertiary, (float)DeviceThreshold.Hp10RateAlarm.Value));
                GammaThresholds.Thresholds.Add(new Mk3AlarmThresholdData(AlarmThresholdId.Quaternary, (float)DeviceThreshold.Hp10RateWarning.Value));

                AlarmThresholds BetaThresholds = new AlarmThresholds(MeasurementId.Two);
                BetaThresholds.Thresholds.Add(new Mk3AlarmThresholdData(AlarmThresholdId.Primary, (float)DeviceThreshold.Hp07DoseAlarm.Value));
                BetaThresholds.Thresholds.Add(new Mk3AlarmThresholdData(AlarmThresholdId.Secondary, (float)DeviceThreshold.Hp07DoseWarning.Value));
                BetaThresholds.Thresholds.Add(new Mk3AlarmThresholdData(AlarmThresholdId.Tertiary, (float)DeviceThreshold.Hp07RateAlarm.Value));
                BetaThresholds.Thresholds.Add(new Mk3AlarmThresholdData(AlarmThresholdId.Quaternary, (float)DeviceThreshold.Hp07RateWarning.Value));

                AlarmThresholds GammaForTsThresholds = new AlarmThresholds(MeasurementId.Three);
                GammaForTsThresholds.Thresholds.Add(new Mk3AlarmThresholdData(AlarmThresholdId.Primary, (float)DeviceThreshold.Hp10GDoseAlarm.Value));
                GammaForTsThresholds.Thresholds.Add(new Mk3AlarmThresholdData(AlarmThresholdId.Secondary, (float)DeviceThreshold.Hp10GDoseWarning.Value));
                GammaForTsThresholds.Thresholds.Add(new Mk3AlarmThresholdData(AlarmThresholdId.Tertiary, (float)DeviceThreshold.Hp10GRateAlarm.Value));
                GammaForTsThresholds.Thresholds.Add(new Mk3AlarmThresholdData(AlarmThresholdId.Quaternary, (float)DeviceThreshold.Hp10GRateWarning.Value));


                AlarmThresholds NeutronThresholds = new AlarmThresholds(MeasurementId.Four);
                NeutronThresholds.Thresholds.Add(new Mk3AlarmThresholdData(AlarmThresholdId.Primary, (float)DeviceThreshold.Hp10NDoseAlarm.Value));
                NeutronThresholds.Thresholds.Add(new Mk3AlarmThresholdData(AlarmThresholdId.Secondary, (float)DeviceThreshold.Hp10NDoseWarning.Value));
                NeutronThresholds.Thresholds.Add(new Mk3AlarmThresholdData(AlarmThresholdId.Tertiary, (float)DeviceThreshold.Hp10NRateAlarm.Value));
                NeutronThresholds.Thresholds.Add(new Mk3AlarmThresholdData(AlarmThresholdId.Quaternary, (float)DeviceThreshold.Hp10NRateWarning.Value));

                // The match is against the exact string from GetEPDTypeName, so it can hold only
                // after InitDevice has read the type; otherwise _EPDTypeName is null and the else
                // branch runs. Neutron devices get channels Default, Three and Four; every other
                // type gets Two and Default.
                if (_EPDTypeName == "EPD3 Neutron")
                {
                    // As with the wearer IDs, the shared handle releases this wait after the first
                    // threshold write completes.
                    _stopHandleWriteAlarmThresholds = new AutoResetEvent(false);
                    _epd.BeginWriteAlarmThresholds(GammaThresholds, WriteAlarmThresholdsComplete);
                    _epd.BeginWriteAlarmThresholds(GammaForTsThresholds, WriteAlarmThresholdsComplete);
                    _epd.BeginWriteAlarmThresholds(NeutronThresholds, WriteAlarmThresholdsComplete);
                    _epd.Commit();
                    _stopHandleWriteAlarmThresholds.WaitOne(2000);
                }
                else
                {
                    _stopHandleWriteAlarmThresholds = new AutoResetEvent(false);
                    _epd.BeginWriteAlarmThresholds(BetaThresholds, WriteAlarmThresholdsComplete);
                    _epd.BeginWriteAlarmThresholds(GammaThresholds, WriteAlarmThresholdsComplete);

                    _epd.Commit();
                    _stopHandleWriteAlarmThresholds.WaitOne(2000);
                }

                // Task name and numeric Id from the threshold set are written only for Gen3
                // devices and only when a threshold set was given; the two writes share one
                // handle.
                if (_gen == EpdGeneration.Gen3)
                {
                    _epd3 = (IEpdMk3Interface)_epd;
                    _stopHandleWriteTaskId = new AutoResetEvent(false);
                    _epd3.BeginWriteTaskId(TaskIdType.TaskName, DeviceThreshold.Name, WriteTaskIdComplete);
                    _epd3.BeginWriteTaskId(TaskIdType.TaskId, DeviceThreshold.Id.ToString(), WriteTaskIdComplete);
                    _epd3.Commit();
                    _stopHandleWriteTaskId.WaitOne(2000);
                }
            }

            // Issuing is the last request, sent after the identity and threshold writes.
            _stopHandleIssueEPD = new AutoResetEvent(false);
            _epd.BeginIssueEPD(IssueEPDComplete);
            _epd.Commit();
            _stopHandleIssueEPD.WaitOne(2000);

            return 0;
        }

        private void ReadAlarmThresholdsComplete(CompletionToken token)
        {
            if (_skipJob)
                return;

            try
            {
                _epd.EndReadAlarmThresholds(token, out _thresholds);
                _stopHandleReadAlarmThresholds.Set();
            }
            catch
            {
                _skipJob = true;
            }
        }

        /// <summary>
        /// Called once per threshold set written; every successful call signals the same handle.
        /// </summary>
        private void WriteAlarmThresholdsComplete(CompletionToken token)
        {
            if (_skipJob)
                return;

            try
            {
                _epd.EndWriteAlarmThresholds(token);
                _stopHandleWriteAlarmThresholds.Set();
            }
            catch
            {
                _skipJob = true;
            }
        }

        /// <summary>
        /// Used by Issue to switch the device on and by DeIssue to switch it off.
        /// </summary>
        private void WriteEpdOnOffStateComplete(CompletionToken token)
        {
            if (_skipJob)
                return;

            try
            {
                _epd.EndWriteEpdOnOffState(token);
                _stopHandleWriteEpdOnOffState.Set();
            }
            catch
            {
                _skipJob = true;
            }
        }
        /// <summary>
        /// Shared by GetStatus, DeIssue and Issue, which all recreate _stopHandleReadStatus before
        /// requesting a status.
        /// </summary>
        private void ReadStatusComplete(CompletionToken token)
        {
            if (_skipJob)
                return;

            try
            {
                _epd.EndReadStatus(token, out _epdStatus);
                _stopHandleReadStatus.Set();
            }
            catch
            {
                _skipJob = true;
            }
        }

        /// <summary>
        /// Unlike most callbacks, the handle is signalled even when End throws, so a failed
        /// de-issue releases its wait at once while still setting _skipJob. It is still skipped
        /// entirely when _skipJob was already set on entry.
        /// </summary>
        private void DeissueEPDComplete(CompletionToken token)
        {
            if (_skipJob)
                return;

            try
            {
                _epd.EndDeissueEPD(token);
            }
            catch
            {
                _skipJob = true;
            }
            _stopHandleDeissueEPD.Set();
        }

        /// <summary>
        /// Runs once for each of the four wearer ID writes issued together.
        /// </summary>
        private void WriteWearerIdComplete(CompletionToken token)
        {
            if (_skipJob)
                return;

            try
            {
                _epd.EndWriteWearerId(token);
                _stopHandleWriteWearerId.Set();
            }
            catch
            {
                _skipJob = true;
            }
        }

        /// <summary>
        /// Runs for both task writes; each success signals the same handle.
        /// </summary>
        private void WriteTaskIdComplete(CompletionToken token)
        {
            if (_skipJob)
                return;

            try
            {
                _epd3.EndWriteTaskId(token);
                _stopHandleWriteTaskId.Set();
            }
            catch
            {
                _skipJob = true;
            }
        }

        /// <summary>
        /// Same shape as DeissueEPDComplete: a failing issue still signals, so Issue returns
        /// promptly, and it returns 0 either way.
        /// </summary>
        private void IssueEPDComplete(CompletionToken token)
        {
            if (_skipJob)
                return;

            try
            {
                _epd.EndIssueEPD(token);
            }
            catch
            {
                _skipJob = true;
            }
            _stopHandleIssueEPD.Set();
        }

        private void ReadFactoryCalDateComplete(CompletionToken token)
        {
            if (_skipJob)
                return;

            try
            {
                _epd.EndReadFactoryCalDate(token, out _FactoryCalDate);
                _stopHandleReadFactoryCalDate.Set();
            }
            catch
            {
                _skipJob = true;
            }
        }
        private void ReadCalDueDateComplete(CompletionToken token)
        {
            if (_skipJob)
                return;

            try
            {
                _epd.EndReadCalDueDate(token, out _CalDueDate);
                _stopHandleReadCalDueDate.Set();
            }
            catch
            {
                _skipJob = true;
            }
        }

        /// <summary>
        /// The stack's result replaces the empty array set by GetProfile.
        /// </summary>
        private void ReadDoseProfileComplete(CompletionToken token)
        {
            if (_skipJob)
                return;

            try
            {
                _epd.EndReadDoseProfile(token, out _doseProfileRecordBase);
                _stopHandleReadDoseProfileDoseBase.Set();
            }
            catch
            {
                _skipJob = true;
            }
        }

        /// <summary>
        /// The time returned with the doses is discarded; only the dose array is kept.
        /// </summary>
        private void ReadDosesComplete(CompletionToken token)
        {
            if (_skipJob)
                return;

            try
            {
                IEpdTime epdTime;
                _epd.EndReadDoses(token, out _doseValues, out epdTime);
                _stopHandleReadDoses.Set();
            }
            catch
            {
                _skipJob = true;
            }
        }

        private void ReadPeakRatesComplete(CompletionToken token)
        {
            if (_skipJob)
                return;

            try
            {
                _epd.EndReadPeakRates(token, out _peakDoseRates);
                _stopHandleReadPeakRates.Set();
            }
            catch
            {
                _skipJob = true;
            }
        }

        /// <summary>
        /// Stores both the short type code and the display name, derived from the same EpdType
        /// value.
        /// </summary>
        private void ReadEpdTypeComplete(CompletionToken token)
        {
            if (_skipJob)
                return;

            try
            {
                EpdType type;
                _epd.EndReadEpdType(token, out type);
                _EPDType = GetEPDType(type);
                _EPDTypeName = GetEPDTypeName(type);

                _stopHandleReadEpdType.Set();
            }
            catch
            {
                _skipJob = true;
            }
        }

        /// <summary>
        /// Stores the string into _wearerID; the returned id type is not checked.
        /// </summary>
        private void ReadWearerIdPrimaryComplete(CompletionToken token)
        {
            if (_skipJob)
                return;

            try
            {
                WearerIdType wearerIdType;
                _epd.EndReadWearerId(token, out _wearerID, out wearerIdType);

                _stopHandleReadWearerIdPrimary.Set();
            }
            catch
            {
                _skipJob = true;
            }
        }
        private void ReadWearerIdNameComplete(CompletionToken token)
        {
            if (_skipJob)
                return;

            try
            {
                WearerIdType wearerIdType;
                _epd.EndReadWearerId(token, out _wearerName, out wearerIdType);

                _stopHandleReadWearerIdName.Set();
            }
            catch
            {
                _skipJob = true;
            }
        }

        /// <summary>
        /// Of the six out values only the hardware and firmware versions are kept, via
        /// Version.ToString. A null version throws inside the try and sets _skipJob like any other
        /// failure.
        /// </summary>
        private void ReadEpdIdentitiesComplete(CompletionToken token)
        {
            if (_skipJob)
                return;

            try
            {
                uint epdId;
                EpdType epdType;
                uint canBusGroup;
                Version hardwareVersion;
                Version firmwareVersion;
                string canBusNodeName;

                _epd.EndReadEpdIdentities(token, out epdId, out epdType, out canBusGroup, out hardwareVersion,
                                                    out firmwareVersion, out canBusNodeName);
                _HardVersion = hardwareVersion.ToString();
                _SoftVersion = firmwareVersion.ToString();
                _stopHandleReadEpdIdentities.Set();
            }
            catch
            {
                _skipJob = true;
            }
        }

        /// <summary>
        /// Maps the six known Mk2 and Mk3 types to short codes; any other value yields "Unknown".
        /// </summary>
        private string GetEPDType(EpdType epdType)
        {
            switch (epdType)
            {
                case EpdType.Mk2BetaGammaEpd:
                    return "TruDoseMk2-BG";

                case EpdType.Mk2GammaEpd:
                    return "TruDoseMk2-G";

                case EpdType.Mk2NeutronEpd:
                    return "TruDoseMk2-N";

                case EpdType.Mk3BetaGammaEpd:
                    return "TruDoseMk3-BG";

                case EpdType.Mk3GammaEpd:
                    return "TruDoseMk3-G";

                case EpdType.Mk3NeutronEpd:
                    return "TruDoseMk3-N";
            }

            return "Unknown";
        }

        /// <summary>
        /// Covers the same six cases as GetEPDType. Issue compares against the neutron name
        /// returned here, so changing these strings changes which thresholds Issue writes.
        /// </summary>
        private string GetEPDTypeName(EpdType epdType)
        {
            switch (epdType)
            {
                case EpdType.Mk2BetaGammaEpd:
                    return "EPD2 Beta,Gamma";

                case EpdType.Mk2GammaEpd:
                    return "EPD2 Gamma";

                case EpdType.Mk2NeutronEpd:
                    return "EPD2 Neutron";

                case EpdType.Mk3BetaGammaEpd:
                    return "EPD3 Beta,Gamma";

                case EpdType.Mk3GammaEpd:
                    return "EPD3 Gamma";

                case EpdType.Mk3NeutronEpd:
                    return "EPD3 Neutron";

            }

            return "Unknown";
        }

        /// <summary>
        /// Returns false unconditionally.
        /// </summary>
        public bool AreWarnings()
        {
            return false;
        }

        /// <summary>
        /// Returns true unconditionally.
        /// </summary>
        public bool IssueAccept()
        {
            return true;
        }
    }
}
