/*
 * Evaluates one tag's readings against up to eight alarm levels and folds the result into a 16-bit
 * status word, one mask bit per level. The public CalcAlarm runs every level in index order on the
 * same reading, then stores the status and value so the next call can use them. Hysteresis levels
 * hold the previous bit inside a dead band. Delay levels need the condition to last past a number
 * of seconds, tracked by a per-level start time. Change levels compare against the previous
 * reading.
 */
using System;

namespace MelviRix.Math
{
    /// <summary>
    /// 알람값 클래스
    /// </summary>
    public class AlarmValue
    {
        // 공용필드
        private readonly UInt16[] alarmMask = { 0x01, 0x02, 0x04, 0x08, 0x10, 0x20, 0x40, 0x80 };

        // 설정필드
        private UInt16 prevStatus;
        /// <summary>
        /// Stays NaN until the first CalcAlarm call; INCREASE and DECREASE test for NaN to detect
        /// that no earlier reading exists.
        /// </summary>
        private double prevValue;

        // 알람설정
        private Int16[] alarmTypes;
        private double[] alarmValues;
        private double[] alarmHysteresis;
        private int[] alarmDelays;
        /// <summary>
        /// Per level, the time the delayed condition was first seen; DateTime.MaxValue means no
        /// timing is in progress.
        /// </summary>
        private DateTime[] alarmHappenTimes;

        /// <summary>
        /// 초기화 한다.
        /// </summary>
        /// <param name="alarmTypes">알람타입</param>
        /// <param name="alarmValues">알람임계값</param>
        /// <param name="alarmHysteresis">알람히스테리시스</param>
        /// <param name="alarmDelays">알람지속시간</param>
        public AlarmValue(Int16[] alarmTypes, double[] alarmValues, double[] alarmHysteresis, int[] alarmDelays)
        {
            this.prevStatus = 0;
            this.prevValue = double.NaN;
            this.alarmTypes = alarmTypes;
            this.alarmValues = alarmValues;
            this.alarmHysteresis = alarmHysteresis;
            this.alarmDelays = alarmDelays;
            // The caller's arrays are stored by reference, and each level index must be valid in
            // every one of them.
            this.alarmHappenTimes = new DateTime[alarmTypes.Length];
            for (int i = 0; i < alarmHappenTimes.Length; i++)
            {
                // MaxValue lets SetAlarmTime detect "not started", and makes IsAlarmOnOverTime
                // false, since time minus MaxValue is negative.
                this.alarmHappenTimes[i] = DateTime.MaxValue;
            }
        }

        /// <summary>
        /// 알람계산
        /// </summary>
        /// <param name="status">계산될 상태값</param>
        /// <param name="value">계산할 값</param>
        public void CalcAlarm(ref UInt16 status, double value, DateTime time)
        {
            // Level i only touches alarmMask[i], so level 0 is bit 0x01 and level 7 is 0x80; bits
            // above 0x80 pass through unchanged.
            for (int i = 0; i < this.alarmTypes.Length; i++)
            {
                CalcAlarm(ref status, value, i, time);
            }
            // 이전값 저장
            this.prevStatus = status;
            // Saved only after all levels, so every level in this call compares with the same
            // previous status and value.
            this.prevValue = value;
        }

        /// <summary>
        /// 레벨별 알람계산
        /// </summary>
        /// <param name="status">상태값</param>
        /// <param name="value">계산할 값</param>
        /// <param name="level">알람레벨</param>
        private void CalcAlarm(ref UInt16 status, double value, int level, DateTime time)
        {
            int type = alarmTypes[level];
            double limit = this.alarmValues[level];
            double hys = this.alarmHysteresis[level];
            UInt16 mask = alarmMask[level];

            // There is no default branch, so an unknown type code leaves this level's bit as the
            // caller passed it.
            switch (type) {
                // Example with limit 80 and hysteresis 5: 80 or more sets the bit, below 75 clears
                // it, and 75 up to just under 80 keeps last call's bit.
                case (int)AlarmComparsonTypes.OVERVALUE:
                    {
                        if (value >= limit) {
                            status |= mask;
                        } else if (value < (limit - hys)) {
                            status &= (UInt16)(~mask);
                        } else {
                            // This only ORs the previous bit in, so a bit already set in the
                            // incoming status stays set.
                            status |= (UInt16)(prevStatus & mask);
                        }
                        break;
                    }
                // Mirror of OVERVALUE: with limit 20 and hysteresis 5, 20 or less sets, above 25
                // clears, and in between holds.
                case (int)AlarmComparsonTypes.LIMITVALUE:
                    {
                        if (value <= limit) {
                            status |= mask;
                        } else if (value > (limit + hys)) {
                            status &= (UInt16)(~mask);
                        } else {
                            status |= (UInt16)(prevStatus & mask);
                        }
                        break;
                    }
                // DELAYOVERVALUE
                case (int)AlarmComparsonTypes.DELAYOVERVALUE: {
                    // Example with a 10 s delay: a reading at or above limit at t=0 starts timing
                    // and holds the old bit, a reading at t=11 sets it, and any reading below
                    // limit clears the bit at once and restarts timing; hysteresis is not used.
                    if (value >= limit) {
                        if (IsAlarmOnOverTime(level, time)) {
                            status |= mask;
                        } else {
                            status |= (UInt16)(prevStatus & mask);
                            // Called on every held reading, but only the first call records a
                            // time, so the start is not pushed forward.
                            SetAlarmTime(level, time);
                        }
                    } else {
                        status &= (UInt16)(~mask);
                        ResetAlarmTime(level);
                    }
                        break;
                    }
                // DELAYLIMITVALUE
                case (int)AlarmComparsonTypes.DELAYLIMITVALUE: {
                        // Same timing as DELAYOVERVALUE, but the condition is a reading at or
                        // below the limit.
                        if (value <= limit) {
                            if (IsAlarmOnOverTime(level, time)) {
                                status |= mask;
                            } else {
                                status |= (UInt16)(prevStatus & mask);
                                SetAlarmTime(level, time);
                            }
                        } else {
                            status &= (UInt16)(~mask);
                            ResetAlarmTime(level);
                        }
                        break;
                }
                // INCREASE
                case (int)AlarmComparsonTypes.INCREASE: {
                        // On the first reading the bit is held from prevStatus, which starts at 0.
                        if (!double.IsNaN(prevValue))
                        {
                            // Compares against the previous reading, e.g. 10 then 13 gives diff 3,
                            // which alarms if the limit is 3 or less.
                            double diff = value - prevValue;
                            if (diff >= limit)
                            {
                                status |= mask;
                            }
                            else if (diff < limit)
                            {
                                status &= (UInt16)(~mask);
                            }
                            else
                            {
                                status |= (UInt16)(prevStatus & mask);
                            }
                        }
                        else
                        {
                            status |= (UInt16)(prevStatus & mask);
                        }
                        break;
                    }
                // DECREASE
                case (int)AlarmComparsonTypes.DECREASE:
                    {
                        if (!double.IsNaN(prevValue))
                        {
                            // Measures a drop, e.g. 50 then 44 gives 6, which alarms if the limit
                            // is 6 or less.
                            double diff = prevValue - value;
                            if (diff >= limit)
                            {
                                status |= mask;
                            }
                            else if (diff < limit)
                            {
                                status &= (UInt16)(~mask);
                            }
                            else
                            {
                                status |= (UInt16)(prevStatus & mask);
                            }
                        }
                        else
                        {
                            status |= (UInt16)(prevStatus & mask);
                        }
                        break;
                    }

            }
        }

        /// <summary>
        /// 알람시간 저장
        /// </summary>
        /// <param name="level"></param>
        /// <param name="time"></param>
        private void SetAlarmTime(int level, DateTime time)
        {
            // Keeps the earliest time of the current run of readings that meet the condition.
            if (alarmHappenTimes[level] == DateTime.MaxValue)
            {
                alarmHappenTimes[level] = time;
            }
        }

        /// <summary>
        /// 알람지속 시간 초기화
        /// </summary>
        /// <param name="level"></param>
        private void ResetAlarmTime(int level)
        {
            // Clearing the start makes the next qualifying reading begin a fresh delay period.
            alarmHappenTimes[level] = DateTime.MaxValue;
        }

        /// <summary>
        /// 알람지속 시간
        /// </summary>
        /// <param name="level"></param>
        /// <param name="time"></param>
        /// <returns></returns>
        private bool IsAlarmOnOverTime(int level, DateTime time)
        {
            // Strictly greater: with a 10 s delay started at t=0, a reading at t=10 stays held and
            // one at t=10.5 sets the bit.
            return (time - alarmHappenTimes[level]).TotalSeconds > alarmDelays[level];
        }



    }
}
