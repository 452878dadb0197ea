/*
 * Implements IEdit over files, treating Name as a file path and reading or writing the whole
 * contents as UTF-8 text.
 */
using System.IO;
using System.Text;

namespace Weltera.Activation
{
    public class FileEdit : IEdit
    {
        public object Read(string Name)
        {
            string data = "";
            try
            {
                // Any read failure, such as a missing file, leaves the result as an empty string.
                data = File.ReadAllText(Name,Encoding.UTF8);
            }
            catch { }
            return data;
        }
        public void Write(string Name, object data)
        {
            try
            {
                // Overwrites the whole file with data.ToString(); write failures are ignored.
                File.WriteAllText(Name, data.ToString(),Encoding.UTF8);
            }
            catch { }

        }
    }
}
