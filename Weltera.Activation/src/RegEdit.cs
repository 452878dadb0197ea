/*
 * Reads, writes, lists and deletes Windows registry values under LocalMachine or CurrentUser. The
 * IEdit Read and Write split a name at its last backslash into key path and value name, default
 * the path to DefaultRegKeyPath, and use LocalMachine. Each method opens a key into the shared
 * GlobalReg field, uses it and closes it, so calls on one instance share that field. Write and
 * CreateSubKey build missing keys by catching the NullReferenceException raised when a parent key
 * opens as null. Security exceptions are logged through logrotate; most other failures are
 * swallowed and give null, false or Unknown.
 */
using Microsoft.Win32;
using System;

namespace Weltera.Activation
{
    public class RegEdit : IEdit
    {
        /// <summary>
        /// Holds the key opened by the most recent call; each method closes it before returning on
        /// its normal path.
        /// </summary>
        private Microsoft.Win32.RegistryKey GlobalReg;
        /// <summary>
        /// Key path used when a Name passed to Read or Write has no backslash.
        /// </summary>
        private static string DefaultRegKeyPath = "software\\Weltera";

        /// <summary>
        /// Creates the last segment of KeyPath under its parent. If the parent is missing,
        /// OpenSubKey returns null, and the call on it throws; the handler then creates the parent
        /// recursively and retries. For example, "software\\A\\B" with no "A" first creates "A"
        /// under "software", then "B".
        /// </summary>
        private void CreateSubKey(string KeyPath, bool LocalMachine)
        {
            Microsoft.Win32.RegistryKey reg;
            if (LocalMachine)
            {
                reg = Microsoft.Win32.Registry.LocalMachine;
            }
            else
            {
                reg = Microsoft.Win32.Registry.CurrentUser;
            }
            string path = "";
            string KeyName = "";
            try
            {
                path = KeyPath.Substring(0, KeyPath.LastIndexOf('\\'));
                KeyName = KeyPath.Substring(KeyPath.LastIndexOf('\\') + 1);
                this.GlobalReg = reg.OpenSubKey(path, true);
                this.GlobalReg.CreateSubKey(KeyName).Close();
                this.GlobalReg.Close();
            }
            catch (NullReferenceException)
            {
                // An empty parent path stops the recursion.
                if (path.Length > 0)
                {
                    this.CreateSubKey(path, LocalMachine);
                }
                this.GlobalReg = reg.OpenSubKey(path, true);
                this.GlobalReg.CreateSubKey(KeyName).Close();
                this.GlobalReg.Close();
            }
            catch (System.Security.SecurityException ex)
            {
                ErrorReport(ex.Message);
            }
            catch
            {
            }
        }
        /// <summary>
        /// Returns true only when the library call completes. A key that is absent or has subkeys
        /// makes DeleteSubKey throw, and the bare catch turns that into false.
        /// </summary>
        public bool DeleteSubKey(string KeyPath, bool LocalMachine)
        {
            bool val = false;
            Microsoft.Win32.RegistryKey reg;
            if (LocalMachine)
            {
                reg = Microsoft.Win32.Registry.LocalMachine;
            }
            else
            {
                reg = Microsoft.Win32.Registry.CurrentUser;
            }
            try
            {
                reg.DeleteSubKey(KeyPath);
                val = true;
            }
            catch (NullReferenceException)
            {
                return false;
            }
            catch (System.Security.SecurityException ex)
            {
                ErrorReport(ex.Message);
            }
            catch
            {
            }
            return val;
        }
        /// <summary>
        /// False when the key is missing, and also when the value is absent, because DeleteValue
        /// throws into the bare catch.
        /// </summary>
        public bool DeleteValue(string KeyPath, string EntryName, bool LocalMachine)
        {
            bool val = false;
            Microsoft.Win32.RegistryKey reg;
            if (LocalMachine)
            {
                reg = Microsoft.Win32.Registry.LocalMachine;
            }
            else
            {
                reg = Microsoft.Win32.Registry.CurrentUser;
            }
            try
            {
                this.GlobalReg = reg.OpenSubKey(KeyPath, true);
                if (this.GlobalReg != null)
                {
                    this.GlobalReg.DeleteValue(EntryName);
                    val = true;
                    this.GlobalReg.Close();
                }
            }
            catch (NullReferenceException)
            {
                return false;
            }
            catch (System.Security.SecurityException ex)
            {
                ErrorReport(ex.Message);
            }
            catch
            {
            }
            return val;
        }
        /// <summary>
        /// Forwards the message to logrotate's file log.
        /// </summary>
        private void ErrorReport(string ex)
        {
             logrotate.catchError(ex);
        }
        /// <summary>
        /// Text after the last backslash, or the whole string when there is none.
        /// </summary>
        private string getEntryName(string data)
        {
            return data.Substring(data.LastIndexOf("\\") + 1);
        }
        /// <summary>
        /// Null when the key is missing or reading fails.
        /// </summary>
        public string[] GetNames(string KeyPath, bool LocalMachine)
        {
            string[] val = null;
            Microsoft.Win32.RegistryKey reg;
            if (LocalMachine)
            {
                reg = Microsoft.Win32.Registry.LocalMachine;
            }
            else
            {
                reg = Microsoft.Win32.Registry.CurrentUser;
            }
            try
            {
                this.GlobalReg = reg.OpenSubKey(KeyPath);
                if (this.GlobalReg != null)
                {
                    val = this.GlobalReg.GetValueNames();
                    this.GlobalReg.Close();
                }
            }
            catch (NullReferenceException)
            {
                return null;
            }
            catch (System.Security.SecurityException ex)
            {
                ErrorReport(ex.Message);
            }
            catch
            {
            }
            return val;
        }
        /// <summary>
        /// Text before the last backslash; callers check for a backslash first, because without one
        /// Substring would throw.
        /// </summary>
        private string getKeyPath(string data)
        {
            return data.Substring(0, data.LastIndexOf("\\"));
        }
        /// <summary>
        /// For example, "software\\App\\Path" reads value "Path" from key "software\\App", while a
        /// plain "Path" reads from DefaultRegKeyPath, both under LocalMachine.
        /// </summary>
        public object Read(string Name)
        {
            string KeyPath = DefaultRegKeyPath;
            if (Name.Contains("\\"))
            {
                KeyPath = getKeyPath(Name);
                Name = getEntryName(Name);
            }
            return Read(KeyPath, Name, true);
        }
        /// <summary>
        /// Null when the key is missing or the value name is absent.
        /// </summary>
        public object Read(string KeyPath, string EntryName, bool LocalMachine)
        {
            object val = null;
            Microsoft.Win32.RegistryKey reg;
            if (LocalMachine)
            {
                reg = Microsoft.Win32.Registry.LocalMachine;
            }
            else
            {
                reg = Microsoft.Win32.Registry.CurrentUser;
            }
            try
            {
                this.GlobalReg = reg.OpenSubKey(KeyPath);
                if (this.GlobalReg != null)
                {
                    val = this.GlobalReg.GetValue(EntryName);
                    this.GlobalReg.Close();
                }
            }
            catch (NullReferenceException)
            {
                return null;
            }
            catch (System.Security.SecurityException ex)
            {
                ErrorReport(ex.Message);
            }
            catch
            {
            }
            return val;
        }
        /// <summary>
        /// Unknown when the key is missing or the value is absent; GetValueKind throws for an
        /// absent name, and the bare catch closes the key.
        /// </summary>
        public RegistryValueKind RegValueKind(string KeyPath, string EntryName, bool LocalMachine)
        {
            Microsoft.Win32.RegistryKey reg;
            Microsoft.Win32.RegistryValueKind val = RegistryValueKind.Unknown;
            if (LocalMachine)
            {
                reg = Microsoft.Win32.Registry.LocalMachine;
            }
            else
            {
                reg = Microsoft.Win32.Registry.CurrentUser;
            }
            try
            {
                this.GlobalReg = reg.OpenSubKey(KeyPath);
                if (this.GlobalReg != null)
                {
                    val = this.GlobalReg.GetValueKind(EntryName);
                    this.GlobalReg.Close();
                }
            }
            catch (NullReferenceException)
            {
            }
            catch (System.Security.SecurityException ex)
            {
                ErrorReport(ex.Message);
            }
            catch
            {
                if (this.GlobalReg != null)
                {
                    this.GlobalReg.Close();
                }
            }
            return val;
        }
        /// <summary>
        /// Splits the name exactly as Read does and always writes under LocalMachine.
        /// </summary>
        public void Write(string Name, object data)
        {
            string KeyPath = DefaultRegKeyPath;
            if (Name.Contains("\\"))
            {
                KeyPath = getKeyPath(Name);
                Name = getEntryName(Name);
            }
            this.Write(KeyPath, Name, data, true);
        }
        /// <summary>
        /// Sets the value on the key if it exists. Otherwise it opens the parent and creates the
        /// last segment. If the parent is missing too, the NullReferenceException handler builds
        /// the chain with CreateSubKey and retries.
        /// </summary>
        public void Write(string KeyPath, string EntryName, object data, bool LocalMachine)
        {
            // A trailing backslash is dropped so that path and KeyName split on the real last
            // separator.
            if (KeyPath.LastIndexOf('\\') == KeyPath.Length - 1)
            {
                KeyPath = KeyPath.Substring(0, KeyPath.Length - 1);
            }
            Microsoft.Win32.RegistryKey reg;
            // For example, "software\\App\\Sub" gives path "software\\App" and KeyName "Sub";
            // "Tool" gives an empty path (Math.Max turns -1 into 0) and KeyName "Tool".
            string path = KeyPath.Substring(0, Math.Max(KeyPath.LastIndexOf('\\'), 0));
            string KeyName = KeyPath.Substring(KeyPath.LastIndexOf('\\') + 1);
            if (LocalMachine)
            {
                reg = Microsoft.Win32.Registry.LocalMachine;
            }
            else
            {
                reg = Microsoft.Win32.Registry.CurrentUser;
            }
            try
            {
                this.GlobalReg = reg.OpenSubKey(KeyPath, true);
                if (this.GlobalReg != null)
                {
                    this.GlobalReg.SetValue(EntryName, data);
                    this.GlobalReg.Close();
                }
                else
                {
                    this.GlobalReg = reg.OpenSubKey(path, true);
                    using (Microsoft.Win32.RegistryKey sub = this.GlobalReg.CreateSubKey(KeyName)) sub.SetValue(EntryName, data);
                    this.GlobalReg.Close();
                }
            }
            catch (NullReferenceException)
            {
                // Skips creating a parent when there is none to create.
                if (path.Length > 0)
                {
                    this.CreateSubKey(path, LocalMachine);
                }
                this.GlobalReg = reg.OpenSubKey(path, true);
                using (Microsoft.Win32.RegistryKey sub = this.GlobalReg.CreateSubKey(KeyName)) sub.SetValue(EntryName, data);
                this.GlobalReg.Close();
            }
            catch (System.Security.SecurityException er1)
            {
                ErrorReport(er1.Message);
            }
            catch (Exception er2)
            {
                ErrorReport(er2.Message);
            }
        }
    }
}
