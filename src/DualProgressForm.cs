/*
 * Shows upload progress in a small fixed window with a per-item text and bar above an overall text
 * and bar, driven through the progress callback interface. Each public method wraps a private Do
 * method in a delegate and runs it with Invoke. End closes the form, and the Cancel button asks
 * for confirmation before calling DoCancel on the parent form given to the constructor.
 * UploadCount only stores a number; this class never reads it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DbTool
{
	/// <summary>
	/// Progress window with two bars. Every public setter is marshalled to the UI thread with
	/// Invoke, so the upload worker can call it. Invoke needs the form's handle, so the
	/// constructor creates it before any worker can call.
	/// </summary>
	public class DualProgressForm : Form, Callback.IProgressCallback
	{
		private TextBox txtUpdateInfo;
		private TextBox txtTotalProgress;
		private ProgressBar pbrCurrentProgress;
		private ProgressBar pbrTotalProgress;
		private Button btnCancelUpload;
		private System.ComponentModel.Container components = null;
		private int iTotal;
		public frmUploadTool goParent;
		/// <summary>
		/// End only closes the form while this is true; it starts true and nothing in this class
		/// changes it.
		/// </summary>
		private bool booRequiresClose = true;

		public delegate void DelegateIncrementCurrentProgress(int iProgressIncr);
		public delegate void DelegateIncrementTotalProgress(int iProgressIncr);
		public delegate void DelegateSetCurrentMinMax(int iMin, int iMax);
		public delegate void DelegateSetCurrentText(string text);
		public delegate void DelegateSetCurrentValue(int iValue);
		public delegate void DelegateSetTitleCount(int _number, int _total);
		public delegate void DelegateSetTotalMinMax(int iMin, int iMax);
		public delegate void DelegateSetTotalText(string text);
		public delegate void DelegateSetTotalValue(int iValue);

		public DualProgressForm(frmUploadTool oParent)
		{
			InitializeComponent();
			CreateHandle();
			goParent = oParent;
			// Both bars start at 0 to 100 with value 0, so a caller can report percentages before
			// any SetCurrentMinMax or SetTotalMinMax call.
			pbrCurrentProgress.Minimum = 0;
			pbrCurrentProgress.Maximum = 100;
			pbrTotalProgress.Minimum = 0;
			pbrTotalProgress.Maximum = 100;
			pbrCurrentProgress.Value = 0;
			pbrTotalProgress.Value = 0;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		public void SetCurrentValue(int iValue)
		{
			// Invoke waits until the UI thread has run the delegate, so the worker continues only
			// after the bar is updated; an exception in the Do method, such as a value outside the
			// bar's range, is rethrown here on the worker.
			this.Invoke(new DelegateSetCurrentValue(DoSetCurrentValue), new object[] {iValue});
		}

		private void DoSetCurrentValue(int iValue)
		{
			pbrCurrentProgress.Value = iValue;
		}

		public void SetTotalValue(int iValue)
		{
			this.Invoke(new DelegateSetTotalValue(DoSetTotalValue), new object[] {iValue});
		}

		private void DoSetTotalValue(int iValue)
		{
			pbrTotalProgress.Value = iValue;
		}

		public void SetCurrentText(string sText)
		{
			this.Invoke(new DelegateSetCurrentText(DoSetCurrentText), new object[] {sText});
		}

		private void DoSetCurrentText(string sText)
		{
			txtUpdateInfo.Text = sText;
		}

		public void SetTotalText(string sText)
		{
			this.Invoke(new DelegateSetTotalText(DoSetTotalText), new object[] {sText});
		}

		private void DoSetTotalText(string sText)
		{
			txtTotalProgress.Text = sText;
		}

		public void IncrementCurrentProgress(int iProgressIncr)
		{
			this.Invoke(new DelegateIncrementCurrentProgress(DoIncrementCurrentProgress), new object[] {iProgressIncr});
		}

		private void DoIncrementCurrentProgress(int iProgressIncr)
		{
			// Increment clamps to the bar's range: at 95 of 0..100, an increment of 10 leaves the
			// bar at 100 instead of throwing as setting Value would.
			pbrCurrentProgress.Increment(iProgressIncr);
		}

		public void IncrementTotalProgress(int iProgressIncr)
		{
			this.Invoke(new DelegateIncrementTotalProgress(DoIncrementTotalProgress), new object[] {iProgressIncr});
		}

		private void DoIncrementTotalProgress(int iProgressIncr)
		{
			pbrTotalProgress.Increment(iProgressIncr);
		}

		public void SetCurrentMinMax(int iMin, int iMax)
		{
			this.Invoke(new DelegateSetCurrentMinMax(DoSetCurrentMinMax), new object[] {iMin, iMax});
		}

		private void DoSetCurrentMinMax(int iMin, int iMax)
		{
			pbrCurrentProgress.Minimum = iMin;
			pbrCurrentProgress.Maximum = iMax;
		}

		public void SetTotalMinMax(int iMin, int iMax)
		{
			this.Invoke(new DelegateSetTotalMinMax(DoSetTotalMinMax), new object[] {iMin, iMax});
		}

		private void DoSetTotalMinMax(int iMin, int iMax)
		{
			// With a range of 0..5 for five files, each IncrementTotalProgress(1) moves the total
			// bar one fifth of its width.
			pbrTotalProgress.Minimum = iMin;
			pbrTotalProgress.Maximum = iMax;
		}

		public void End()
		{
			if (booRequiresClose)
			{
				this.Invoke(new MethodInvoker(DoEnd));
			}
		}

		private void DoEnd()
		{
			Close();
		}

		public int UploadCount
		{
			get
			{
				return iTotal;
			}
			set
			{
				iTotal = value;
			}
		}

		public void SetTitleCount(int _number, int _total)
		{
			this.Invoke(new DelegateSetTitleCount(DoSetTitleCount), new object[] {_number, _total});
		}

		public void DoSetTitleCount(int _number, int _total)
		{
			// With 3 and 10 the title reads "3 of 10 uploading", replacing the initial "Uploading
			// Images".
			this.Text = _number + " of " + _total + " uploading";
		}

		private void InitializeComponent()
		{
			this.txtUpdateInfo = new TextBox();
			this.pbrCurrentProgress = new ProgressBar();
			this.txtTotalProgress = new TextBox();
			this.pbrTotalProgress = new ProgressBar();
			this.btnCancelUpload = new Button();
			this.SuspendLayout();
			// 
			// txtUpdateInfo
			// 
			this.txtUpdateInfo.BorderStyle = BorderStyle.None;
			this.txtUpdateInfo.Location = new Point(8, 8);
			this.txtUpdateInfo.Multiline = true;
			this.txtUpdateInfo.Name = "txtUpdateInfo";
			this.txtUpdateInfo.ReadOnly = true;
			this.txtUpdateInfo.Size = new Size(272, 48);
			this.txtUpdateInfo.TabIndex = 0;
			this.txtUpdateInfo.Text = "Loading info...";
			// 
			// pbrCurrentProgress
			// 
			this.pbrCurrentProgress.Location = new Point(8, 64);
			this.pbrCurrentProgress.Name = "pbrCurrentProgress";
			this.pbrCurrentProgress.Size = new Size(272, 24);
			this.pbrCurrentProgress.TabIndex = 1;
			// 
			// txtTotalProgress
			// 
			this.txtTotalProgress.BorderStyle = BorderStyle.None;
			this.txtTotalProgress.Location = new Point(8, 96);
			this.txtTotalProgress.Name = "txtTotalProgress";
			this.txtTotalProgress.ReadOnly = true;
			this.txtTotalProgress.Size = new Size(272, 13);
			this.txtTotalProgress.TabIndex = 2;
			this.txtTotalProgress.Text = "Total Progress:";
			// 
			// pbrTotalProgress
			// 
			this.pbrTotalProgress.Location = new Point(8, 120);
			this.pbrTotalProgress.Name = "pbrTotalProgress";
			this.pbrTotalProgress.Size = new Size(272, 24);
			this.pbrTotalProgress.TabIndex = 3;
			// 
			// btnCancelUpload
			// 
			this.btnCancelUpload.Location = new Point(192, 152);
			this.btnCancelUpload.Name = "btnCancelUpload";
			this.btnCancelUpload.Size = new Size(88, 23);
			this.btnCancelUpload.TabIndex = 4;
			this.btnCancelUpload.Text = "Cancel Upload";
			this.btnCancelUpload.Click += new EventHandler(this.btnCancelUpload_Click);
			// 
			// DualProgressForm
			// 
			this.AutoScaleBaseSize = new Size(5, 13);
			this.ClientSize = new Size(292, 178);
			this.Controls.AddRange(new Control[] {
				this.btnCancelUpload,
				this.pbrTotalProgress,
				this.txtTotalProgress,
				this.pbrCurrentProgress,
				this.txtUpdateInfo});
			this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DualProgressForm";
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "Uploading Images";
			this.ResumeLayout(false);
		}

		private void btnCancelUpload_Click(object sender, EventArgs e)
		{
			// No is the default button, so pressing Enter does not cancel the upload.
			DialogResult result = MessageBox.Show("Are you sure you want to cancel uploading photos?", "Cancel Upload?", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
			// Only Yes reaches the parent's DoCancel; No or closing the box does nothing.
			if (result == DialogResult.Yes)
			{
				goParent.DoCancel();
			}
		}
	}
}
