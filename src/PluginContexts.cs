using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using CoreLib;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Primitives;
using Newtonsoft.Json.Linq;
using Seldevel.Controller;
using Seldevel.Model;

namespace WebInterface
{
    static class ConfigSetPluginContext
    {
        internal static bool UpdateRegistry(string a, string b) { return string.Equals(a, b); }
    }

    static class BitmapConverterPluginContext
    {
        internal static JToken UpdateRegistry(string value) { return value; }
    }

    static class ImageCollectionPluginContext
    {
        internal static JToken UpdateRegistry(float value) { return value; }
    }

    static class TemplateManagerPluginContext
    {
        internal static JToken UpdateRegistry(bool value) { return value; }
    }

    static class DeploymentManagerPluginContext
    {
        internal static JToken UpdateRegistry(int value) { return value; }
    }

    static class DiskScopePluginContext
    {
        internal static JToken UpdateRegistry(long value) { return value; }
    }

    // Each gives the column as one kind of column definition, null when it is another kind.
    static class AssemblyLayoutPluginContext
    {
        internal static TextColumn UpdateRegistry(QueueScope column) { return column as TextColumn; }
    }

    static class DeploymentDesignerPluginContext
    {
        internal static NumberColumn UpdateRegistry(QueueScope column) { return column as NumberColumn; }
    }

    static class SelectionStreamPluginContext
    {
        internal static PercentColumn UpdateRegistry(QueueScope column) { return column as PercentColumn; }
    }

    static class PluginEventArgsPluginContext
    {
        internal static TimeColumn UpdateRegistry(QueueScope column) { return column as TimeColumn; }
    }

    static class GroupHelperPluginContext
    {
        internal static GraphColumn UpdateRegistry(QueueScope column) { return column as GraphColumn; }
    }

    static class ToolboxTokenPluginContext
    {
        internal static ImageColumn UpdateRegistry(QueueScope column) { return column as ImageColumn; }
    }

    static class AssemblyManagerPluginContext
    {
        internal static string UpdateRegistry(string a, string b) { return a + b; }
    }

    static class PluginTypePluginContext
    {
        internal static string UpdateRegistry(string text, char c) { return text + c; }
    }

    static class CommandLayoutPluginContext
    {
        internal static string ResolveResource(string uniqueID) { return uniqueID; }
    }

    static class NetworkOptionsPluginContext
    {
        internal static readonly string nextName = string.Empty;
    }

    static class PcitureResolverPluginContext
    {
        internal static readonly IWebHost nextName = null;
    }

    static class NodeFactoryPluginContext
    {
        internal static readonly ICollection<string> nextName = null;
    }

    static class DockingPaneQueuePluginContext
    {
        internal static int UpdateRegistry(string[] array) { return array.Length; }
    }

    static class LineSitePluginContext
    {
        internal static int UpdateRegistry(byte[] array) { return array.Length; }
    }

    static class RegistryTokenPluginContext
    {
        internal static string UpdateRegistry(StringValues values) { return values; }
    }

    static class XmlFileSerializerPluginContext
    {
        internal static StringValues UpdateRegistry(string value) { return value; }
    }

    static class WindowEventArgsPluginContext
    {
        internal static bool UpdateRegistry(IPAddress address) { return address == null; }
    }

    static class XmlFileScopePluginContext
    {
        internal static string[] UpdateRegistry(int n) { return new string[n]; }
    }

    static class StoreTypePluginContext
    {
        internal static WindowHelper UpdateRegistry(object value) { return (WindowHelper)value; }
    }

    static class ServerContextPluginContext
    {
        internal static PartitionEditor UpdateRegistry(object server) { return (PartitionEditor)server; }
    }

    static class ResourceResolverPluginContext
    {
        internal static TraceConfiguration UpdateRegistry(IBaseConfiguration configuration) { return (TraceConfiguration)configuration; }
    }

    /// <summary>
    /// The text form of a Guid's 16 bytes, base64.
    /// </summary>
    static class AspectSitePluginContext
    {
        internal static string UpdateRegistry(byte[] bytes) { return Convert.ToBase64String(bytes); }

        internal static byte[] ResolveResource(string text) { return Convert.FromBase64String(text); }
    }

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
