using System;
using System.IO;

namespace WebInterface
{
    /// <summary>
    /// Would decode the hidden resources, which are not part of this project.
    /// </summary>
    static class AspectAttributePluginContext
    {
        internal static byte[] OrderAssembly(long key, Stream stream)
        {
            throw new NotSupportedException("The hidden resources are not part of this project.");
        }
    }
}
