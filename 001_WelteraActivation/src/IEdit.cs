namespace Weltera.Activation
{
    public interface IEdit
    {
        // Methods
        object Read(string Name);
        void Write(string Name, object data);
    }


}
