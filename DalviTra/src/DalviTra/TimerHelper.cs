/*
 * Runs an action once on the WPF dispatcher after a delay. An optional sign debounces calls so
 * that only the newest delay under that sign runs, and CancelDelay discards it. Signs holds each
 * sign's latest stamp, which every timer checks when it fires.
 */
using System;
using System.Collections.Concurrent;
using System.Windows;

namespace DalviTra
{
    public class TimerHelper
    {
        public static ConcurrentDictionary<string, long> Signs = new ConcurrentDictionary<string, long>();

        public static void Deley(int millSecond, Action action, string sign = null)
        {
            long lastTime = 0;
            if (sign != null)
            {
                // For example, Deley(500, a, "x") followed 200 ms later by Deley(500, b, "x")
                // overwrites the stamp, so when a's timer fires Signs["x"] holds b's stamp and
                // only b runs.
                Signs[sign] = TimeHelper.GetTimeStamp(false);
                lastTime = Signs[sign];
            }
            System.Timers.Timer timer = new System.Timers.Timer(millSecond);
            timer.Elapsed += new System.Timers.ElapsedEventHandler(delegate (object source, System.Timers.ElapsedEventArgs e)
            {
                try
                {
                    if (action != null)
                    {
                        if (sign == null)
                        {
                            // Invoke blocks the timer thread until the action finishes on the UI
                            // thread. Its exceptions are only logged.
                            Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                action();
                            }));
                        }
                        else
                        {
                            if (lastTime == Signs[sign])
                            {
                                Application.Current.Dispatcher.Invoke(new Action(() =>
                                {
                                    action();
                                }));
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Log("延迟执行失败了" + ex.ToString());
                }
            });
            timer.AutoReset = false;
            timer.Start();
        }

        /// <summary>
        /// A pending timer whose captured stamp is not zero no longer matches, so it skips its
        /// action.
        /// </summary>
        public static void CancelDelay(string sign)
        {
            Signs[sign] = 0;
        }
    }
}
