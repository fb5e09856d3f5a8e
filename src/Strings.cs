/*
 * Supplies the program's strings from one byte block. The static constructor loads an embedded
 * resource, whose name is a Base64 string decoded at runtime, and passes it through
 * AspectAttributePluginContext.OrderAssembly. UpdateRegistry then reads a length-prefixed UTF-16
 * string at a given offset.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;

namespace WebInterface
{
    class MenuItemFactoryPluginContext
    {
        internal static readonly byte[] data;
        static MenuItemFactoryPluginContext()
        {
            if (data == null)
            {
                string resourceName = "V2ViSW50ZXJmYWNlJA==";
                byte[] nameBytes = System.Convert.FromBase64String(resourceName);
                resourceName = System.Text.Encoding.UTF8.GetString(nameBytes, 0, nameBytes.Length);
                Stream resourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName);
                data = AspectAttributePluginContext.OrderAssembly((long)97, resourceStream);
            }
        }

        /// <summary>
        /// The offset points at a length prefix. A top bit of 0 means one byte holds the length.
        /// Top bits 10 mean two bytes with the top bit cleared, and 11 means four bytes with both
        /// top bits cleared. For example, 0x81 0x04 gives (1 &lt;&lt; 8) | 4 = 260 bytes, which is
        /// 130 UTF-16 characters.
        /// </summary>
        internal static string UpdateRegistry(int index)
        {
            int length = 0;
            if ((MenuItemFactoryPluginContext.data[index] & 128) == 0)
            {
                length = MenuItemFactoryPluginContext.data[index];
                index++;
            }
            else
            if ((MenuItemFactoryPluginContext.data[index] & 64) == 0)
            {
                length = (MenuItemFactoryPluginContext.data[index] & -129) << 8;
                length |= MenuItemFactoryPluginContext.data[index + 1];
                index += 2;
            }
            else
            {
                length = (MenuItemFactoryPluginContext.data[index] & -193) << 24;
                length |= MenuItemFactoryPluginContext.data[index + 1] << 16;
                length |= MenuItemFactoryPluginContext.data[index + 2] << 8;
                length |= MenuItemFactoryPluginContext.data[index + 3];
                index += 4;
            }
            // A zero length yields the empty string without reading further.
            if (length < 1)
            {
                return string.Empty;
            }

            string text = System.Text.Encoding.Unicode.GetString(MenuItemFactoryPluginContext.data,
                index, length);
            // Interning returns one shared instance for equal text across calls.
            return string.Intern(text);
        }
    }
}
