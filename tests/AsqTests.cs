/*
 * Exercises the well-child ASQ screens against a fresh RPC session per test: patient lookup and
 * visit listing, the patient and visit picker, the ASQ window and its score grid, score entry and
 * submission, the score transaction, value parsing and cutoff checks, and the search for
 * questionnaire PDFs. Found and OpenAsq chain together. Found looks up a chart and takes the first
 * visit FetchVisits returns. OpenAsq hands that context to an AsqComponent opened inside an MDI
 * desktop form. Each test builds its own session, so what one test saves is not seen by another.
 */
using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using GalvoZa.WellChildModule;
using GalvoZa.WellChildModule.AsqComponent;
using GalvoZa.WellChildModule.Utilities;
using Infragistics.Win.UltraWinGrid;
using Xunit;

namespace GalvoZa.Tests
{
    public class AsqTests
    {
        /// <summary>
        /// Sets the visit to element 0 of FetchVisits, which the first test expects to be the
        /// newest visit. FindPatient's result is not checked, so FetchVisits runs even when the
        /// chart is not found.
        /// </summary>
        private static PatientContext Found(RpcSession rpc, string chart)
        {
            PatientContext context = new PatientContext();
            context.FindPatient(chart, rpc);
            context.Visit = context.FetchVisits(rpc)[0];
            return context;
        }

        /// <summary>
        /// Opens the ASQ component for chart 12345 inside the given MDI container and returns its
        /// panel; callers reach the score grid through the panel's controls.
        /// </summary>
        private static AsqPanel OpenAsq(RpcSession rpc, Form desktop)
        {
            AsqComponent component = new AsqComponent { Context = Found(rpc, "12345") };
            component.OpenOn(rpc, desktop);
            return component.Panel;
        }

        [Fact]
        public void FindPatientFillsTheContextAndFetchVisitsListsNewestFirst()
        {
            RpcSession rpc = Rpms.NewSession();
            PatientContext context = new PatientContext();
            // The short-circuiting || checks HasPatient only after the lookup of chart 99999
            // fails, and the assertion needs both to be false.
            Assert.False(context.FindPatient("99999", rpc) || context.HasPatient());
            Assert.True(context.FindPatient("12345", rpc));
            // Joining the five fields with single spaces checks them in one assertion; none of the
            // expected values contains a space of its own.
            Assert.Equal("101 DOE,JANE F 12/01/2024 DOE,MARY", String.Join(" ", context.PatientIen, context.PatientName, context.Sex, context.Dob, context.Mom));
            // Visit 5002 must come before 5001, the newest-first order that Found relies on.
            Assert.Equal(new[] { "5002", "5001" }, context.FetchVisits(rpc).Select(v => v.Ien));
        }

        [Fact]
        public void FindNeedsADigitAndUnderTwoCharactersDoesNothing()
        {
            PatientVisitContextTool tool = new PatientVisitContextTool();
            // The tool is filled from a found patient first so that Reset has something to clear.
            tool.Context = Found(Rpms.NewSession(), "12345");
            tool.UpdatePatientInfo();
            tool.Reset();
            // After Reset both labels fall back to their placeholder texts.
            Assert.Equal("[ No patient selected ][ No visit selected ]", tool.Controls["infoText"].Text + tool.Controls["visitInfo"].Text);
            Control chart = tool.Controls["chartText"];
            Button find = (Button)tool.Controls["findPatientButton"];
            // The Find button follows the chart text: two letters keep it disabled, while a single
            // digit, even padded with spaces, enables it.
            chart.Text = "AB";
            Assert.False(find.Enabled);
            chart.Text = " 7 ";
            Assert.True(find.Enabled);
            PatientContext before = tool.Context;
            // Without a session a search would throw.
            find.PerformClick();
            // A click with only one character after trimming leaves the same context object in
            // place, so no search was attempted.
            Assert.Same(before, tool.Context);
        }

        [Fact]
        public void TheAsqWindowShowsTheChildAndPriorResultsWithCutoffColours()
        {
            RpcSession rpc = Rpms.NewSession();
            using (Form desktop = new Form { IsMdiContainer = true })
            {
                // The child for chart 12345 must be within the ages the questionnaire covers.
                AsqPanel panel = OpenAsq(rpc, desktop);
                Assert.True(panel.IsWithinAsqRange());
                // The address and the questionnaire title are read from the texts of the panel's
                // direct child controls; the title is built from the session's month.
                string[] labels = panel.Controls.Cast<Control>().Select(c => c.Text).ToArray();
                Assert.Contains("12 MAIN ST, GALLUP, NM 87301", labels);
                Assert.Contains(panel.Asq.Month + " Month Questionnaire", labels);

                AsqScoreControl scores = panel.Controls.OfType<AsqScoreControl>().Single();
                UltraGrid grid = (UltraGrid)scores.Controls["grid"];
                // Row 0 of the grid holds the prior results, marked by the MODE column.
                Assert.Equal("RESULTS", grid.Rows[0].Cells["MODE"].Text);
                // The loaded data gives two different cutoff colours on the results row: red for
                // problem solving and light gray for social.
                Assert.Equal(Color.Red, grid.Rows[0].Cells["PROBLEM SOLVING CUTOFF"].Appearance.BackColor);
                Assert.Equal(Color.LightGray, grid.Rows[0].Cells["SOCIAL CUTOFF"].Appearance.BackColor);
            }
        }

        [Fact]
        public void EnterScoresAddsTheInputRowRefuses12AndSubmitsValidScores()
        {
            RpcSession rpc = Rpms.NewSession();
            using (Form desktop = new Form { IsMdiContainer = true })
            {
                // Focus and edit mode need visible controls, so the desktop is shown before the
                // panel opens.
                desktop.Show();
                AsqScoreControl scores = OpenAsq(rpc, desktop).Controls.OfType<AsqScoreControl>().Single();
                Control submit = scores.Controls["submitScoresButton"];
                Button enter = (Button)scores.Controls["enterResultsButton"];
                // Submit stays disabled until Enter Scores has added an input row.
                Assert.False(submit.Enabled);
                // The input row from this first click does not survive the reload below.
                enter.PerformClick();
                // A reload rebuilds the table, and Enter Scores then adds a new input row to it.
                scores.OpenOn(scores.Asq, rpc);
                enter.PerformClick();
                DataRow input = scores.InputScoresRow;
                // The input row must belong to the current grid table, not to the table the reload
                // replaced.
                Assert.Same(scores.GridTable, input.Table);
                Assert.Equal("NEWSCORES", input["MODE"]);
                // The input row starts from the component's NewScores values, compared as text.
                Assert.Equal(scores.NewScores["SOCIAL CUTOFF"].ToString(), input["SOCIAL CUTOFF"]);
                Assert.True(submit.Enabled);

                // Enter Scores left the COMMUNICATION cell in edit mode.
                DataGridView view = scores.Controls["grid"].Controls.OfType<DataGridView>().Single();
                // 12 is not a multiple of five, so the cell is left blank instead of storing it.
                view.EditingControl.Text = "12";
                view.EndEdit();
                Assert.Equal("", input["COMMUNICATION"].ToString());

                // Two digits move on to the next area, in the order shown; after the last, to Submit.
                UltraGrid grid = (UltraGrid)scores.Controls["grid"];
                // Re-entering edit mode restarts typing at COMMUNICATION.
                view.BeginEdit(true);
                foreach (string area in new[] { "COMMUNICATION", "GROSS MOTOR", "FINE MOTOR", "PROBLEM SOLVING", "SOCIAL" })
                {
                    Assert.Equal(area, grid.ActiveCell.Column.Key);
                    // Each two-digit entry moves the active cell on by itself, with no EndEdit, so
                    // the loop only sets text and checks which column is active.
                    view.EditingControl.Text = "45";
                }
                // After SOCIAL the focus goes to Submit, which leaves no active grid row.
                Assert.Null(grid.ActiveRow);
                Assert.Equal("45", input["SOCIAL"]);
                // FlushData must succeed once all five areas hold 45.
                Assert.True(scores.FlushData());

                // Submit's reload after "Results successfully saved".
                Assert.True(scores.Asq.LoadAsqData(rpc));
                scores.Asq.StartTx(rpc);
                scores.OpenOn(scores.Asq, rpc);
                // The saved 45 now appears in row 0, the results row.
                Assert.Equal("45", scores.GridTable.Rows[0]["COMMUNICATION"]);
                // With results saved for this visit, Enter Scores is disabled.
                Assert.False(scores.Controls["enterResultsButton"].Enabled);
            }
        }

        [Fact]
        public void ScoresCommitThroughTheTransactionAndAnOlderChildLoadsNothing()
        {
            RpcSession rpc = Rpms.NewSession();
            // AsqSession does not take the visit from the patient context on its own, so it is
            // copied across on the next line.
            AsqSession asq = new AsqSession { Patient = Found(rpc, "23456") };
            asq.Visit = asq.Patient.Visit;
            Assert.True(asq.LoadAsqData(rpc));
            // Cdob starts at 05/01/2026 for this child.
            Assert.Equal("05/01/2026", asq.Cdob);
            asq.StartTx(rpc);
            // ScoreType is 2 before any commit and 1 in the transaction started after the commit,
            // which also still holds the committed 25.
            Assert.Equal("2", asq.ScoreType);
            asq.ScoreTable.Rows[0]["SOCIAL"] = "25";
            Assert.True(asq.CommitTx(rpc));
            asq.StartTx(rpc);
            Assert.Equal("1", asq.ScoreType);
            Assert.Equal("25", asq.ScoreTable.Rows[0]["SOCIAL"]);
            // The intervention form's file name is built from the session month.
            Assert.Equal(asq.Month + " Month Intervention Form.pdf", asq.LoadInterventionFormFileName(rpc));

            // Setting gestational weeks to 40 moves Cdob from 05/01/2026 to 03/20/2026, 42 days or
            // six weeks earlier.
            Assert.True(asq.UpdateGestationalWeeks(rpc, 40));
            Assert.Equal("03/20/2026", asq.Cdob);

            // For chart 34567 the ASQ data does not load, and a panel for that session reports the
            // child as out of range.
            AsqSession outside = new AsqSession { Patient = Found(rpc, "34567") };
            Assert.False(outside.LoadAsqData(rpc));
            Assert.False(new AsqPanel { Asq = outside }.IsWithinAsqRange());
        }

        [Fact]
        public void ScoresMustBeBlankOrMultiplesOfFiveAndOnlyScoresUnderTheCutoffCount()
        {
            AsqSession asq = new AsqSession();
            // ParseValidValue trims its input and returns -1 for blank, the number itself for a
            // multiple of five including 0, and -2 otherwise: 12 is not a multiple of five, 4.5 is
            // not whole and abc is not a number.
            Assert.Equal(new[] { -1, 45, 0, -2, -2, -2 }, new[] { " ", " 45 ", "0", "12", "4.5", "abc" }.Select(asq.ParseValidValue));

            DataTable table = new DataTable();
            foreach (string area in new[] { "FINE MOTOR", "GROSS MOTOR", "PROBLEM SOLVING", "SOCIAL", "COMMUNICATION" })
            {
                table.Columns.Add(area);
                // Every area gets a cutoff of 30.50, so a valid score counts only if it is under
                // 30.5.
                table.Columns.Add(area + " CUTOFF").DefaultValue = "30.50";
            }
            DataRow row = table.Rows.Add();
            asq.ScoreTable = table;
            asq.ScoreType = "3";
            // With every score blank nothing counts.
            Assert.False(asq.HasAnyValuesBelowCutoff());
            row["SOCIAL"] = "12";
            // 12 is under the cutoff but not a valid score, so it does not count.
            Assert.False(asq.HasAnyValuesBelowCutoff());
            row["SOCIAL"] = "30";
            // 30 is valid and under 30.50, so it counts under score type 3.
            Assert.True(asq.HasAnyValuesBelowCutoff());
            asq.ScoreType = "2";
            // Under score type 2 the same row no longer counts.
            Assert.False(asq.HasAnyValuesBelowCutoff());
            asq.ScoreType = "1";
            table.Columns.Remove("SOCIAL CUTOFF");
            // Under score type 1, with a cutoff column removed, the check returns false instead of
            // failing.
            Assert.False(asq.HasAnyValuesBelowCutoff());
        }

        [Fact]
        public void FormsAreInstalledOnlyWhenBothQuestionnairesAreInTheFolder()
        {
            FormInstallation installation = new FormInstallation();
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            // A folder that does not exist gives false.
            Assert.False(installation.ScanPathForAsqFiles(folder));
            Directory.CreateDirectory(folder);
            // An age questionnaire alone is not enough, and the page-one file name must match in
            // case: the lower-case name is rejected and Page 1 Questionnaire.pdf is accepted.
            File.WriteAllText(Path.Combine(folder, "36 Month Questionnaire.pdf"), "");
            File.WriteAllText(Path.Combine(folder, "page 1 questionnaire.pdf"), "");
            Assert.False(installation.ScanPathForAsqFiles(folder));
            File.WriteAllText(Path.Combine(folder, "Page 1 Questionnaire.pdf"), "");
            Assert.True(installation.ScanPathForAsqFiles(folder));
            // The folder and its files are removed, though only when every assertion above passes.
            Directory.Delete(folder, true);
        }
    }
}
