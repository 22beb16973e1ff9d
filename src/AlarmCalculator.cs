using System;
using System.Collections.Generic;

namespace MelviRix.Math
{
    /// <summary>
    /// 알람계산 클래스
    /// </summary>
    public class AlarmCalculator
    {
        /// <summary>
        /// Per-tag alarm state, keyed by tag index; at most one entry per tag.
        /// </summary>
        private Dictionary<int, AlarmValue> calcAlarmDict;

        /// <summary>
        /// 알람계산
        /// </summary>
        public AlarmCalculator()
        {
            calcAlarmDict = new Dictionary<int, AlarmValue>();
        }

        /// <summary>
        /// 계산후 알람상태를 등록한다. (0~7)
        /// </summary>
        /// <param name="tagIndex">알람을 등록할 태그</param>
        /// <param name="alarmTypes">알람타입</param>
        /// <param name="alarmValues">알람임계값</param>
        /// <param name="alarmHysteresis">알람히스테리시스</param>
        /// <param name="alarmDelays">알람지속시간</param>
        public void RegisteAlarm(int tagIndex, short[] alarmTypes, double[] alarmValues, double[] alarmHysteresis, int[] alarmDelays)
        {
            // Mismatched array lengths are ignored silently, and any existing entry for the tag
            // stays as it was.
            if (alarmTypes.Length != alarmHysteresis.Length ||
                alarmTypes.Length != alarmValues.Length ||
                alarmTypes.Length != alarmDelays.Length)
            {
                return;
            }
            // MaxAlarmLevel  8
            if (alarmTypes.Length > 8)
            {
                return;
            }
            if (!calcAlarmDict.ContainsKey(tagIndex))
            {
                calcAlarmDict.Add(tagIndex, new AlarmValue(alarmTypes, alarmValues, alarmHysteresis, alarmDelays));
            }
            else
            {
                // Re-registering replaces the whole state, so the previous value, held bits and
                // delay timers start over.
                calcAlarmDict[tagIndex] = new AlarmValue(alarmTypes, alarmValues, alarmHysteresis, alarmDelays);
            }
        }

        /// <summary>
        /// 알람을 초기화한다.
        /// </summary>
        public void ClearAlarm()
        {
            calcAlarmDict.Clear();
        }

        /// <summary>
        /// 알람을 계산한다.
        /// </summary>
        /// <param name="tagIndex">태그번호</param>
        /// <param name="value">계산할 값</param>
        /// <param name="status">계산될 상태값</param>
        /// <param name="time">계산시간</param>
        /// <returns>계산된 상태값</returns>
        public UInt16 Calculate(int tagIndex, double value, UInt16 status, DateTime time)
        {
            // Bits the tag has no configured level for pass through unchanged; unregistered tags
            // return the status as given.
            UInt16 calcStatus = status;
            if (calcAlarmDict.ContainsKey(tagIndex))
            {
                calcAlarmDict[tagIndex].CalcAlarm(ref calcStatus, value, time);
            }
            return calcStatus;
        }   
    }
}
