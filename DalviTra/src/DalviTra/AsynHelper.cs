/*
 * Runs one delegate on a BackgroundWorker thread and a second when it completes, returning the
 * worker so the caller can later ask it to cancel.
 */
using System;
using System.Windows;
using System.Windows.Threading;

namespace DalviTra
{
    public class AsynHelper
    {
        public static System.ComponentModel.BackgroundWorker AsynDo(Action action, Action finish = null)
        {
            System.ComponentModel.BackgroundWorker bw = new System.ComponentModel.BackgroundWorker();
            bw.DoWork += new System.ComponentModel.DoWorkEventHandler(delegate (object sender, System.ComponentModel.DoWorkEventArgs e)
            {
                if (action != null)
                    action();
            });
            // RunWorkerCompleted is raised on the synchronization context that was current when
            // RunWorkerAsync was called. It fires even if action threw: the error is logged first.
            bw.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(delegate (object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
            {
                if (e.Error != null)
                    LogHelper.Log(e.Error);
                if (finish != null)
                    finish();
            });
            bw.WorkerSupportsCancellation = true;
            bw.RunWorkerAsync();
            return bw;
        }

        /// <summary>
        /// CancelAsync only sets CancellationPending and does not stop an action already running.
        /// </summary>
        public static void AsynCancel(System.ComponentModel.BackgroundWorker bw)
        {
            if (bw != null)
                bw.CancelAsync();
        }
    }

}
