using System.IO;
using System.Text;

namespace Weltera.Activation
{
    public class FileEdit : IEdit
    {
        public object Read(string Name)
        {
            string Data = "";
            try
            {
                Data = System.IO.File.ReadAllText(Name,Encoding.UTF8);
            }
            catch { }
            return Data ;
        }
        public void Write(string Name, object data)
        {
            try
            {
                System.IO.File.WriteAllText(Name, data.ToString(),Encoding.UTF8);
            }
            catch { }

        }
    }
}
