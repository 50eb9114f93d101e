/*
 * Shows a modal list of strings and reports which one the user picked. ShowSelectionDialog fills
 * the list, blocks until the form closes, and returns the result recorded by the button handlers.
 * The chosen text is read afterwards from the static SelectedValue.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using log4net;
using System.Reflection;

namespace LandeLio
{
    public class SessionSelection : Form
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Static so the choice can still be read after the form is disposed. It keeps its last
        /// value when a later dialog is cancelled.
        /// </summary>
        private static string selectedValue;
        /// <summary>
        /// Stays DialogResult.None if the form is closed some other way than with the two buttons.
        /// </summary>
        private DialogResult returnValue;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.ListBox lstBoxSelection;

        public SessionSelection()
        {
            InitializeComponent();
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            // With nothing selected, Ok (or Enter, through AcceptButton) does nothing and the
            // dialog stays open.
            if(lstBoxSelection.SelectedItem != null)
            {
                log.Debug("Closing Selection Dialog After Selection");
                returnValue = DialogResult.OK;
                selectedValue = lstBoxSelection.SelectedItem.ToString();
                this.Close();
            }
        }

        public static string SelectedValue
        {
            get
            {
                return selectedValue;
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            returnValue = DialogResult.Cancel;
            this.Close();
            log.Debug("Closing Selection Dialog After Cancel");
        }

        public static DialogResult ShowSelectionDialog(IWin32Window owner,
            string[] selection)
        {
            using (SessionSelection sessions = new SessionSelection())
            {
                sessions.lstBoxSelection.Items.AddRange(selection);
                // ShowDialog blocks until the dialog closes. The form is disposed when it returns.
                sessions.ShowDialog(owner);
                // Returns the field set by the handlers rather than the result of ShowDialog.
                return sessions.returnValue;
            }

        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.lstBoxSelection = new System.Windows.Forms.ListBox();
            this.SuspendLayout();
            // 
            // btnOk
            // 
            this.btnOk.Location = new System.Drawing.Point(13, 307);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(86, 23);
            this.btnOk.TabIndex = 0;
            this.btnOk.Text = "&Ok";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(186, 307);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(86, 23);
            this.btnCancel.TabIndex = 1;
            this.btnCancel.Text = "&Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // lstBoxSelection
            // 
            this.lstBoxSelection.FormattingEnabled = true;
            this.lstBoxSelection.Location = new System.Drawing.Point(13, 13);
            this.lstBoxSelection.Name = "lstBoxSelection";
            this.lstBoxSelection.Size = new System.Drawing.Size(259, 277);
            this.lstBoxSelection.TabIndex = 2;
            // 
            // SessionSelection
            // 
            this.AcceptButton = this.btnOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(284, 342);
            this.Controls.Add(this.lstBoxSelection);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "SessionSelection";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Select Host Session";
            this.ResumeLayout(false);
        }
    }
}
