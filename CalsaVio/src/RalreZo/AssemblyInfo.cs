using System;

namespace RalreZo
{
    public class AssemblyInfo
    {
         /// <summary>
         /// Being a const, this value is copied into other assemblies when they are compiled.
         /// </summary>
         public const string Version = "1.0.0.0"; 
    }
}
