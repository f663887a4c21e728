/*
 * Keeps per-user tool settings as named values under one key in HKEY_CURRENT_USER, which the
 * constructor opens once and every property then shares. Each getter reads the registry afresh and
 * each setter writes straight through, so there is no cache or save step, and a missing value
 * reads as a fixed default. Booleans go in as text and come back by case-insensitive comparison,
 * numbers are converted with Convert.ToInt32, and the database password passes through DPAPI and
 * Base64 in both directions.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Win32;

namespace DbTool
{
	/// <summary>
	/// Reads and writes user settings in the registry.
	/// </summary>
	public class RegistryUtil
	{
        /// <summary>
        /// Registry key under HKEY_CURRENT_USER holding the settings
        /// </summary>
        public RegistryKey gkKey;

		#region ctor
        
        /// <summary>
		/// constructor
		/// </summary>
		public RegistryUtil(string sRegistryPath)
		{
            // CreateSubKey opens the key if it exists and creates it otherwise, returning it
            // writable, which the setters below need; the key stays open in gkKey for the life of
            // the object.
            gkKey = Registry.CurrentUser.CreateSubKey(sRegistryPath);
		}
		#endregion

        public string UserName
        {
            get
            {
                // A missing value reads as an empty string rather than null, so callers can use
                // the result without a null check; the same rule holds for FileBrowseDirectory,
                // DefaultSystem and DatabaseName.
                if (gkKey.GetValue("UserName") != null)
                {
                    return gkKey.GetValue("UserName").ToString();
                }
                else
                {
                    return "";
                }
            }
            set
            {
                gkKey.SetValue("UserName", value);
            }
        }

        public string FileBrowseDirectory
        {
            get
            {
                if (gkKey.GetValue("FileBrowseDirectory") != null)
                {
                    return gkKey.GetValue("FileBrowseDirectory").ToString();
                }
                else
                {
                    return "";
                }
            }
            set
            {
                gkKey.SetValue("FileBrowseDirectory", value);
            }
        }
        public bool UseFileNameAsDesc
        {
            get
            {
                bool _result = false;
                // Only text equal to "true" in any letter case yields true; a missing value, "1"
                // or "yes" all read as false.
                if (gkKey.GetValue("UseFileNameAsDesc") != null
                    && gkKey.GetValue("UseFileNameAsDesc").ToString().ToLower() == "true")
                {
                    _result = true;
                }

                return _result;
            }
            set
            {
                // A bool passed to SetValue is stored as its string form, "True" or "False", which
                // is why the getter compares text after ToLower.
                gkKey.SetValue("UseFileNameAsDesc", value);
            }
        }
        public bool PromptForDelete
        {
            get
            {
                // default 
                bool _result = true;
                // The default here runs the other way: only text equal to "false" in any case
                // turns prompting off, so a missing value or "no" both read as true. Interactive
                // follows the same rule.
                if (gkKey.GetValue("PromptForDelete") != null
                    && gkKey.GetValue("PromptForDelete").ToString().ToLower() == "false")
                {
                    _result = false;
                }

                return _result;
            }
            set
            {
                gkKey.SetValue("PromptForDelete", value);
            }
        }
        public bool Interactive
        {
            get
            {
                // default 
                bool _result = true;
                if (gkKey.GetValue("Interactive") != null
                    && gkKey.GetValue("Interactive").ToString().ToLower() == "false")
                {
                    _result = false;
                }

                return _result;
            }
            set
            {
                gkKey.SetValue("Interactive", value);
            }
        }

        public bool UseCreateDate
        {
            get
            {
                bool _result = false;
                if (gkKey.GetValue("UseCreateDate") != null
                    && gkKey.GetValue("UseCreateDate").ToString().ToLower() == "true")
                {
                    _result = true;
                }

                return _result;
            }
            set
            {
                gkKey.SetValue("UseCreateDate", value);
            }
        }
        public string DefaultSystem
        {
            get
            {
                string _result = "";
                if (gkKey.GetValue("DefaultSystem") != null)
                {
                    _result = gkKey.GetValue("DefaultSystem").ToString();
                }

                return _result;
            }
            set
            {
                gkKey.SetValue("DefaultSystem", value);
            }
        }
        public int WindowState
        {
            get
            {
                int _result = 0;
                // This property is kept under the value name "m_data", not under its own name; a
                // missing value reads as 0.
                if (gkKey.GetValue("m_data") != null)
                {
                    // An int passed to the setter is stored as a DWORD and converts back directly,
                    // but a value that holds non-numeric text makes Convert.ToInt32 throw here.
                    _result = Convert.ToInt32(gkKey.GetValue("m_data"));
                }

                return _result;
            }
            set
            {
                gkKey.SetValue("m_data", value);
            }
        }
        public int SqlTimeOut
        {
            get
            {
                // default 
                int _result = 30;
                // With nothing stored, the timeout reads as 30; once any value is written, that
                // value is returned, zero included.
                if (gkKey.GetValue("SqlTimeOut") != null)
                {
                    _result = Convert.ToInt32(gkKey.GetValue("SqlTimeOut"));
                }

                return _result;
            }
            set
            {
                gkKey.SetValue("SqlTimeOut", value);
            }
        }
        public int RetryAttempts
        {
            get
            {
                // default 
                int _result = 3;
                // As with SqlTimeOut, a missing value gives the default, here 3 attempts, and a
                // stored value replaces it outright.
                if (gkKey.GetValue("RetryAttempts") != null)
                {
                    _result = Convert.ToInt32(gkKey.GetValue("RetryAttempts"));
                }

                return _result;
            }
            set
            {
                gkKey.SetValue("RetryAttempts", value);
            }
        }
        public string DatabaseName
        {
            get
            {
                if (gkKey.GetValue("DatabaseName") != null)
                {
                    return gkKey.GetValue("DatabaseName").ToString();
                }
                else
                {
                    return "";
                }
            }
            set
            {
                gkKey.SetValue("DatabaseName", value);
            }
        }
        public bool RememberPassword
        {
            get
            {
                bool _result = false;
                if (gkKey.GetValue("RememberPassword") != null
                    && gkKey.GetValue("RememberPassword").ToString().ToLower() == "true")
                {
                    _result = true;
                }

                return _result;
            }
            set
            {
                gkKey.SetValue("RememberPassword", value);
            }
        }
        /// <summary>
        /// The password is kept encrypted for the current Windows user (DPAPI), as Base64. A value
        /// that does not decrypt, such as one stored as plain text, reads as no password.
        /// </summary>
        public string DatabasePwd
        {
            get
            {
                if (gkKey.GetValue("DatabasePwd") != null)
                {
                    try
                    {
                        // The stored text is Base64-decoded, decrypted under the current user's
                        // DPAPI scope with no extra entropy, and the bytes are read back as UTF-8,
                        // reversing the setter's steps in the opposite order.
                        return Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(gkKey.GetValue("DatabasePwd").ToString()), null, DataProtectionScope.CurrentUser));
                    }
                    catch (Exception)
                    {
                        // Bad Base64, or data that DPAPI will not decrypt, such as data protected
                        // under another Windows account, ends up here and reads as no password.
                        return "";
                    }
                }
                else
                {
                    return "";
                }
            }
            set
            {
                // The value is turned into UTF-8 bytes, encrypted for the current user, and
                // Base64-encoded so it can be stored as a string; a null value makes GetBytes
                // throw before anything is written.
                gkKey.SetValue("DatabasePwd", Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(value), null, DataProtectionScope.CurrentUser)));
            }
        }
        public bool LoginAutomatically
        {
            get
            {
                bool _result = false;
                if (gkKey.GetValue("LoginAutomatically") != null
                    && gkKey.GetValue("LoginAutomatically").ToString().ToLower() == "true")
                {
                    _result = true;
                }

                return _result;
            }
            set
            {
                gkKey.SetValue("LoginAutomatically", value);
            }
        }
    }
}
