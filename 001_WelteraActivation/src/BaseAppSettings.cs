namespace Weltera.Activation
{
    public class BaseAppSettings : IEdit
    {
        public object Read(string Name)
        {
            string val = "";
            return val;
        }
        public void Write(string Name, object data)
        {
        }
        
    }
}
