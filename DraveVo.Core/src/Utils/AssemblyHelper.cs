using System;
using System.Reflection;

namespace DraveVo.Core.Utils
{
    /// <summary>
    /// Gets general informationa about a (core) assembly.
    /// </summary>
    public class AssemblyHelper
    {
        /// <summary>
        /// Gets version of the assembly.
        /// </summary>
        public static string Version
        {
            get
            {
                // Reads the entry assembly, i.e. the running application, not this library.
                Version version = Assembly.GetEntryAssembly().GetName().Version;
                return $"{version.Major}.{version.Minor}.{version.Build}";
            }
        }
    }
}
