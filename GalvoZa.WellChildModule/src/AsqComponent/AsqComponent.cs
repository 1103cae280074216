/*
 * Shows an ASQ panel in an MDI child window for the patient in Context. A caller sets Context,
 * then calls OpenOn. OpenOn closes any earlier child window, stores the RPC session, builds a new
 * panel, loads data through RefreshAll, and only then wraps the panel in a child form under the
 * given parent.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using GalvoZa.WellChildModule.Utilities;

namespace GalvoZa.WellChildModule.AsqComponent
{
    public class AsqComponent
    {
        private AsqPanel _panel;
        private AsqSession _asq;
        private RpcSession _rpc;
        private PatientContext _context;
        private string _label = "";
        private Form _mdiPanel;

        public AsqComponent()
        {
            Label = "Ages & Stages Questonaire (ASQ)";	
        }

        public AsqPanel Panel
        {
            get { return _panel; }
            set { _panel = value; }
        }

        public AsqSession Asq
        {
            get { return _asq; }
            set { _asq = value; }
        }

        public string Label
        {
            get { return _label; }
            set { _label = value; }
        }

        public override string ToString()
        {
            return Label;
        }

        public void RefreshAll()
        {
            AsqSession session = new AsqSession();
            session.Patient = Context;
            // Context must be set before this runs, or reading Visit throws a
            // NullReferenceException.
            session.Visit = Context.Visit;
            if (session.LoadAsqData(Rpc))
            {
                // The transaction starts only after a successful load, and before the panel
                // receives the session.
                session.StartTx(Rpc);
                _panel.Asq = session;
                _panel.OpenOn(this);
            }
            else
            {
                MessageBox.Show("This patient is not eligible for ASQ testing!  Request Canceled");
                // The exception leaves OpenOn before AddPanel, so no window is shown for an
                // ineligible patient.
                throw new Exception("Request Canceled");
            }
        }

        public RpcSession Rpc
        {
            get { return _rpc; }
            set { _rpc = value; }
        }

        public void OpenOn(RpcSession aSession, Form aParentForm)
        {
            // Closing the previous child first keeps at most one ASQ window per component.
            if (MdiPanel != null)
            {
                MdiPanel.Close();
                MdiPanel = null;
            }

            Rpc = aSession;

            Panel = new AsqPanel();

            // RefreshAll reads Rpc, so the session must be assigned before this call.
            RefreshAll();
            AddPanel(Panel, aParentForm);
        }

        public PatientContext Context
        {
            get { return _context; }
            set { _context = value; }
        }

        public Form MdiPanel
        {
            get { return _mdiPanel; }
            set { _mdiPanel = value; }
        }

        protected void AddPanel(AsqPanel aPanel, Form aParentForm)
        {
            aPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            aPanel.Location = new System.Drawing.Point(0, 0);
            // With Fill docking, the form's layout replaces this size.
            aPanel.Size = new System.Drawing.Size(480, 261);
            aPanel.TabIndex = 0;
            aPanel.Visible = true;

            MdiPanel = new Form();
            MdiPanel.Text = Label;
            MdiPanel.Controls.Add(aPanel);
            MdiPanel.MdiParent = aParentForm;
            MdiPanel.Show();
        }
    }
}
