// Part of the AlertDialog stand-in: one background thread reads standard input, one line per
// dialog waiting for an answer, and hands each line to the newest such dialog.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Android.App
{
    /// <summary>
    /// Prints dialogs and reads their answers. Nothing is read while no dialog waits. At the end
    /// of standard input every dialog stays unanswered.
    /// </summary>
    internal static class ConsoleDialogs
    {
        private static readonly object gate = new object();
        private static readonly List<AlertDialog> waiting = new List<AlertDialog>();
        private static Thread reader;
        private static bool inputClosed;

        /// <summary>
        /// Prints the dialog and lets the reader answer it.
        /// </summary>
        internal static void Ask(AlertDialog dialog)
        {
            Console.Out.Write(dialog.Describe());

            lock (gate)
            {
                if (inputClosed)
                {
                    Console.Out.WriteLine("(standard input is closed: the dialog stays unanswered)");
                    return;
                }

                waiting.Remove(dialog);
                waiting.Add(dialog);

                if (reader == null)
                {
                    reader = new Thread(ReadAnswers) { IsBackground = true, Name = "AlertDialog console reader" };
                    reader.Start();
                }

                Monitor.PulseAll(gate);
            }
        }

        /// <summary>
        /// A dismissed dialog takes no more answers.
        /// </summary>
        internal static void Forget(AlertDialog dialog)
        {
            lock (gate)
            {
                waiting.Remove(dialog);
            }
        }

        private static void ReadAnswers()
        {
            while (true)
            {
                lock (gate)
                {
                    while (waiting.Count == 0)
                    {
                        Monitor.Wait(gate);
                    }
                }

                string line = Console.In.ReadLine();
                AlertDialog dialog;

                lock (gate)
                {
                    if (line == null)
                    {
                        inputClosed = true;
                        waiting.Clear();
                        reader = null;
                        return;
                    }

                    // The dialog may have been dismissed while the line was typed; then the line
                    // answers nothing.
                    if (waiting.Count == 0)
                    {
                        continue;
                    }

                    dialog = waiting[waiting.Count - 1];
                    waiting.RemoveAt(waiting.Count - 1);
                }

                dialog.Answer(line);
            }
        }
    }
}
