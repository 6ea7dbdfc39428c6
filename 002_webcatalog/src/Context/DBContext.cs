/*
 * Maps the catalog's model classes to tables through Entity Framework Core. Its options, including
 * the SQLite connection, come from the registration in Program.
 */
using Microsoft.EntityFrameworkCore;
using web_catalog.Models;

namespace web_catalog.Context
{
    public class DBContext : DbContext
    {
        public DBContext(DbContextOptions<DBContext> options) : base(options)
        {
        }

        public DbSet<Brand> Brands { get; set; }
        public DbSet<Category> Categories { get; set; }
        public DbSet<Image> Images { get; set; }
        /// <summary>
        /// Badge has no set of its own; EF Core adds it to the model through the Product.Badge
        /// navigation.
        /// </summary>
        public DbSet<Product> Products { get; set; }
        public DbSet<ProductSpec> ProductSpecs { get; set; }
        /// <summary>
        /// Availability rows are exposed under the name ProductAvailability, which queries must
        /// use.
        /// </summary>
        public DbSet<Availability> ProductAvailability { get; set; }
        public DbSet<Region> Regions { get; set; }
        public DbSet<RegionAddress> RegionAddresses { get; set; }
        public DbSet<RegionPhone> RegionPhones { get; set; }
        public DbSet<RegionMail> RegionMails { get; set; }
        public DbSet<Spec> Specs { get; set; }
        public DbSet<SpecGroup> SpecGroups { get; set; }
        public DbSet<SystemSetting> SystemSettings { get; set; }
    }
}
