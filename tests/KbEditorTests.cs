/*
 * Drives the knowledge-base editor in two ways. One test runs a full sign-in and exit of the
 * desktop window against a server in a process of its own. The others run the editors' load, edit
 * and save paths against in-process sessions. Answer runs a step that opens modal dialogs and
 * feeds them scripted replies from a timer, and Press and Ok build those replies. Edits are made
 * in the grid's DataSource table, which HasChanges, SaveChanges and RefreshData are then checked
 * against.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using GalvoZa.WellChildModule.KbEditor;
using GalvoZa.WellChildModule.KbEditor.Editors;
using GalvoZa.WellChildModule.Utilities;
using Infragistics.Win.UltraWinGrid;
using Xunit;

namespace GalvoZa.Tests
{
    public class KbEditorTests
    {
        /// <summary>
        /// Runs a step of the window and answers the modal dialogs it opens, in order, as the user
        /// would; one more dialog is cancelled and fails the test.
        /// </summary>
        private static void Answer(Action step, params Action<Form>[] answers)
        {
            // Replies are used in the order the dialogs appear.
            Queue<Action<Form>> queue = new Queue<Action<Form>>(answers);
            // The dialog answered last is remembered so that one still closing on a later tick is
            // not answered twice.
            Form answered = null;
            bool unexpected = false;
            using (Timer timer = new Timer { Interval = 50 })
            {
                timer.Tick += (s, e) =>
                {
                    // The timer ticks on the UI thread inside the message loop of the step's modal
                    // dialog, which is how a blocking step gets answered; the newest visible modal
                    // form is taken.
                    Form modal = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Visible && f != answered);
                    if (modal == null)
                        return;
                    answered = modal;
                    if (queue.Count > 0)
                        queue.Dequeue()(modal);
                    else
                    {
                        // An extra dialog is cancelled so the step can return, and the flag fails
                        // the test afterwards.
                        unexpected = true;
                        modal.DialogResult = DialogResult.Cancel;
                    }
                };
                timer.Start();
                step();
            }
            // Every scripted reply must have been used.
            Assert.Empty(queue);
            Assert.False(unexpected);
        }

        /// <summary>
        /// Closes the dialog with the given result, as a button with that result would.
        /// </summary>
        private static Action<Form> Press(DialogResult aResult)
        {
            return form => form.DialogResult = aResult;
        }

        /// <summary>Types the texts into the dialog's boxes in tab order and clicks its OK button.</summary>
        private static Action<Form> Ok(params string[] texts)
        {
            return form =>
            {
                // Sorting by TabIndex maps the texts to the boxes in tab order, and there must be
                // no more texts than boxes.
                TextBox[] boxes = form.Controls.OfType<TextBox>().OrderBy(box => box.TabIndex).ToArray();
                for (int i = 0; i < texts.Length; i++)
                    boxes[i].Text = texts[i];
                // The dialog must have exactly one button whose result is OK.
                form.Controls.OfType<Button>().Single(button => button.DialogResult == DialogResult.OK).PerformClick();
            };
        }

        [Fact]
        public void ExitWhoseSaveFailsKeepsTheWindowAndTheEdit()
        {
            // The server runs as a process of its own here, so that it can go away as a real one does.
            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "RpmsServer.exe") + "\" 0");
            start.UseShellExecute = false;
            // Output is redirected so that the port line can be read from it.
            start.RedirectStandardOutput = start.RedirectStandardError = true;
            Process server = Process.Start(start);
            try
            {
                // The server's first output line ends with the port after its last colon.
                string port = server.StandardOutput.ReadLine().Split(':').Last();
                // Pointing XDG_CONFIG_HOME at a new folder leaves the window with no saved
                // configuration, so it asks for the connection details.
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()));
                using (DesktopWindow window = new DesktopWindow())
                {
                    // Showing the window opens two dialogs in turn: one filled with address, port
                    // and both codes, then one accepted with OK and no text.
                    Answer(window.Show, Ok("127.0.0.1", port, Rpms.Access, Rpms.Verify), Ok());
                    // The window title shows that the patient education topics editor opened after
                    // sign-in.
                    Assert.Equal("PCC+KB  Patient Education Topics", window.Text);
                    DataTable table = (DataTable)window.Controls.OfType<UltraGrid>().Single().DataSource;
                    // The edit is made in the bound table so that it is a pending change.
                    table.Rows[0]["TOPIC"] = "Healthy eating";
                    // Killing the server before exit makes the save fail.
                    server.Kill();
                    server.WaitForExit();
                    // Yes to saving, then OK to "Unable to save changes."
                    Answer(window.CloseApplication, Press(DialogResult.Yes), Press(DialogResult.OK));
                    // After the failed save the window stays open and the table still holds the
                    // change.
                    Assert.False(window.IsDisposed);
                    Assert.NotNull(table.GetChanges());
                }
            }
            finally
            {
                // The server is stopped here when the test ended before killing it.
                if (!server.HasExited)
                    server.Kill();
            }
        }

        [Fact]
        public void EachEditorLoadsItsTableIntoTheGrid()
        {
            // RefreshData reads each editor's table from the session and UpdateGrid binds it; one
            // grid is reused, so each binding replaces the last.
            RpcSession session = Rpms.NewSession();
            UltraGrid grid = new UltraGrid();
            Editor[] editors = { new PatientEducationTopicsEditor(), new AutismScreeningQuestionsEditor(), new DevelopmentScreeningQuestionsEditor(), new PeriodicExamsEditor() };
            // Table names match the editors by index.
            string[] tables = { "KB.PATIENT_EDUCATION_TOPICS", "KB.AUTISM_SCREENING_QUESTIONS", "KB.DEVELOPMENT_SCREENING_QUESTIONS", "KB.PERIODIC_EXAMS" };
            for (int i = 0; i < editors.Length; i++)
            {
                editors[i].RefreshData(session);
                Assert.True(editors[i].HasData);
                editors[i].UpdateGrid(grid);
                Assert.Equal(tables[i], ((DataTable)grid.DataSource).TableName);
                Assert.True(grid.Rows.Count > 0);
            }
        }

        [Fact]
        public void AnEditIsAChangeThatSaveSendsToTheServer()
        {
            RpcSession session = Rpms.NewSession();
            UltraGrid grid = new UltraGrid();
            Editor editor = new PeriodicExamsEditor();
            editor.RefreshData(session);
            editor.UpdateGrid(grid);
            // A freshly loaded table has no changes; editing a bound cell makes one, and a
            // successful save clears it.
            Assert.False(editor.HasChanges());
            ((DataTable)grid.DataSource).Rows[2]["EXAM"] = "Vision and hearing";
            Assert.True(editor.HasChanges());
            Assert.True(editor.SaveChanges(session));
            Assert.False(editor.HasChanges());

            // A new editor reading the same session sees the saved text, so the change reached the
            // server.
            Editor reopened = new PeriodicExamsEditor();
            reopened.RefreshData(session);
            reopened.UpdateGrid(grid);
            Assert.Equal("Vision and hearing", grid.Rows[2].Cells["EXAM"].Value);
        }

        [Fact]
        public void AServerWithoutTheTableGivesItsMessageAndRefusesTheSave()
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            // Copying the data file without the lines that contain the periodic-exams tag gives a
            // server lacking that table.
            File.WriteAllLines(path, File.ReadAllLines(Rpms.DataFile).Where(line => !line.Contains("<KB.PERIODIC_EXAMS>")));
            RpcSession without = Rpms.NewSession(path);
            File.Delete(path);

            UltraGrid grid = new UltraGrid();
            Editor editor = new PeriodicExamsEditor();
            // The editor loads from a complete server and then saves to the one without the table.
            editor.RefreshData(Rpms.NewSession());
            editor.UpdateGrid(grid);
            ((DataTable)grid.DataSource).Rows[0]["EXAM"] = "Weight check";
            Assert.False(editor.SaveChanges(without));
            // The refused save leaves the change pending.
            Assert.True(editor.HasChanges());

            // Refreshing from that server clears HasData and sets a message naming the table.
            editor.RefreshData(without);
            Assert.False(editor.HasData);
            Assert.Equal("The knowledge base has no table KB.PERIODIC_EXAMS.", editor.DataIssueMessage);
        }
    }
}
