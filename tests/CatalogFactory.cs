/*
 * Hosts the web catalog in memory for the xUnit classes; each class gets one instance that its
 * tests share. A fresh temporary directory serves as the web root and holds the SQLite file, so
 * every class starts with an empty database and image folder. Db and Add reach the database
 * through their own scopes, while Client, SignedIn and Login drive the HTTP side.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using web_catalog.Context;
using web_catalog.Models;

namespace web_catalog.Tests
{
    /// <summary>
    /// The web catalog on a temporary SQLite file and web root; PasswordHash is the hash that
    /// the Password creator printed.
    /// </summary>
    public class CatalogFactory : WebApplicationFactory<Program>
    {
        /// <summary>
        /// Created when the factory is constructed, before the host starts, so ConfigureWebHost can
        /// point both settings at it.
        /// </summary>
        public readonly string WebRoot = Directory.CreateTempSubdirectory("catalog").FullName;

        protected override void ConfigureWebHost(IWebHostBuilder builder)
        {
            builder.UseSetting("ConnectionStrings:DefaultConnection", "Data Source=" + Path.Combine(WebRoot, "catalog.db"));
            builder.UseSetting("PasswordHash", PasswordCreator.Hash);
            builder.UseWebRoot(WebRoot);
        }

        protected override void Dispose(bool disposing)
        {
            // The host is shut down before its directory, database file included, is deleted.
            base.Dispose(disposing);
            if (Directory.Exists(WebRoot))
            {
                Directory.Delete(WebRoot, true);
            }
        }

        /// <summary>
        /// Each call gets its own scope and context. SaveChanges runs even after a read, so changes
        /// made by the action are stored before the result is returned.
        /// </summary>
        public T Db<T>(Func<DBContext, T> action)
        {
            using (IServiceScope scope = Services.CreateScope())
            {
                DBContext context = scope.ServiceProvider.GetRequiredService<DBContext>();
                T result = action(context);
                context.SaveChanges();
                return result;
            }
        }

        public T Add<T>(T entity) where T : class
        {
            // SaveChanges writes the whole object graph and fills generated keys back into the
            // given objects, so callers can read Id and foreign keys from them afterwards.
            return Db(context => context.Add(entity).Entity);
        }

        public static Product NewProduct(string name, Category category = null)
        {
            // Each product gets its own new brand Nova and, unless a category is passed, its own
            // category. The prices 100 and 80 are the values the page tests expect.
            return new Product
            {
                Name = name,
                Brand = new Brand { Name = "Nova" },
                Category = category ?? new Category { Name = "Category " + name },
                Price = 100,
                SalePrice = 80,
                IsActive = true
            };
        }

        public HttpClient Client()
        {
            // Redirects are not followed, so tests can read 302 responses and their Location
            // header. The client keeps cookies between calls.
            return CreateClient(new WebApplicationFactoryClientOptions { AllowAutoRedirect = false });
        }

        public async Task<HttpClient> SignedIn()
        {
            HttpClient client = Client();
            await Login(client, PasswordCreator.Pass);
            return client;
        }

        /// <summary>
        /// Posts the login form with its antiforgery token.
        /// </summary>
        public static async Task<HttpResponseMessage> Login(HttpClient client, string password, string query = "")
        {
            // The GET comes first so the token and its antiforgery cookie belong to this client.
            // The query argument lets a test pass ReturnUrl on the POST.
            return await client.PostAsync("/Account/Login" + query, new FormUrlEncodedContent(new Dictionary<string, string>
            {
                ["password"] = password,
                ["__RequestVerificationToken"] = Token(await client.GetStringAsync("/Account/Login"))
            }));
        }

        public static string Token(string html)
        {
            // Returns an empty string when the page has no such hidden field.
            return Regex.Match(html, "name=\"__RequestVerificationToken\" type=\"hidden\" value=\"([^\"]+)\"").Groups[1].Value;
        }

        public static async Task<string> Html(HttpResponseMessage response)
        {
            // Razor encodes characters such as Cyrillic letters as entities; decoding lets tests
            // match plain text.
            return WebUtility.HtmlDecode(await response.Content.ReadAsStringAsync());
        }
    }
}
