/*
 * Owns one process-wide Kestrel web host as static state behind a single lock. Start builds the
 * host from stored server settings, registers the objects the web layer resolves, and starts it.
 * Stop signals shutdown and disposes the host. UpdateSettings forwards new settings to the running
 * host's VectorPluginContext singleton. running becomes true only after a successful start, so a
 * failed Start leaves the class stopped and ready to retry.
 */
using System;
using System.Collections.Generic;

using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Seldevel.Controller;
using Seldevel.Settings;
using Seldevel.WebInterface.Services;
using Microsoft.Extensions.Configuration;
using Utils;
using Seldevel.Settings.Server;

namespace WebInterface
{
    public static class WebServerProcess
    {
		private static IWebHost webHost;
		private static bool running;
		private static int port;

		private static readonly object syncRoot = new object();

		/// <summary>
		/// true if the web instance is running.
		/// </summary>
		public static bool IsRunning { get { lock (syncRoot) { return running; } } }

		public static int Port 
		{
			get
			{
				lock (syncRoot)
				{
					return port;
				}
			}
		}

        public static void UpdateSettings(WebServerSettings settings)
        {
			lock (syncRoot)
			{
				// IsRunning takes syncRoot again; C# monitor locks are reentrant, so this does not
				// deadlock.
				if (!IsRunning)
				{
					// Settings sent while stopped are dropped. The next Start reads them from
					// storage instead.
					return;
				}
				webHost.Services.GetRequiredService<VectorPluginContext>().Update(settings);
			}
		}

		public static void Stop()
		{
			lock (syncRoot)
			{
				if (running)
				{
					// StopApplication signals registered shutdown callbacks before Dispose
					// releases the server.
					webHost.Services.GetService<IApplicationLifetime>().StopApplication();
					webHost.Dispose();
					webHost = null;

					running = false;
				}
			}
		}

		public static void Start(ServerConnection connection, SettingStorage storage, CanvasCreationDelegate canvasCreation, string argument, Action<Exception> errorHandler)
		{
			lock(syncRoot)
			{
				// At most one host may exist, so a second Start without Stop throws.
				if(running)
					throw new Exception(MenuItemFactoryPluginContext.UpdateRegistry(42));

				var webServerSettings = storage.GetServerSettings().WebServerSettings;

				// port is assigned before the host starts, so after a failed Start, Port reports
				// the attempted value.
				port = webServerSettings.Port;

				var urls = new string[1];
				urls[0] = string.Format(MenuItemFactoryPluginContext.UpdateRegistry(95), port);

				webHost = new WebHostBuilder()				
				.UseKestrel()								
				.UseContentRoot(MenuItemFactoryPluginContext.UpdateRegistry(440))
				.UseUrls(urls)
				.UseStartup<Startup>()
				.ConfigureServices(services =>
				{
					// These singletons are the only channel between caller and web layer.
					// Controllers resolve the connection, storage and callbacks from here.
					services.AddSingleton(new ErrorReporter(errorHandler));
					services.AddSingleton(new CanvasCreationHandler(canvasCreation));
					// Startup.Configure resolves this same instance for authentication and
					// UpdateSettings updates it.
					services.AddSingleton(new VectorPluginContext(webServerSettings));
					services.AddSingleton(connection);
					services.AddSingleton(storage);
					services.AddSingleton<ControlManagerPluginContext>();
					services.AddSingleton<PageLayoutPluginContext>();
				})
				.Build();
				try
				{
					webHost.Start();
				}
				catch
				{
					// On failure the partly built host is disposed and cleared, and the exception
					// is rethrown while running stays false.
					webHost.Dispose();
					webHost = null;
					throw;
				}

				var env = webHost.Services.GetService<IHostingEnvironment>();
				var applicationLifetime = webHost.Services.GetService<IApplicationLifetime>();
				Console.WriteLine(string.Format(MenuItemFactoryPluginContext.UpdateRegistry(120), env.EnvironmentName));
				Console.WriteLine(string.Format(MenuItemFactoryPluginContext.UpdateRegistry(169), env.ContentRootPath));
				var addressFeature = webHost.ServerFeatures.Get<IServerAddressesFeature>();
				// The addresses feature may be absent, in which case no addresses are printed.
				ICollection<string> addresses = addressFeature == null ? null : addressFeature.Addresses;

				if (addresses != null)
				{
					foreach (var a in addresses)
					{
						Console.WriteLine(string.Format(MenuItemFactoryPluginContext.UpdateRegistry(214), a));
					}
				}
				running = true;
			}
		}


    }

    /// <summary>
    /// Wraps the caller's error callback so it can be resolved as a singleton. Report invokes it
    /// synchronously on the calling thread.
    /// </summary>
    class ErrorReporter
    {
        private Action<Exception> handler;

        public ErrorReporter(Action<Exception> handler)
        {
            this.handler = handler;
        }

        public void Report(Exception exception)
        {
            this.handler(exception);
        }
    }

    /// <summary>
    /// Wraps the caller's canvas creation delegate so the web layer can resolve it by type.
    /// </summary>
    class CanvasCreationHandler
    {
        public readonly CanvasCreationDelegate CanvasCreation;

        public CanvasCreationHandler(CanvasCreationDelegate canvasCreation)
        {
            this.CanvasCreation = canvasCreation;
        }
    }
}
