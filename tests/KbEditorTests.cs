using System;
using System.Data;
using System.IO;
using System.Linq;
using GalvoZa.WellChildModule.KbEditor.Editors;
using GalvoZa.WellChildModule.Utilities;
using Infragistics.Win.UltraWinGrid;
using Xunit;

namespace GalvoZa.Tests
{
    public class KbEditorTests
    {
        [Fact]
        public void EachEditorLoadsItsTableIntoTheGrid()
        {
            RpcSession session = Rpms.NewSession();
            UltraGrid grid = new UltraGrid();
            Editor[] editors = { new PatientEducationTopicsEditor(), new AutismScreeningQuestionsEditor(), new DevelopmentScreeningQuestionsEditor(), new PeriodicExamsEditor() };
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
            Assert.False(editor.HasChanges());
            ((DataTable)grid.DataSource).Rows[2]["EXAM"] = "Vision and hearing";
            Assert.True(editor.HasChanges());
            Assert.True(editor.SaveChanges(session));
            Assert.False(editor.HasChanges());

            Editor reopened = new PeriodicExamsEditor();
            reopened.RefreshData(session);
            reopened.UpdateGrid(grid);
            Assert.Equal("Vision and hearing", grid.Rows[2].Cells["EXAM"].Value);
        }

        [Fact]
        public void AServerWithoutTheTableGivesItsMessageAndRefusesTheSave()
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            File.WriteAllLines(path, File.ReadAllLines(Rpms.DataFile).Where(line => !line.Contains("<KB.PERIODIC_EXAMS>")));
            RpcSession without = Rpms.NewSession(path);
            File.Delete(path);

            UltraGrid grid = new UltraGrid();
            Editor editor = new PeriodicExamsEditor();
            editor.RefreshData(Rpms.NewSession());
            editor.UpdateGrid(grid);
            ((DataTable)grid.DataSource).Rows[0]["EXAM"] = "Weight check";
            Assert.False(editor.SaveChanges(without));
            Assert.True(editor.HasChanges());

            editor.RefreshData(without);
            Assert.False(editor.HasData);
            Assert.Equal("The knowledge base has no table KB.PERIODIC_EXAMS.", editor.DataIssueMessage);
        }
    }
}
