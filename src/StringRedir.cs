/*
 * Shows tagged log lines in a RichTextBox in colour, and provides the static Trace gate that
 * produces such lines. Trace writes "<X> message" lines to Console when its level flag is on.
 * StringRedir, a StringWriter, takes each WriteLine, splits off the three-character tag, stamps
 * the time and queues the entry under a lock. A one-shot timer, restarted by every line, fires
 * after 100 ms of quiet and posts WriteLineDelegate to the box's thread, which paints the queue
 * and empties it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;
using System.Timers;


namespace RalraLor
{
    public class StringRedir : StringWriter
    {
        /// <summary>
        /// One queued line: capture time in ticks, text and tag; the tag alone decides colour and
        /// weight.
        /// </summary>
        private class ColoredString
        {
            private string text;
            private string colorString;
            private long dateTime;

            public string Text
            {
                get { return text + Environment.NewLine; }
            }

            public string Time
            {
                // The ticks are turned back into a DateTime and printed as hours, minutes, seconds
                // and milliseconds, followed by the tag.
                get { return new DateTime(dateTime).ToString("HH:mm:ss.fff") + " " + colorString; }
            }


            /// <summary>
            /// &lt;M&gt;, &lt;W&gt; and &lt;E&gt; lines are bold; &lt;D&gt;, &lt;I&gt; and unknown
            /// tags are regular.
            /// </summary>
            public FontStyle FontStyle
            {
                get
                {
                    switch (colorString)
                    {
                        case "<M>":
                        case "<W>":
                        case "<E>":
                            return FontStyle.Bold;
                    }

                    return FontStyle.Regular;
                }
            }

            /// <summary>
            /// Unknown tags fall back to black, the same as &lt;I&gt;.
            /// </summary>
            public Color Color
            {
                get
                {
                    switch (colorString)
                    {
                        case "<I>":
                            return Color.Black;
                        case "<D>":
                            return Color.LightGray;
                        case "<M>":
                            return Color.LimeGreen;
                        case "<W>":
                            return Color.DarkOrange;
                        case "<E>":
                            return Color.Red;
                    }

                    return Color.Black;
                }
            }

            public ColoredString(long dt, string s, string colorType)
            {
                dateTime = dt;
                text = s;
                this.colorString = colorType;
            }
        }

        public delegate void Modify();

        private const int TEXT_CAPACITY = 100000;

        private RichTextBox outBox;
        /// <summary>
        /// Made once from the box's font so bold lines do not build a new Font each time.
        /// </summary>
        private Font boldFont;

        private List<ColoredString> unwrittenText;
        private System.Timers.Timer unwrittenTextTimer;

        /// <summary>
        /// The timer is created stopped; the first WriteLine or Clear starts it.
        /// </summary>
        public StringRedir(ref RichTextBox textBox)
        {
            outBox = textBox;
            boldFont = new Font(outBox.Font, FontStyle.Bold);
            unwrittenText = new List<ColoredString>();

            unwrittenTextTimer = new System.Timers.Timer();
            unwrittenTextTimer.AutoReset = false;
            unwrittenTextTimer.Interval = 100;  // Wykonaj po 100ms bezczynności
            unwrittenTextTimer.Elapsed += WriteConsoleTimer;
        }

        /// <summary>
        /// Elapsed runs on a thread-pool thread, so the painting is posted to the box's thread with
        /// BeginInvoke; when InvokeRequired is false this tick paints nothing and the lines wait
        /// for the next flush.
        /// </summary>
        private void WriteConsoleTimer(object source, ElapsedEventArgs e)
        {
            if (outBox.InvokeRequired)
                outBox.BeginInvoke(new Modify(WriteLineDelegate));
        }

        /// <summary>
        /// Restarts the timer and paints pending lines at once; it touches the box directly, so it
        /// must run on the box's thread.
        /// </summary>
        public void Clear()
        {
            outBox.Clear();
            unwrittenTextTimer.Enabled = false;     // Na wszelki wypadek wyłącz timery 
            unwrittenTextTimer.Enabled = true;      // Na wszelki wypadek włącz timery 
            WriteLineDelegate();
        }

        /// <summary>
        /// Each entry is appended in two runs: time and tag on a khaki background, then the text in
        /// its tag colour and font. The start of each run is taken from the text length before
        /// appending, and selecting from there to the end gives only the new run its formatting.
        /// </summary>
        public void WriteLineDelegate()
        {
            int loc;

            lock (unwrittenText)
            {
                foreach (ColoredString str in unwrittenText)
                {
                    loc = outBox.Text.Length;
                    outBox.AppendText(str.Time);
                    outBox.SelectionStart = loc;
                    outBox.SelectionLength = outBox.Text.Length - loc;
                    outBox.SelectionColor = Color.Black;
                    outBox.SelectionFont = outBox.Font;
                    outBox.SelectionBackColor = Color.Khaki;

                    loc = outBox.Text.Length;
                    outBox.AppendText(" " + str.Text);
                    outBox.SelectionStart = loc;
                    outBox.SelectionLength = outBox.Text.Length - loc;
                    outBox.SelectionColor = str.Color;
                    outBox.SelectionFont = str.FontStyle == FontStyle.Bold ? boldFont : outBox.Font;
                    outBox.SelectionBackColor = Color.White;
                }
                // The drained list is emptied, not replaced, so writers waiting on its lock add to
                // the list that is painted next.
                unwrittenText.Clear();
            }
            // Leaves the caret at the end with nothing selected and scrolls it into view.
            outBox.SelectionStart = outBox.Text.Length;
            outBox.SelectionLength = 0;
            outBox.ScrollToCaret();
        }

        /// <summary>
        /// Can be called from any thread; it only queues, and painting happens later on the box's
        /// thread.
        /// </summary>
        public override void WriteLine(string x)
        {
            lock (unwrittenText)
            {

                // Turning Enabled off and on restarts the 100 ms count, so a steady stream of
                // lines is painted only once it pauses.
                unwrittenTextTimer.Enabled = false;     // Na wszelki wypadek wyłącz timery 
                unwrittenTextTimer.Enabled = true;      // Na wszelki wypadek włącz timery 

                // Expects "<X> message": the first three characters become the tag and everything
                // from index 4 on becomes the text. A shorter string is padded with spaces.
                x = (x ?? "").PadRight(4);
                // Example: "<E> timeout" gives tag "<E>" and text "timeout"; "ab" is padded to "ab
                // ", giving tag "ab " and empty text.
                unwrittenText.Add(new ColoredString(DateTime.Now.Ticks, x.Substring(4), x.Substring(0, 3)));
            }
        }
    }



    /// <summary>
    /// All four flags start false, so nothing is written until a level is switched on.
    /// </summary>
    public class Trace
    {
        public static bool DebugAllowed = false;
        public static bool InfoAllowed = false;
        public static bool WarningAllowed = false;
        public static bool ErrorAllowed = false;

        public static void Debug(string traceMessage)
        {
            if (DebugAllowed)
                Console.WriteLine("<D> " + traceMessage);
        }

        public static void Info(string traceMessage)
        {
            if (InfoAllowed)
                Console.WriteLine("<I> " + traceMessage);
        }
        /// <summary>
        /// Gated by InfoAllowed like Info, but tagged &lt;M&gt; so StringRedir shows it bold and
        /// lime green.
        /// </summary>
        public static void ImportantInfo(string traceMessage)
        {
            if (InfoAllowed)
                Console.WriteLine("<M> " + traceMessage);
        }
        public static void Warning(string traceMessage)
        {
            if (WarningAllowed)
                Console.WriteLine("<W> " + traceMessage);
        }
        public static void Error(string traceMessage)
        {
            if (ErrorAllowed)
                Console.WriteLine("<E> " + traceMessage);
        }
    }
}
