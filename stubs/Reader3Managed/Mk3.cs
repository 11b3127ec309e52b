// Stand-in for the reader maker's library: the commands that only third-generation dosimeters take.
using System;
using Reader3Managed.Common;

namespace Reader3Managed.Mk3
{
    public enum TaskIdType
    {
        TaskName,
        TaskId
    }

    public class Mk3AlarmThresholdData : AlarmThresholdData
    {
        public Mk3AlarmThresholdData(AlarmThresholdId id, float value) : base(id, value)
        {
        }
    }

    public interface IEpdMk3Interface : IEpdInterface
    {
        CompletionToken BeginReadTaskId(TaskIdType type, CompletionCallback callback);
        void EndReadTaskId(CompletionToken token, out string value, out TaskIdType type);
        CompletionToken BeginWriteTaskId(TaskIdType type, string value, CompletionCallback callback);
        void EndWriteTaskId(CompletionToken token);
        CompletionToken BeginWriteRealTimeClock(DateTime time, CompletionCallback callback);
        void EndWriteRealTimeClock(CompletionToken token);
        CompletionToken BeginReadDoseProfileConfiguration(CompletionCallback callback);
        void EndReadDoseProfileConfiguration(CompletionToken token, out DoseProfileConfig config);
        CompletionToken BeginWriteDoseProfileInterval(ushort interval, CompletionCallback callback);
        void EndWriteDoseProfileInterval(CompletionToken token);
        CompletionToken BeginWriteDoseProfileDoseIncrement(float doseIncrement, CompletionCallback callback);
        void EndWriteDoseProfileDoseIncrement(CompletionToken token);
        CompletionToken BeginWriteDoseProfileMeasurands(MeasurementId[] ids, CompletionCallback callback);
        void EndWriteDoseProfileMeasurands(CompletionToken token);
    }
}
