/*
 * Holds two helpers. GuidTextConverter turns a Guid's text form into the base64 of its 16 bytes
 * and back. EmbeddedAssemblyLoader hooks AppDomain resolve events so that an assembly stored as a
 * manifest resource of the executing assembly can be loaded on demand. Its static constructor
 * hooks both events before calling Assembly.Load, so that load is served by OnAssemblyResolve.
 * Calling the empty Initialize is what forces the static constructor to run.
 */
using MiriVel.Seldevel.Model.FileTransfer;
using Microsoft.AspNetCore.Http;
using System;
using Utils;

namespace WebInterface
{
	/// <summary>
	/// Converts between a Guid's text form and its base64 form.
	/// </summary>
	public static class GuidTextConverter
	{
		/// <summary>
		/// Returns an empty string unless the text decodes to 16 bytes, because new Guid(byte[])
		/// needs exactly 16 bytes.
		/// </summary>
		public static string Decode(string text)
		{
			byte[] bytes = Convert.FromBase64String(text);
			if (bytes.Length == 16)
				return new System.Guid(bytes).ToString();

			return "";
		}

		public static string Encode(string guidText)
		{
			try
			{
				// Guid.Parse and ToByteArray produce 16 bytes, so Decode turns the result back
				// into the same Guid text.
				var guid = Guid.Parse(guidText);
				return Convert.ToBase64String(guid.ToByteArray());
			}
			catch (Exception ex)
			{
				// Any parse failure is rethrown with the offending text prepended to the message,
				// and the original kept as inner exception.
				throw new Exception(guidText + MenuItemFactoryPluginContext.UpdateRegistry(257), ex);
			}
		}
	}

	class EmbeddedAssemblyLoader
	{
		static readonly System.Reflection.Assembly interfaceAssembly;

		static EmbeddedAssemblyLoader()
		{
			// Handlers must be attached before the Load call below, or that load could not find
			// the embedded assembly.
			AppDomain.CurrentDomain.ResourceResolve += OnResourceResolve;
			AppDomain.CurrentDomain.AssemblyResolve += OnAssemblyResolve;

			System.Reflection.Assembly asm = System.Reflection.Assembly.GetExecutingAssembly();
			string asmName = GetEmbeddedAssemblyName(asm);

			interfaceAssembly = System.Reflection.Assembly.Load(asmName);
		}

		internal static void Initialize()
		{
		}

		private static System.Reflection.Assembly OnAssemblyResolve(object sender, ResolveEventArgs args)
		{
			System.Reflection.Assembly asm = System.Reflection.Assembly.GetExecutingAssembly();
			string asmName = GetEmbeddedAssemblyName(asm);
			// args.Name is a full display name, so only its leading simple name is compared.
			if (args.Name.StartsWith(asmName))
			{
				var stream = asm.GetManifestResourceStream(asmName);
				var buffer = AspectAttributePluginContext.OrderAssembly(97L, stream);

				//load web assemblies
				return System.Reflection.Assembly.Load(buffer);
			}

			// Returning null lets the runtime continue its normal failure path for other
			// assemblies.
			return null;
		}

		private static string GetEmbeddedAssemblyName(System.Reflection.Assembly assembly)
		{
			string asmName = assembly.FullName;
			int commaIndex = asmName.IndexOf(',');
			if (commaIndex >= 0)
				asmName = asmName.Substring(0, commaIndex);

			return asmName + '&';
		}

		private static System.Reflection.Assembly OnResourceResolve(object sender, ResolveEventArgs args)
		{
			// While the static constructor is still loading, interfaceAssembly is null and the
			// handler returns null. Afterwards it answers only for resource names the loaded
			// assembly contains.
			if (EmbeddedAssemblyLoader.interfaceAssembly != null)
			{
				string[] manifests = EmbeddedAssemblyLoader.interfaceAssembly.GetManifestResourceNames();
				for (int i = 0; i < manifests.Length; i++)
				{
					string key = manifests[i];

					if (key == args.Name)
					{
						return EmbeddedAssemblyLoader.interfaceAssembly;
					}
				}

				return null;
			}

			return EmbeddedAssemblyLoader.interfaceAssembly;
		}
	}
}
