using System;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;

namespace Cyleno.Backup.Common
{
    /// <summary>
    /// Runs a function on a worker thread behind a modal <see cref="WaitingForm"/>, so the user
    /// interface keeps answering (and can take calls from that function) until the function ends.
    /// </summary>
    public static class CBackgroundFunctionRunner
    {
        public delegate void Function();

        public static void Run(Function function, string caption)
        {
            using (WaitingForm form = new WaitingForm())
            {
                form.Message = caption;
                Run(function, form);
            }
        }

        /// <summary>
        /// Returns when <paramref name="function"/> has ended; an exception it threw is thrown here.
        /// </summary>
        public static void Run(Function function, WaitingForm form)
        {
            Exception error = null;
            form.CanClose = false;
            EventHandler start = null;
            start = delegate
            {
                form.Shown -= start;
                Thread thread = new Thread(delegate()
                {
                    try
                    {
                        function();
                    }
                    catch (Exception ex)
                    {
                        error = ex;
                    }
                    form.BeginInvoke((MethodInvoker)delegate
                    {
                        form.CanClose = true;
                        form.Close();
                    });
                });
                thread.IsBackground = true;
                thread.Start();
            };
            form.Shown += start;
            form.ShowDialog(form.Owner);

            if (error != null)
                ExceptionDispatchInfo.Capture(error).Throw();
        }
    }
}
