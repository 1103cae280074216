/*
 * Holds one titled knowledge-base table. RefreshData fetches it through RpcSession, UpdateGrid
 * binds it to a grid, and HasChanges and SaveChanges report and send back the grid's edits. Each
 * refresh replaces the table, so UpdateGrid must be called again for the grid to show it.
 */
using System;
using System.Data;
using Infragistics.Win.UltraWinGrid;
using GalvoZa.WellChildModule.Utilities;

namespace GalvoZa.WellChildModule.KbEditor.Editors
{
    /// <summary>
    /// Edits one knowledge-base table: loads it from the server, binds it to the grid and sends
    /// the changed rows back.
    /// </summary>
    public class Editor
    {
        private string _title;
        private string _tableName;
        private DataTable _table;
        private string _dataIssueMessage = "";
        private DesktopWindow _mainWindow;

        public Editor(string aTitle, string aTableName)
        {
            _title = aTitle;
            _tableName = aTableName;
        }

        public string Title
        {
            get { return _title; }
        }

        public DesktopWindow MainWindow
        {
            get { return _mainWindow; }
            set { _mainWindow = value; }
        }

        public bool HasData
        {
            get { return _table != null; }
        }

        /// <summary>
        /// The server's error message when the table could not be loaded.
        /// </summary>
        public string DataIssueMessage
        {
            get { return _dataIssueMessage; }
        }

        public virtual void RefreshData(RpcSession aSession)
        {
            _table = aSession.TableFromRPC("VEN KB GET TABLE", _tableName, "VEN RPC");
            // On failure, RpcResult holds either the exception message or the whole reply that
            // could not be read as a table.
            _dataIssueMessage = _table == null ? aSession.RpcResult : "";
        }

        public void UpdateGrid(UltraGrid aGrid)
        {
            aGrid.DataSource = _table;
        }

        public bool HasChanges()
        {
            // GetChanges gives null when no row was added, changed or deleted.
            return _table != null && _table.GetChanges() != null;
        }

        public virtual bool SaveChanges(RpcSession aSession)
        {
            // If the send throws, AcceptChanges in RpcSession.SaveChanges is never reached, so the
            // table keeps its pending changes and false is returned.
            try
            {
                aSession.SaveChanges(_table);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
