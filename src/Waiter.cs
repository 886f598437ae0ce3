/*
 * Shows a modal progress dialog with up to three stacked levels that a worker drives through
 * static members, so it needs no reference to the form. The setters store text, percentages and
 * marquee flags and raise a refresh flag. A WinForms timer starts when the form is shown, animates
 * dots after the title and copies the stored state into the bars and labels. Each lower level can
 * fold in a share of the level above it. Done closes the form on the next tick, and FormClosing
 * resets the state and raises OnExit with whether the close came before Done.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace RalraLor
{
    public partial class Waiter : Form
    {
        /// <summary>
        /// Values index the per-level arrays and control lists, so they must stay within 0 to
        /// LEVEL_COUNT - 1.
        /// </summary>
        public enum Level
        {
            Low   = 0,
            Middle  = 1,
            High = 2
        }

        public delegate void OnExitHandler(object source, bool forcedExit);

        public delegate void OnResizeHandler(object source, bool isShown);


        private const int LEVEL_COUNT = 3;

        /// <summary>
        /// True from Reset until FormClosing ends; the setters return its negation.
        /// </summary>
        private static bool isShown;
        private static bool canAbort;
        private static string itsTitle;
        private static string[] itsText;
        private static int[] itsProgress;
        /// <summary>
        /// Step count given by the three-argument SetProgress; 0 means the level holds a plain
        /// percentage and takes nothing from the level above.
        /// </summary>
        private static int[] itsProgressBase;
        /// <summary>
        /// Combined percentage per level that the timer writes to the bars.
        /// </summary>
        private static int[] itsRealProgress;
        private static bool[] itsUseMarque;
        private static bool itsSomethingToRefresh;

        /// <summary>
        /// Number of visible levels, 1 to 3; Reset leaves it unchanged.
        /// </summary>
        private static int shownLevelTopValue;
        private static int timerPrescaler;

        /// <summary>
        /// Lists in Low, Middle, High order, so a Level value indexes its label and bar.
        /// </summary>
        private List<Label> labels;
        private List<ProgressBar> progressBars;

        /// <summary>
        /// Static, so it survives across dialog instances; raised from FormClosing.
        /// </summary>
        public static event OnExitHandler OnExit;

        public Waiter()
        {
            InitializeComponent();

            isShown = false;
            canAbort = true;

            // The static arrays are allocated here, so a Waiter must be constructed before any
            // static setter runs, and Reset must come after this allocation.
            itsText = new string[LEVEL_COUNT];
            itsProgress = new int[LEVEL_COUNT];
            itsProgressBase = new int[LEVEL_COUNT];
            itsRealProgress = new int[LEVEL_COUNT];
            itsUseMarque = new bool[LEVEL_COUNT];

            labels = new List<Label>(LEVEL_COUNT);
            labels.Add(textLow);
            labels.Add(textMiddle);
            labels.Add(textHigh);

            progressBars = new List<ProgressBar>(LEVEL_COUNT);
            progressBars.Add(progressBarLow);
            progressBars.Add(progressBarMiddle);
            progressBars.Add(progressBarHigh);

            shownLevelTopValue = LEVEL_COUNT;

            Reset();
        }

        private static void UpdateAllLevels()
        {
            // The top level has no level above it and is not clamped, so callers must keep its
            // value within 0 to 100.
            itsRealProgress[LEVEL_COUNT - 1] = itsProgress[LEVEL_COUNT - 1];
            for (int i = LEVEL_COUNT - 2; i >= 0; i--)
            {
                if (itsProgressBase[i] != 0)
                {
                    // Example: with High at 80, Middle at 3 of 8 steps (37) and base 8, Middle
                    // becomes 37 + 80/8 = 47.
                    itsRealProgress[i] = itsProgress[i] + itsRealProgress[i + 1] / itsProgressBase[i];
                }
                else
                {
                    itsRealProgress[i] = itsProgress[i];
                }

                if (itsRealProgress[i] > 100)
                {
                    itsRealProgress[i] = 100;
                }
            }
            itsSomethingToRefresh = true;
        }

        public static bool SetProgress(int progress, Level level)
        {
            // Zeroing the base stops this level adding a share of the level above it.
            itsProgressBase[(int)level] = 0;
            itsProgress[(int)level] = progress;
            UpdateAllLevels();

            // The result is true once the window is closed, so a worker can stop when the user
            // closed it early. From Reset on the window counts as shown, even before ShowDialog.
            return (!isShown);
        }

        public static void MoveProgress(Level level)
        {
            // The base must be nonzero from a prior three-argument SetProgress. With base 4, each
            // call adds 25; a base above 100 adds 0.
            itsProgress[(int)level] += 100 / itsProgressBase[(int)level];
            UpdateAllLevels();
        }

        public static bool SetProgress(int value, int max_value, Level level)
        {
            itsProgressBase[(int)level] = max_value;
            // Integer percent: value 3 with max_value 8 gives 300/8 = 37, and a max_value of 0
            // throws.
            itsProgress[(int)level] = value * 100 / itsProgressBase[(int)level];
            UpdateAllLevels();

            return (!isShown);
        }

        public static void SetTitle(string title)
        {
            itsTitle = title;
            itsSomethingToRefresh = true;
        }

        public static bool SetText(string text, Level level)
        {
            itsText[(int)level] = text;
            itsSomethingToRefresh = true;

            return (!isShown);
        }

        public static void Reset()
        {
            // Every transfer calls Reset just before it starts its worker, and the dialog is shown
            // only after that; FormClosing clears the flag again after its own Reset.
            isShown = true;
            itsShouldBeClosed = false;
            canAbort = true;
            timerPrescaler = 0;
            for (int i = 0; i < LEVEL_COUNT; i++)
            {
                SetText("", (Level)i);
                SetProgress(0, (Level)i);
                UseMarquee(true, (Level)i);
            }
            SetTitle("");
        }

        public static void SetNonAbortMode()
        {
            canAbort = false;
        }

        public static void ShowUpTo(Level level)
        {
            // Middle gives 2 visible levels, so the tick later sets the height to 50 + 2 * 50 =
            // 150.
            shownLevelTopValue = (int)level + 1;
        }

        public static void UseMarquee(bool use_marguee, Level level)
        {
            itsUseMarque[(int)level] = use_marguee;
            itsSomethingToRefresh = true;
        }

        public static void Done()
        {
            itsShouldBeClosed = true;
            itsSomethingToRefresh = true;
        }

        private void Waiter_Shown(object sender, EventArgs e)
        {
            timeRefresher.Start();
        }

        public new DialogResult ShowDialog()
        {
            // After Reset, which every transfer calls before its worker starts, the close flag
            // stays: a worker that already called Done must still close the dialog.
            if (!isShown)
                itsShouldBeClosed = false;
            isShown = true;
            // Collapses the dialog and hides every level until the first refresh tick lays them
            // out.
            this.Height = 85;

            for (int i = 0; i < LEVEL_COUNT; i++)
            {
                progressBars[i].Hide();
                labels[i].Hide();
            }

            return base.ShowDialog();
        }

        private static bool itsShouldBeClosed = false;

        private void Waiter_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Read before Reset, which clears itsShouldBeClosed; a user close before Done reports
            // forcedExit as true.
            bool forcedExit = !itsShouldBeClosed;

            Reset();

            // Stopped so no later tick writes to the closing form.
            timeRefresher.Stop();
            isShown = false;

            if (OnExit != null)
            {
                OnExit(this, forcedExit);
            }
        }


        private void Waiter_Click(object sender, EventArgs e)
        {
        }

        private void timeRefresher_Tick(object sender, EventArgs e)
        {
            // The prescaler cycles from 0 to 19, so the timer adds 0, 1, 2 and then 3 dots, each
            // for five ticks; at 12 it adds 2.
            if (++timerPrescaler >= 20)
            {
                timerPrescaler = 0;
            }

            this.Text = itsTitle + " ";
            for (int i = 0; i < (timerPrescaler / 5); i++)
            {
                this.Text += ".";
            }
            if (itsSomethingToRefresh)
            {
                // Non-abort mode hides the close box.
                ControlBox = canAbort;
                // Three visible levels give a height of 200.
                this.Height = 50 + shownLevelTopValue * 50;
                for (int i = 0; i < shownLevelTopValue; i++)
                {
                    labels[i].Text = itsText[i];
                    if (itsUseMarque[i])
                    {
                        progressBars[i].Style = ProgressBarStyle.Marquee;
                    }
                    else
                    {
                        progressBars[i].Style = ProgressBarStyle.Continuous;
                    }
                    // Comes from the clamped combined value; only the top level relies on the
                    // caller's range.
                    progressBars[i].Value = itsRealProgress[i];
                    progressBars[i].Show();
                    labels[i].Show();
                }

                for (int i = shownLevelTopValue; i < LEVEL_COUNT; i++)
                {
                    progressBars[i].Hide();
                    labels[i].Hide();
                }

                if (itsShouldBeClosed == true)
                {
                    // Closing the modal form ends ShowDialog and runs FormClosing as a normal close;
                    // Mono's modal loop, unlike .NET's, does not end when the form is only hidden.
                    this.Close();
                }
            }
        }
    }
}
