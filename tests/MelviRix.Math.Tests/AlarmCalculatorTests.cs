/*
 * Checks AlarmCalculator with xUnit facts. Each fact registers alarm levels for tag 1 and feeds it
 * timed readings. Types 1/2 are limits with hysteresis, 7/8 are limits that must hold past a
 * delay, and 5/6 compare each reading with the previous one. The calculator keeps its own state
 * between calls, so the order of assertions within a fact matters.
 */
using System;
using Xunit;

namespace MelviRix.Math
{
    /// <summary>
    /// 알람계산 테스트
    /// </summary>
    public class AlarmCalculatorTests
    {
        private static readonly DateTime Start = new DateTime(2026, 1, 1);

        /// <summary>
        /// Registers a single level for tag 1, so its result appears in status bit 0.
        /// </summary>
        private static AlarmCalculator Register(short type, double value, double hysteresis, int delay)
        {
            AlarmCalculator calculator = new AlarmCalculator();
            calculator.RegisteAlarm(1, new short[] { type }, new double[] { value }, new double[] { hysteresis }, new int[] { delay });
            return calculator;
        }

        /// <summary>
        /// Always passes 0 as the incoming status, so any bit held across calls comes from the
        /// calculator's own memory.
        /// </summary>
        private static UInt16 At(AlarmCalculator calculator, double value, double seconds)
        {
            return calculator.Calculate(1, value, 0, Start.AddSeconds(seconds));
        }

        [Fact]
        public void HysteresisLevelsSetAtLimitHoldInBandAndClearPastIt()
        {
            AlarmCalculator over = Register(1, 80, 5, 0);
            Assert.Equal(0, At(over, 76, 0));
            Assert.Equal(1, At(over, 80, 1));
            Assert.Equal(1, At(over, 75, 2));
            // 74.9 is just below 80 − 5, so the alarm clears, while 75 still held it.
            Assert.Equal(0, At(over, 74.9, 3));

            AlarmCalculator under = Register(2, 20, 2, 0);
            Assert.Equal(0, At(under, 21, 0));
            Assert.Equal(1, At(under, 20, 1));
            Assert.Equal(1, At(under, 22, 2));
            Assert.Equal(0, At(under, 22.1, 3));
        }

        [Fact]
        public void DelayLevelsSetOnlyAfterTheDelayAndClearAtOnce()
        {
            AlarmCalculator over = Register(7, 90, 0, 5);
            Assert.Equal(0, At(over, 90, 0));
            // Exactly 5 s after the first reading at 90, the bit stays off. Only 5.5 s sets it, so
            // the delay must be exceeded.
            Assert.Equal(0, At(over, 95, 5));
            Assert.Equal(1, At(over, 95, 5.5));
            // Falling below the limit clears the bit at once and restarts the timer, so 91 at 7 s
            // alarms only at 13 s.
            Assert.Equal(0, At(over, 89, 6));
            Assert.Equal(0, At(over, 91, 7));
            Assert.Equal(0, At(over, 91, 12));
            Assert.Equal(1, At(over, 91, 13));

            AlarmCalculator under = Register(8, 10, 0, 5);
            Assert.Equal(0, At(under, 10, 0));
            Assert.Equal(0, At(under, 5, 5));
            Assert.Equal(1, At(under, 5, 6));
            Assert.Equal(0, At(under, 11, 7));
        }

        [Fact]
        public void RateLevelsHoldOnFirstReadingThenCompareWithPrevious()
        {
            AlarmCalculator rise = Register(5, 3, 0, 0);
            // The first reading has no previous value, so the passed-in status bit is kept.
            Assert.Equal(1, rise.Calculate(1, 10, 1, Start));
            // A rise of 3 equals the limit and sets the bit. The next rise of 2 clears it.
            Assert.Equal(1, At(rise, 13, 1));
            Assert.Equal(0, At(rise, 15, 2));

            AlarmCalculator fall = Register(6, 3, 0, 0);
            Assert.Equal(0, At(fall, 13, 0));
            Assert.Equal(1, At(fall, 10, 1));
            Assert.Equal(0, At(fall, 8, 2));
            Assert.Equal(0, At(fall, 11, 3));
        }

        [Fact]
        public void InvalidRegistrationIsIgnoredAndRegisteringAgainStartsOver()
        {
            AlarmCalculator calculator = Register(7, 90, 0, 5);
            At(calculator, 95, 0);
            // Registrations with mismatched array lengths or nine levels are rejected, and the
            // timer started at 0 s keeps running.
            calculator.RegisteAlarm(1, new short[] { 1, 1 }, new double[] { 0 }, new double[] { 0, 0 }, new int[] { 0, 0 });
            calculator.RegisteAlarm(1, new short[9], new double[9], new double[9], new int[9]);
            Assert.Equal(1, At(calculator, 95, 6));

            // A valid re-registration resets the delay, so counting starts again at 7 s.
            calculator.RegisteAlarm(1, new short[] { 7 }, new double[] { 90 }, new double[] { 0 }, new int[] { 5 });
            Assert.Equal(0, At(calculator, 95, 7));
            Assert.Equal(0, At(calculator, 95, 12));
            Assert.Equal(1, At(calculator, 95, 13));
        }

        [Fact]
        public void ClearAlarmAndUnhandledBitsPassTheStatusThrough()
        {
            AlarmCalculator calculator = new AlarmCalculator();
            Assert.Equal(0xA5, calculator.Calculate(1, 100, 0xA5, Start));

            calculator.RegisteAlarm(1, new short[] { 1, 3, 4 }, new double[] { 80, 0, 0 }, new double[] { 0, 0, 0 }, new int[] { 0, 0, 0 });
            // Bit 0 follows the limit, while bits 1 and 2 and the high byte come back as given.
            Assert.Equal(0xFF07, calculator.Calculate(1, 100, 0xFF06, Start));
            Assert.Equal(0xFF06, calculator.Calculate(1, 10, 0xFF07, Start));

            // After clearing, tag 1 has no levels and its status passes through unchanged.
            calculator.ClearAlarm();
            Assert.Equal(0x02, calculator.Calculate(1, 100, 0x02, Start));
        }
    }
}
