/*
 * Adds HTTP Basic authentication to the ASP.NET Core pipeline. The extension creates one
 * middleware instance and registers its Invoke method. On each request, Invoke asks a callback
 * whether authentication is on and which user and password to expect. When it is on, the
 * Authorization header's base64 payload is decoded and compared. A missing header, wrong prefix or
 * mismatch ends the request with 401.
 */
using System;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Primitives;
using System.Threading.Tasks;
using WebInterface;

namespace WebInterface
{
	static class BasicAuthExtensions
	{
		public static void UseBasicAuthentication(this IApplicationBuilder app, Func<(bool, string, string)> credentials)
		{
			// A single instance serves every request, so its only state is the credentials
			// callback.
			var mid = new BasicAuthMiddleware(credentials);
			app.Use(mid.Invoke);
		}
	}

	/// <summary>
	/// Just plain text basic http auth.
	/// </summary>
	class BasicAuthMiddleware
	{
		private readonly Func<(bool, string, string)> credentials;

		public BasicAuthMiddleware(Func<(bool, string, string)> credentials)
		{
			this.credentials = credentials;
		}

		static readonly System.Text.Encoding encoding = System.Text.Encoding.GetEncoding(MenuItemFactoryPluginContext.UpdateRegistry(427));

		public Task Invoke(HttpContext context, Func<Task> next)
		{
			// The callback runs on every request, so changed settings apply without rebuilding the
			// pipeline.
			var (authenticate, username, password) = credentials();
			if (!authenticate)
			{
				return next();
			}

			string authorization = context.Request.Headers[MenuItemFactoryPluginContext.UpdateRegistry(308)];


			if (authorization != null)
			{
				if (authorization.StartsWith(MenuItemFactoryPluginContext.UpdateRegistry(335), StringComparison.OrdinalIgnoreCase))
				{
					var passEnc = authorization.Substring(MenuItemFactoryPluginContext.UpdateRegistry(346).Length).Trim();					

					string authSecret = encoding.GetString(Convert.FromBase64String(passEnc));

					// IndexOf finds the first colon, so the password may itself contain colons:
					// "ann:a:b" yields user "ann" and password "a:b".
					int i = authSecret.IndexOf(':');
					string u = authSecret.Substring(0, i);
					string p = authSecret.Substring(i + 1);

					if (u == username)
					{
						if (p == password)
						{
							return next();
						}
					}
				}
			}

			// The request ends here because next is never called.
			context.Response.StatusCode = 401;
			context.Response.Headers[MenuItemFactoryPluginContext.UpdateRegistry(359)] = MenuItemFactoryPluginContext.UpdateRegistry(392);
			return Task.FromResult(false);
		}
	}
}
