/*
 * Holds two named string constants for use elsewhere in the program.
 */
namespace Weltera.Activation
{
    public class baseConfig
    {
        public const string license = "licensekey";
        public const string OpenWeb = "~";
     

    }
}
