/*
 * Configures the ASP.NET Core application hosted by WebServerProcess. ConfigureServices registers
 * MVC core with an explicit list of three controllers and a file provider over this assembly's
 * embedded resources. Configure builds the request pipeline in order: an exception handler, basic
 * authentication, MVC default routing, then default and static files from the embedded provider.
 * Because authentication comes before MVC and static files, it guards both.
 */
using System;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Seldevel.Controller;
using Seldevel.Settings.Server;
using Seldevel.WebInterface.Services;
using Microsoft.Extensions.Logging;
using Utils;
using Seldevel.Settings;
using System.Reflection;
using Microsoft.Extensions.FileProviders;
using Microsoft.AspNetCore.StaticFiles;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.Diagnostics;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.ApplicationParts;
using Microsoft.AspNetCore.Mvc.Controllers;
using WebInterface;
using System.Threading.Tasks;
using Microsoft.Extensions.Primitives;
using System.Collections.Generic;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;

namespace WebInterface
{
    public class Startup : IStartup
    {
        private IHostingEnvironment environment;
		private IConfigurationRoot configuration;

        public Startup(IHostingEnvironment environment)
        {
			
			this.environment = environment;
			var builder = new ConfigurationBuilder().SetBasePath(environment.ContentRootPath);
			configuration = builder.Build();
	    }

		public IServiceProvider ConfigureServices(IServiceCollection services)
		{

			services.AddRouting()
			.AddMvcCore()
			.AddFormatterMappings()
			.AddViews()
			.AddJsonFormatters()
			.ConfigureApplicationPartManager(manager => manager.FeatureProviders.Add(new InterfaceControllerFeatureProvider()))
			.AddControllersAsServices();

			//Singletons
			services.AddSingleton<IFileProvider>(new EmbeddedFileProvider(GetType().Assembly, MenuItemFactoryPluginContext.UpdateRegistry(1)));

			// As an IStartup, the provider returned here becomes the application's service
			// provider.
			return services.BuildServiceProvider();
		}

		public void Configure(IApplicationBuilder app)
		{
			VectorPluginContext webSettings;

			var loggerFactory = app.ApplicationServices.GetRequiredService<ILoggerFactory>();

			// Registered first so it catches exceptions thrown by every later middleware. It
			// answers with status 500 and the exception message.
			app.UseExceptionHandler(new ExceptionHandlerOptions
			{
				ExceptionHandler = async context =>
				{
					try
					{
						context.Response.StatusCode = 500;
						context.Response.ContentType = MenuItemFactoryPluginContext.UpdateRegistry(2171);
						var errorFeature = context.Features.Get<IExceptionHandlerFeature>();
						if (errorFeature != null)
						{
							await context.Response.WriteAsync(string.Format(MenuItemFactoryPluginContext.UpdateRegistry(2190), errorFeature.Error.Message)).ConfigureAwait(false);
						}
					}
					catch
					{
					}
				}
			});

			// VectorPluginContext is registered by WebServerProcess.Start, so this throws if the
			// host was built any other way.
			webSettings = app.ApplicationServices.GetRequiredService<VectorPluginContext>();


			app.UseBasicAuthentication(() =>
			{                                
				// Settings is read on each request rather than captured once, so a later update of
				// this singleton applies to subsequent requests.
				var settings = webSettings.Settings;
				return (settings.Authenticate, settings.Username, settings.Password);
			});

			app.UseMvcWithDefaultRoute();

			var fileProvider = app.ApplicationServices.GetRequiredService<IFileProvider>();
			// UseDefaultFiles must precede UseStaticFiles so a directory request is rewritten to
			// its default document before being served.
			app.UseDefaultFiles(new DefaultFilesOptions { FileProvider = fileProvider });
			// ServeUnknownFileTypes serves files whose extension has no known content type instead
			// of returning 404.
			app.UseStaticFiles(new StaticFileOptions { FileProvider = fileProvider, ServeUnknownFileTypes = true });
			
		}

		private class InterfaceControllerFeatureProvider : IApplicationFeatureProvider<ControllerFeature>

		{

			public InterfaceControllerFeatureProvider()
			{
			}



			/// <summary>
			/// parts is ignored, so exactly these three controller types are exposed.
			/// </summary>
			public void PopulateFeature(IEnumerable<ApplicationPart> parts, ControllerFeature feature)

			{

				AddController<SolutionTreePluginContext>();

				AddController<AssemblyListPluginContext>();

				AddController<ToolbarTokenPluginContext>();



				void AddController<TController>() where TController : Controller

				{

					var typeInfo = typeof(TController).GetTypeInfo();

					feature.Controllers.Add(typeInfo);

				}

			}

		}
    }
}
