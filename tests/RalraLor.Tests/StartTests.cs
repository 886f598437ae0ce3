/*
 * Opens the main window and checks its first view: one root tree node with no children and no
 * selection, then the firmware-check line and its result in the console box, with Console.Out put
 * back afterwards.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace RalraLor.Tests
{
    public class StartTests
    {
        [Fact]
        public void MainWindow_ShowsThePcNode_AndLogsTheFirmwareCheckInTheConsole()
        {
            TextWriter console = Console.Out;
            try
            {
                using (Form_main form = new Form_main())
                {
                    form.Show();
                    // The search includes nested controls; indexing [0] throws if no control has
                    // that name.
                    TreeView tree = (TreeView)form.Controls.Find("tree", true)[0];
                    RichTextBox log = (RichTextBox)form.Controls.Find("richTextBox_console", true)[0];

                    Assert.Equal("RALRALOR", tree.Nodes[0].Text);
                    Assert.Empty(tree.Nodes[0].Nodes);
                    // nothing is selected yet, as the context menu's handlers may find
                    Assert.Null(((NXTree)form.Controls.Find("drzewko", true)[0]).GetSelectedTreeObject());
                    // the firmware check starts 3 s after the start; the splash closes after 3 s too
                    Helpers.WaitFor(() => log.Text.Contains("Sprawdzanie dostępności nowych wersji"), 15000, "linia sprawdzania oprogramowania");
                    // Either an error marker or the no-new-versions message passes, so the test
                    // does not depend on the check succeeding.
                    Helpers.WaitFor(() => log.Text.Contains("<E>") || log.Text.Contains("Brak nowych"), 15000, "wynik sprawdzania");
                }
            }
            finally
            {
                // Runs even on failure, so later tests get the original Console.Out writer.
                Console.SetOut(console);
            }
        }
    }
}
