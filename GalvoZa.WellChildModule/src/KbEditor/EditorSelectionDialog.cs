/*
 * Lets the user pick one editor from a list. The caller sets Editors, and Editor if one should be
 * preselected, before showing the dialog. The Load handler fills the list and selects an item, and
 * the OK click copies that item back into Editor. AutoOpen reads the check box when it is asked.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using GalvoZa.WellChildModule.KbEditor.Editors;

namespace GalvoZa.WellChildModule.KbEditor
{
    /// <summary>
    /// Lists the editors by title with Editor selected; on OK, Editor is the one chosen.
    /// </summary>
    public class EditorSelectionDialog : Form
    {
        private Label editorLabel;
        private ListBox editorList;
        private CheckBox autoOpenCheck;
        private Button okButton;
        private Button cancelButton;
        private ArrayList _editors = new ArrayList();
        private Editor _editor;

        public EditorSelectionDialog()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.editorLabel = new Label();
            this.editorList = new ListBox();
            this.autoOpenCheck = new CheckBox();
            this.okButton = new Button();
            this.cancelButton = new Button();
            this.SuspendLayout();
            // 
            // editorLabel
            // 
            this.editorLabel.Location = new System.Drawing.Point(12, 9);
            this.editorLabel.Size = new System.Drawing.Size(260, 20);
            this.editorLabel.Text = "Choose the knowledge base to edit:";
            // 
            // editorList
            // 
            this.editorList.DisplayMember = "Title";
            this.editorList.Location = new System.Drawing.Point(12, 32);
            this.editorList.Size = new System.Drawing.Size(260, 95);
            this.editorList.TabIndex = 0;
            // 
            // autoOpenCheck
            // 
            this.autoOpenCheck.Location = new System.Drawing.Point(12, 133);
            this.autoOpenCheck.Size = new System.Drawing.Size(260, 20);
            this.autoOpenCheck.TabIndex = 1;
            this.autoOpenCheck.Text = "Open this editor automatically";
            // 
            // okButton
            // 
            this.okButton.DialogResult = DialogResult.OK;
            this.okButton.Location = new System.Drawing.Point(116, 162);
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 2;
            this.okButton.Text = "OK";
            this.okButton.Click += new EventHandler(this.okButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(197, 162);
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 3;
            this.cancelButton.Text = "Cancel";
            // 
            // EditorSelectionDialog
            // 
            this.AcceptButton = this.okButton;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(284, 197);
            this.Controls.Add(this.editorLabel);
            this.Controls.Add(this.editorList);
            this.Controls.Add(this.autoOpenCheck);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Select Editor";
            this.Load += new EventHandler(this.EditorSelectionDialog_Load);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Set this before the dialog is shown, because the list is filled only once, on Load.
        /// Every item must be an Editor, since the OK click casts the selection.
        /// </summary>
        public ArrayList Editors
        {
            get { return _editors; }
            set { _editors = value; }
        }

        public Editor Editor
        {
            get { return _editor; }
            set { _editor = value; }
        }

        public bool AutoOpen
        {
            get { return autoOpenCheck.Checked; }
        }

        /// <summary>
        /// Without a listed Editor, the first editor is selected.
        /// </summary>
        private void EditorSelectionDialog_Load(object sender, EventArgs e)
        {
            editorList.Items.AddRange(_editors.ToArray());
            int index = _editors.IndexOf(_editor);
            // If the list is empty, the index stays -1 and nothing is selected. Example: an Editor
            // not among 3 editors gives index -1, and item 0 is selected.
            editorList.SelectedIndex = (index < 0 && _editors.Count > 0) ? 0 : index;
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            // With nothing selected, Editor keeps whatever value the caller set.
            if (editorList.SelectedItem != null)
                _editor = (Editor)editorList.SelectedItem;
        }
    }
}
