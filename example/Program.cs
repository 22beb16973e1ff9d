using System;

namespace MelviRix.Math
{
    /// <summary>
    /// 알람계산 예제: 두 태그에 시간별 값을 넣고 상태비트를 출력한다.
    /// </summary>
    internal class Program
    {
        private static void Main()
        {
            AlarmCalculator calculator = new AlarmCalculator();
            // 태그 1: 레벨0 80 이상(히스테리시스 5), 레벨1 90 이상 3초 초과, 레벨2 10 이상 상승
            calculator.RegisteAlarm(1, new short[] { 1, 7, 5 }, new double[] { 80, 90, 10 }, new double[] { 5, 0, 0 }, new int[] { 0, 3, 0 });
            // 태그 2: 레벨0 20 이하(히스테리시스 2), 레벨1 10 이하 3초 초과, 레벨2 10 이상 하강
            calculator.RegisteAlarm(2, new short[] { 2, 8, 6 }, new double[] { 20, 10, 10 }, new double[] { 2, 0, 0 }, new int[] { 0, 3, 0 });

            double[] tag1Values = { 70, 82, 92, 93, 94, 96, 77 };
            double[] tag2Values = { 30, 18, 9, 8, 7, 21, 23 };
            DateTime start = new DateTime(2026, 1, 1, 0, 0, 0);
            UInt16 status1 = 0;
            UInt16 status2 = 0;
            for (int i = 0; i < tag1Values.Length; i++)
            {
                DateTime time = start.AddSeconds(i * 2);
                status1 = calculator.Calculate(1, tag1Values[i], status1, time);
                Print(1, tag1Values[i], time, status1);
                status2 = calculator.Calculate(2, tag2Values[i], status2, time);
                Print(2, tag2Values[i], time, status2);
            }
        }

        private static void Print(int tagIndex, double value, DateTime time, UInt16 status)
        {
            Console.WriteLine("tag {0} value {1,5} time {2:HH:mm:ss} status {3}", tagIndex, value, time, Convert.ToString(status, 2).PadLeft(8, '0'));
        }
    }
}
