/*
 * Implements IEdit without storage: Read returns an empty string and Write does nothing.
 */
namespace Weltera.Activation
{
    public class BaseAppSettings : IEdit
    {
        public object Read(string Name)
        {
            return "";
        }
        public void Write(string Name, object data)
        {
        }
        
    }
}
