/*
 * Declares the name-keyed read and write pair shared by the file, registry and no-op stores.
 */
namespace Weltera.Activation
{
    public interface IEdit
    {
        object Read(string Name);
        void Write(string Name, object data);
    }


}
