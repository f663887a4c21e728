// Stand-in for the PersistWindowState component (namespace RestoreFormState) that DbTool's
// Upload Tool uses from an outside library that no package registry here serves. It holds only
// the members that frmUploadTool calls, written from that caller. Mono keeps the registry in the
// user's home folder.
using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;

namespace RestoreFormState
{
	/// <summary>
	/// Restores its Parent form's position, size and window state from a registry key under
	/// HKEY_CURRENT_USER when the form loads, and writes them back when the form closes.
	/// </summary>
	public class PersistWindowState : System.ComponentModel.Component
	{
		public delegate void WindowStateDelegate(object sender, RegistryKey key);

		public event WindowStateDelegate LoadStateEvent;
		public event WindowStateDelegate SaveStateEvent;

		private Form m_parent;
		private string m_regPath;
		private Rectangle m_normalBounds;
		private FormWindowState m_windowState;

		public Form Parent
		{
			get
			{
				return m_parent;
			}
			set
			{
				m_parent = value;
				m_parent.Load += new EventHandler(OnLoad);
				m_parent.Closing += new System.ComponentModel.CancelEventHandler(OnClosing);
				m_parent.Resize += new EventHandler(OnResize);
				m_parent.Move += new EventHandler(OnResize);
			}
		}

		public string RegistryPath
		{
			get
			{
				return m_regPath;
			}
			set
			{
				m_regPath = value;
			}
		}

		private void OnResize(object sender, EventArgs e)
		{
			// Only the normal bounds are kept, so a maximized form comes back to them later.
			if (m_parent.WindowState == FormWindowState.Normal)
			{
				m_normalBounds = m_parent.Bounds;
			}
			m_windowState = m_parent.WindowState;
		}

		private void OnLoad(object sender, EventArgs e)
		{
			OnResize(sender, e);
			RegistryKey key = Registry.CurrentUser.CreateSubKey(m_regPath);
			if (key.GetValue("Width") != null)
			{
				m_parent.StartPosition = FormStartPosition.Manual;
				m_parent.Bounds = new Rectangle((int)key.GetValue("Left"), (int)key.GetValue("Top"), (int)key.GetValue("Width"), (int)key.GetValue("Height"));
				m_normalBounds = m_parent.Bounds;
				// A form closed while minimized opens again as a normal window.
				FormWindowState windowState = (FormWindowState)key.GetValue("WindowState", (int)FormWindowState.Normal);
				m_parent.WindowState = windowState == FormWindowState.Minimized ? FormWindowState.Normal : windowState;
			}
			if (LoadStateEvent != null)
			{
				LoadStateEvent(this, key);
			}
			key.Close();
		}

		private void OnClosing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			RegistryKey key = Registry.CurrentUser.CreateSubKey(m_regPath);
			key.SetValue("Left", m_normalBounds.Left);
			key.SetValue("Top", m_normalBounds.Top);
			key.SetValue("Width", m_normalBounds.Width);
			key.SetValue("Height", m_normalBounds.Height);
			key.SetValue("WindowState", (int)m_windowState);
			if (SaveStateEvent != null)
			{
				SaveStateEvent(this, key);
			}
			key.Close();
		}
	}
}
