namespace Weltera.Activation
{
    public class baseConfig
    {
        // Fields
        public const string license = "licensekey";
        public const string OpenWeb = "~";
     

    }
}
