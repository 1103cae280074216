/*
 * Modal dialog that lists a patient's visits and the names of the components to open. The caller
 * sets Visits, Components and WcmContext before showing it. OK writes the selected visit into the
 * shared context, and Cancel leaves it unchanged.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

namespace GalvoZa.WellChildModule.AsqComponent
{
    /// <summary>
    /// Lists the patient's visits and the components that will open; OK makes the chosen visit the
    /// context's visit.
    /// </summary>
    public class SelectVisitDialog : Form
    {
        public Label infoText;
        private Label visitsLabel;
        private ListBox visitList;
        private Label componentsLabel;
        private ListBox componentList;
        private Button okButton;
        private Button cancelButton;
        private ArrayList _components;
        private PatientContext _wcmContext;
        private List<Visit> _visits;

        public SelectVisitDialog()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.infoText = new Label();
            this.visitsLabel = new Label();
            this.visitList = new ListBox();
            this.componentsLabel = new Label();
            this.componentList = new ListBox();
            this.okButton = new Button();
            this.cancelButton = new Button();
            this.SuspendLayout();
            // 
            // infoText
            // 
            this.infoText.Location = new System.Drawing.Point(12, 9);
            this.infoText.Size = new System.Drawing.Size(300, 45);
            // 
            // visitsLabel
            // 
            this.visitsLabel.Location = new System.Drawing.Point(12, 60);
            this.visitsLabel.Size = new System.Drawing.Size(300, 16);
            this.visitsLabel.Text = "Visits:";
            // 
            // visitList
            // 
            this.visitList.Location = new System.Drawing.Point(12, 78);
            this.visitList.Size = new System.Drawing.Size(300, 95);
            this.visitList.TabIndex = 0;
            // 
            // componentsLabel
            // 
            this.componentsLabel.Location = new System.Drawing.Point(12, 180);
            this.componentsLabel.Size = new System.Drawing.Size(300, 16);
            this.componentsLabel.Text = "Components:";
            // 
            // componentList
            // 
            this.componentList.Location = new System.Drawing.Point(12, 198);
            this.componentList.Size = new System.Drawing.Size(300, 56);
            this.componentList.TabIndex = 1;
            // 
            // okButton
            // 
            this.okButton.DialogResult = DialogResult.OK;
            this.okButton.Location = new System.Drawing.Point(156, 264);
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 2;
            this.okButton.Text = "OK";
            this.okButton.Click += new EventHandler(this.okButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(237, 264);
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 3;
            this.cancelButton.Text = "Cancel";
            // 
            // SelectVisitDialog
            // 
            this.AcceptButton = this.okButton;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(324, 299);
            this.Controls.Add(this.infoText);
            this.Controls.Add(this.visitsLabel);
            this.Controls.Add(this.visitList);
            this.Controls.Add(this.componentsLabel);
            this.Controls.Add(this.componentList);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Select Visit";
            this.ResumeLayout(false);
        }

        public ArrayList Components
        {
            get { return _components; }
            set
            {
                // The list is rebuilt from each item's ToString, and the value must not be null.
                _components = value;
                componentList.Items.Clear();
                foreach (object component in value)
                    componentList.Items.Add(component.ToString());
            }
        }

        public PatientContext WcmContext
        {
            get { return _wcmContext; }
            set { _wcmContext = value; }
        }

        public List<Visit> Visits
        {
            get { return _visits; }
            set
            {
                _visits = value;
                visitList.Items.Clear();
                foreach (Visit visit in value)
                    visitList.Items.Add(visit);
            }
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            // With no row selected this stores null, so HasVisit turns false. WcmContext must be
            // set before OK is pressed.
            WcmContext.Visit = (Visit)visitList.SelectedItem;
        }
    }
}
