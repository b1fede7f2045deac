using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace ElveTec.Tests
{
    internal static class Ui
    {
        /// <summary>
        /// Pumps the window messages until the condition holds or the time is up; tells whether it held.
        /// </summary>
        public static bool WaitFor(Func<bool> Condition, int Milliseconds)
        {
            Stopwatch Watch = Stopwatch.StartNew();
            while (!Condition())
            {
                if (Watch.ElapsedMilliseconds > Milliseconds)
                    return false;
                Application.DoEvents();
                System.Threading.Thread.Sleep(5);
            }
            return true;
        }
    }
}
