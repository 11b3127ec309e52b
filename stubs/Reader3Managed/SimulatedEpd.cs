// Stand-in for the EPD reader and the dosimeter lying on it. The port name that the reader is
// opened with is the path of a JSON file (see dosimeter.json): the file is there while a
// dosimeter lies on the reader, and it holds the dosimeter's whole state. Every command reads or
// changes that state in the file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Reader3Managed.Mk3;

namespace Reader3Managed.Common
{
    internal class SimulatedStack : IEpdStack
    {
        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            Converters = { new StringEnumConverter() },
            Formatting = Formatting.Indented
        };

        private readonly List<SimulatedEpd> _epds = new List<SimulatedEpd>();
        private string _file;

        public event EventHandler<DiscoveryEventArgs> EpdsDiscovered;

        public void Open(string port)
        {
            // The serial port is missing when the folder of the dosimeter file is.
            if (!Directory.Exists(Path.GetDirectoryName(Path.GetFullPath(port))))
            {
                throw new IOException("The port '" + port + "' does not exist.");
            }
            _file = port;
        }

        public void Close()
        {
            _file = null;
        }

        public void StartDiscovery()
        {
            var found = new List<EpdId>();
            SimulatedEpd[] gone;
            lock (this)
            {
                DosimeterState state = Read();
                if (state != null)
                {
                    found.Add(state.Identity());
                }
                gone = _epds.Where(e => state == null || state.SerialNumber != e.Id.Id).ToArray();
            }
            foreach (SimulatedEpd epd in gone)
            {
                epd.Drop();
            }
            EpdsDiscovered?.Invoke(this, new DiscoveryEventArgs { DiscoveredEpds = found });
        }

        public IEpdInterface CreateEpd(EpdId id)
        {
            var epd = new SimulatedEpd(this, id);
            lock (this)
            {
                _epds.Add(epd);
            }
            return epd;
        }

        public void ReleaseEpd(IEpdInterface epd)
        {
            lock (this)
            {
                _epds.Remove((SimulatedEpd)epd);
            }
        }

        /// <summary>
        /// The state of the dosimeter on the reader, or null when the reader is empty.
        /// </summary>
        internal DosimeterState Read()
        {
            if (_file == null)
            {
                throw new InvalidOperationException("The reader is closed.");
            }
            if (!File.Exists(_file))
            {
                return null;
            }
            string text = File.ReadAllText(_file);
            DosimeterState state = JsonConvert.DeserializeObject<DosimeterState>(text, Settings);
            state.Text = text;
            return state;
        }

        internal void Write(DosimeterState state)
        {
            string text = JsonConvert.SerializeObject(state, Settings);
            if (text != state.Text)
            {
                File.WriteAllText(_file, text);
            }
        }
    }

#pragma warning disable CS0649 // Channel and DosimeterState are filled by the JSON reader.
    internal class Channel
    {
        public float Dose;
        public float TotalDose;
        public float PeakRate;
        public DateTime PeakTimeUtc;
    }

    /// <summary>
    /// What the dosimeter file holds.
    /// </summary>
    internal class DosimeterState
    {
        public uint SerialNumber;
        public EpdType EpdType;
        public string HardwareVersion;
        public string FirmwareVersion;
        public uint CanBusGroup;
        public string CanBusNodeName;
        public bool On;
        public bool Issued;
        public uint IssueCount;
        public Dictionary<WearerIdType, string> WearerIds = new Dictionary<WearerIdType, string>();
        public Dictionary<TaskIdType, string> TaskIds = new Dictionary<TaskIdType, string>();
        public Dictionary<MeasurementId, Channel> Channels = new Dictionary<MeasurementId, Channel>();
        public OperatingStatusFlags OtherStatusFlags;
        public FaultStatusFlags FaultStatus;
        public AlarmStatusFlags AlarmStatus;
        public uint FaultCode;
        public string FaultCodeDecoded;
        public uint DoseAlarms;
        public List<EventLogEntry> EventLog = new List<EventLogEntry>();
        public List<DoseProfileDoseRecord> DoseRecords = new List<DoseProfileDoseRecord>();
        public List<DoseProfileEventRecord> EventRecords = new List<DoseProfileEventRecord>();
        public DateTime FactoryCalDate;
        public DateTime CalDueDate;
        public TimeSpan ClockOffset;
        public Dictionary<MeasurementId, List<AlarmThresholdData>> AlarmThresholds = new Dictionary<MeasurementId, List<AlarmThresholdData>>();
        public DoseProfileConfig DoseProfileConfig = new DoseProfileConfig();

        /// <summary>
        /// The file's text as it was read; the file is written only when the state differs.
        /// </summary>
        internal string Text;

        internal EpdId Identity()
        {
            return new EpdId { Id = SerialNumber, Gen = EpdType >= EpdType.Mk3BetaGammaEpd ? EpdGeneration.Gen3 : EpdGeneration.Gen2 };
        }

        internal EpdTime Clock()
        {
            return new EpdTime(DateTime.UtcNow + ClockOffset);
        }

        internal IEnumerable<KeyValuePair<MeasurementId, Channel>> ChannelsOf(MeasurementId[] ids)
        {
            return Channels.Where(c => ids.Length == 0 || ids.Contains(c.Key));
        }

        /// <summary>
        /// A wearer or task id with the kind of id that it is; "" when none was written.
        /// </summary>
        internal static Tuple<string, T> IdOf<T>(Dictionary<T, string> values, T type)
        {
            string value;
            return Tuple.Create(values.TryGetValue(type, out value) ? value : "", type);
        }
    }

#pragma warning restore CS0649

    /// <summary>
    /// One dosimeter as the stack hands it out. BeginXxx queues a command; Commit carries out the
    /// queued commands against the file, then calls their callbacks; EndXxx gives a result.
    /// </summary>
    internal class SimulatedEpd : IEpdMk3Interface
    {
        private readonly SimulatedStack _stack;
        private readonly List<Tuple<CompletionToken, Func<DosimeterState, object>, CompletionCallback>> _queue =
            new List<Tuple<CompletionToken, Func<DosimeterState, object>, CompletionCallback>>();
        private bool _connected;

        internal SimulatedEpd(SimulatedStack stack, EpdId id)
        {
            _stack = stack;
            Id = id;
        }

        internal EpdId Id { get; }

        public event EventHandler<ConnectEventArgs> Connected;
        public event EventHandler<ConnectEventArgs> Disconnected;

        public void Connect(bool exclusive)
        {
            _connected = true;
            Connected?.Invoke(this, new ConnectEventArgs { EpdId = Id });
        }

        internal void Drop()
        {
            if (_connected)
            {
                _connected = false;
                Disconnected?.Invoke(this, new ConnectEventArgs { EpdId = Id });
            }
        }

        public void Commit()
        {
            Tuple<CompletionToken, Func<DosimeterState, object>, CompletionCallback>[] commands;
            lock (_queue)
            {
                commands = _queue.ToArray();
                _queue.Clear();
            }

            bool present;
            lock (_stack)
            {
                DosimeterState state = _stack.Read();
                present = state != null && state.SerialNumber == Id.Id;
                foreach (var command in commands)
                {
                    try
                    {
                        if (!present)
                        {
                            throw new IOException("Dosimeter " + Id.Id + " is not on the reader.");
                        }
                        command.Item1.Result = command.Item2(state);
                    }
                    catch (Exception e)
                    {
                        command.Item1.Error = e;
                    }
                }
                if (present)
                {
                    _stack.Write(state);
                }
            }

            if (!present)
            {
                Drop();
            }
            foreach (var command in commands)
            {
                command.Item3?.Invoke(command.Item1);
            }
        }

        private CompletionToken Queue(CompletionCallback callback, Func<DosimeterState, object> command)
        {
            var token = new CompletionToken();
            lock (_queue)
            {
                _queue.Add(Tuple.Create(token, command, callback));
            }
            return token;
        }

        private CompletionToken Change(CompletionCallback callback, Action<DosimeterState> change)
        {
            return Queue(callback, s =>
            {
                change(s);
                return null;
            });
        }

        private static T End<T>(CompletionToken token)
        {
            if (token.Error != null)
            {
                throw token.Error;
            }
            return (T)token.Result;
        }

        private static void End(CompletionToken token)
        {
            End<object>(token);
        }

        private static string EndId<T>(CompletionToken token, out T type)
        {
            Tuple<string, T> id = End<Tuple<string, T>>(token);
            type = id.Item2;
            return id.Item1;
        }

        public CompletionToken BeginReadEpdType(CompletionCallback callback) => Queue(callback, s => s.EpdType);
        public void EndReadEpdType(CompletionToken token, out EpdType type) => type = End<EpdType>(token);

        public CompletionToken BeginReadEpdSerialNum(CompletionCallback callback) => Queue(callback, s => s.SerialNumber);
        public void EndReadEpdSerialNum(CompletionToken token, out uint serialNumber) => serialNumber = End<uint>(token);

        public CompletionToken BeginReadEpdIdentities(CompletionCallback callback)
        {
            return Queue(callback, s => new object[] { s.SerialNumber, s.EpdType, s.CanBusGroup, Version.Parse(s.HardwareVersion), Version.Parse(s.FirmwareVersion), s.CanBusNodeName });
        }

        public void EndReadEpdIdentities(CompletionToken token, out uint epdId, out EpdType epdType, out uint canBusGroup,
                                         out Version hardwareVersion, out Version firmwareVersion, out string canBusNodeName)
        {
            object[] identities = End<object[]>(token);
            epdId = (uint)identities[0];
            epdType = (EpdType)identities[1];
            canBusGroup = (uint)identities[2];
            hardwareVersion = (Version)identities[3];
            firmwareVersion = (Version)identities[4];
            canBusNodeName = (string)identities[5];
        }

        public CompletionToken BeginReadWearerId(WearerIdType type, CompletionCallback callback) => Queue(callback, s => DosimeterState.IdOf(s.WearerIds, type));
        public void EndReadWearerId(CompletionToken token, out string wearerId, out WearerIdType type) => wearerId = EndId(token, out type);

        public CompletionToken BeginWriteWearerId(WearerIdType type, string wearerId, CompletionCallback callback) => Change(callback, s => s.WearerIds[type] = wearerId);
        public void EndWriteWearerId(CompletionToken token) => End(token);

        public CompletionToken BeginReadStatus(CompletionCallback callback)
        {
            return Queue(callback, s => new EpdStatus
            {
                OperatingStatus = s.OtherStatusFlags & ~(OperatingStatusFlags.EpdOn | OperatingStatusFlags.EpdIssued)
                                  | (s.On ? OperatingStatusFlags.EpdOn : OperatingStatusFlags.None)
                                  | (s.Issued ? OperatingStatusFlags.EpdIssued : OperatingStatusFlags.None),
                FaultStatus = s.FaultStatus,
                AlarmStatus = s.AlarmStatus,
                IssueCount = s.IssueCount,
                FaultCode = s.FaultCode,
                FaultCodeDecoded = s.FaultCodeDecoded,
                DoseAlarms = s.DoseAlarms
            });
        }

        public void EndReadStatus(CompletionToken token, out EpdStatus status) => status = End<EpdStatus>(token);

        /// <summary>
        /// Entry 0 is the newest; the entries asked for come back oldest first.
        /// </summary>
        public CompletionToken BeginReadEventLog(int first, int count, CompletionCallback callback)
        {
            return Queue(callback, s => s.EventLog.OrderByDescending(e => e.Time.Utc).Skip(first).Take(count).Reverse().ToArray());
        }

        public void EndReadEventLog(CompletionToken token, out EventLogEntry[] entries) => entries = End<EventLogEntry[]>(token);

        public CompletionToken BeginReadRealTimeClock(CompletionCallback callback) => Queue(callback, s => s.Clock());
        public void EndReadRealTimeClock(CompletionToken token, out IEpdTime time) => time = End<EpdTime>(token);

        public CompletionToken BeginReadDoses(MeasurementId[] ids, CompletionCallback callback)
        {
            return Queue(callback, s => Tuple.Create(s.ChannelsOf(ids).Select(c => new DoseValue { Id = c.Key, Value = c.Value.Dose }).ToArray(), s.Clock()));
        }

        public void EndReadDoses(CompletionToken token, out DoseValue[] doses, out IEpdTime time)
        {
            var result = End<Tuple<DoseValue[], EpdTime>>(token);
            doses = result.Item1;
            time = result.Item2;
        }

        public CompletionToken BeginReadPeakRates(MeasurementId[] ids, CompletionCallback callback)
        {
            return Queue(callback, s => s.ChannelsOf(ids).Select(c => new PeakDoseRate { Id = c.Key, Value = c.Value.PeakRate, PeakTimeUtc = new EpdTime(c.Value.PeakTimeUtc) }).ToArray());
        }

        public void EndReadPeakRates(CompletionToken token, out PeakDoseRate[] peakRates) => peakRates = End<PeakDoseRate[]>(token);

        public CompletionToken BeginReadDoseProfileByTime(DateTime from, DateTime to, CompletionCallback callback)
        {
            return Queue(callback, s => s.DoseRecords.Cast<DoseProfileRecordBase>().Concat(s.EventRecords)
                .Where(r => r.TimeStamp.Utc >= from.ToUniversalTime() && r.TimeStamp.Utc <= to.ToUniversalTime())
                .OrderBy(r => r.TimeStamp.Utc).ToArray());
        }

        public void EndReadDoseProfile(CompletionToken token, out DoseProfileRecordBase[] records) => records = End<DoseProfileRecordBase[]>(token);

        public CompletionToken BeginReadFactoryCalDate(CompletionCallback callback) => Queue(callback, s => s.FactoryCalDate);
        public void EndReadFactoryCalDate(CompletionToken token, out DateTime date) => date = End<DateTime>(token);

        public CompletionToken BeginReadCalDueDate(CompletionCallback callback) => Queue(callback, s => s.CalDueDate);
        public void EndReadCalDueDate(CompletionToken token, out DateTime date) => date = End<DateTime>(token);

        public CompletionToken BeginWriteAlarmThresholds(AlarmThresholds thresholds, CompletionCallback callback) => Change(callback, s => s.AlarmThresholds[thresholds.Id] = thresholds.Thresholds.ToList());
        public void EndWriteAlarmThresholds(CompletionToken token) => End(token);
        public void EndReadAlarmThresholds(CompletionToken token, out AlarmThresholds thresholds) => thresholds = End<AlarmThresholds>(token);

        public CompletionToken BeginWriteEpdOnOffState(bool on, CompletionCallback callback) => Change(callback, s => s.On = on);
        public void EndWriteEpdOnOffState(CompletionToken token) => End(token);

        /// <summary>
        /// Issuing logs event 18 with the dosimeter's clock time.
        /// </summary>
        public CompletionToken BeginIssueEPD(CompletionCallback callback)
        {
            return Change(callback, s =>
            {
                s.Issued = true;
                s.IssueCount++;
                s.EventLog.Add(new EventLogEntry { EventId = 18, Time = s.Clock() });
            });
        }

        public void EndIssueEPD(CompletionToken token) => End(token);

        public CompletionToken BeginDeissueEPD(CompletionCallback callback) => Change(callback, s => s.Issued = false);
        public void EndDeissueEPD(CompletionToken token) => End(token);

        public CompletionToken BeginClearDose(CompletionCallback callback) => Change(callback, s => s.Channels.Values.ToList().ForEach(c => c.Dose = 0));
        public void EndClearDose(CompletionToken token) => End(token);

        public CompletionToken BeginClearTotalDose(CompletionCallback callback) => Change(callback, s => s.Channels.Values.ToList().ForEach(c => c.TotalDose = 0));
        public void EndClearTotalDose(CompletionToken token) => End(token);

        public CompletionToken BeginClearPeakRates(CompletionCallback callback)
        {
            return Change(callback, s => s.Channels.Values.ToList().ForEach(c =>
            {
                c.PeakRate = 0;
                c.PeakTimeUtc = DateTime.MinValue;
            }));
        }

        public void EndClearPeakRates(CompletionToken token) => End(token);

        public CompletionToken BeginReadTaskId(TaskIdType type, CompletionCallback callback) => Queue(callback, s => DosimeterState.IdOf(s.TaskIds, type));
        public void EndReadTaskId(CompletionToken token, out string value, out TaskIdType type) => value = EndId(token, out type);

        public CompletionToken BeginWriteTaskId(TaskIdType type, string value, CompletionCallback callback) => Change(callback, s => s.TaskIds[type] = value);
        public void EndWriteTaskId(CompletionToken token) => End(token);

        public CompletionToken BeginWriteRealTimeClock(DateTime time, CompletionCallback callback) => Change(callback, s => s.ClockOffset = time.ToUniversalTime() - DateTime.UtcNow);
        public void EndWriteRealTimeClock(CompletionToken token) => End(token);

        public CompletionToken BeginReadDoseProfileConfiguration(CompletionCallback callback) => Queue(callback, s => s.DoseProfileConfig);
        public void EndReadDoseProfileConfiguration(CompletionToken token, out DoseProfileConfig config) => config = End<DoseProfileConfig>(token);

        public CompletionToken BeginWriteDoseProfileInterval(ushort interval, CompletionCallback callback) => Change(callback, s => s.DoseProfileConfig.Interval = interval);
        public void EndWriteDoseProfileInterval(CompletionToken token) => End(token);

        public CompletionToken BeginWriteDoseProfileDoseIncrement(float doseIncrement, CompletionCallback callback) => Change(callback, s => s.DoseProfileConfig.DoseIncrement = doseIncrement);
        public void EndWriteDoseProfileDoseIncrement(CompletionToken token) => End(token);

        public CompletionToken BeginWriteDoseProfileMeasurands(MeasurementId[] ids, CompletionCallback callback) => Change(callback, s => s.DoseProfileConfig.Measurands = ids);
        public void EndWriteDoseProfileMeasurands(CompletionToken token) => End(token);
    }
}
