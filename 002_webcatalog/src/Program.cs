/*
 * Builds and starts the web catalog. It registers the SQLite-backed DBContext, MVC controllers
 * with views and cookie authentication, creates the schema if it is missing, then runs the request
 * pipeline. The connection string and password hash come from configuration, which the test
 * factory overrides.
 */
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.AspNetCore.Builder;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using web_catalog.Context;

namespace web_catalog
{
    public class Program
    {
        public static void Main(string[] args)
        {
            WebApplicationBuilder builder = WebApplication.CreateBuilder(args);
            builder.Services.AddDbContext<DBContext>(options =>
                options.UseSqlite(builder.Configuration.GetConnectionString("DefaultConnection")));
            builder.Services.AddControllersWithViews();
            // Staff sign in at the cookie default /Account/Login.
            builder.Services.AddAuthentication(CookieAuthenticationDefaults.AuthenticationScheme).AddCookie();
            builder.Services.AddAuthorization();

            WebApplication app = builder.Build();
            using (IServiceScope scope = app.Services.CreateScope())
            {
                // EnsureCreated builds the tables from the model when the database is absent and
                // leaves an existing one unchanged. The scope is needed because DBContext is a
                // scoped service.
                scope.ServiceProvider.GetRequiredService<DBContext>().Database.EnsureCreated();
            }

            app.UseStaticFiles();
            // Authentication and authorization come after routing so they can see the chosen
            // endpoint's [Authorize] attribute.
            app.UseRouting();
            app.UseAuthentication();
            app.UseAuthorization();
            // Attribute routes are mapped alongside this conventional route for the areas.
            app.MapControllerRoute("areas", "{area:exists}/{controller=Home}/{action=Index}/{id?}");
            app.Run();
        }
    }
}
