/*
 * Wraps a titled CheckedListBox that the caller fills with Add, empties with ClearAll and reads
 * with GetSelectedGroups; OK closes it with DialogResult.OK.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace DbTool
{
	/// <summary>
	/// Dialog with a list of tickable entries. The caller keeps one instance and shows it again and
	/// again with ShowDialog, which only hides it on close, so the ticks stay between showings.
	/// </summary>
	public class SelectableList : Form
	{
		private Label lblTitle;
		private CheckedListBox lstGroups;
		private Button btnOk;
		private System.ComponentModel.Container components = null;

		public SelectableList()
		{
			InitializeComponent();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		public void Add(string sItem)
		{
			this.lstGroups.Items.Add(sItem);
		}

		public void ClearAll()
		{
			this.lstGroups.Items.Clear();
		}

		public void SetTitle(string sTitle)
		{
			this.lblTitle.Text = sTitle;
		}

		/// <summary>
		/// Gives the ToString text of each ticked entry in list order, or an empty list when
		/// nothing is ticked.
		/// </summary>
		public ArrayList GetSelectedGroups()
		{
			ArrayList selected = new ArrayList();
			foreach (object item in this.lstGroups.CheckedItems)
			{
				selected.Add(item.ToString());
			}
			return selected;
		}

		/// <summary>
		/// Lays out the dialog; CheckOnClick below lets one click tick an entry.
		/// </summary>
		private void InitializeComponent()
		{
			this.lblTitle = new Label();
			this.lstGroups = new CheckedListBox();
			this.btnOk = new Button();
			this.SuspendLayout();
			// 
			// lblTitle
			// 
			this.lblTitle.Location = new Point(8, 8);
			this.lblTitle.Name = "lblTitle";
			this.lblTitle.Size = new Size(264, 20);
			this.lblTitle.TabIndex = 0;
			this.lblTitle.TextAlign = ContentAlignment.BottomLeft;
			// 
			// lstGroups
			// 
			this.lstGroups.CheckOnClick = true;
			this.lstGroups.Location = new Point(8, 32);
			this.lstGroups.Name = "lstGroups";
			this.lstGroups.Size = new Size(264, 244);
			this.lstGroups.TabIndex = 1;
			// 
			// btnOk
			// 
			this.btnOk.DialogResult = DialogResult.OK;
			this.btnOk.Location = new Point(197, 284);
			this.btnOk.Name = "btnOk";
			this.btnOk.Size = new Size(75, 23);
			this.btnOk.TabIndex = 2;
			this.btnOk.Text = "&OK";
			// 
			// SelectableList
			// 
			this.AcceptButton = this.btnOk;
			this.AutoScaleBaseSize = new Size(5, 13);
			this.ClientSize = new Size(280, 315);
			this.Controls.AddRange(new Control[] {
				this.btnOk,
				this.lstGroups,
				this.lblTitle});
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SelectableList";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Select";
			this.ResumeLayout(false);
		}
	}
}
