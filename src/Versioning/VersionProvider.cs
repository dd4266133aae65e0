using System.Reflection;

namespace Fenvevo.Versioning
{
    public static class VersionProvider
    {
        /// <summary>
        /// The product version that the program was built with.
        /// </summary>
        public static string AssemblyInformationalVersion
        {
            get
            {
                return typeof(VersionProvider).Assembly
                    .GetCustomAttribute<AssemblyInformationalVersionAttribute>().InformationalVersion;
            }
        }
    }
}
