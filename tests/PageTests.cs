/*
 * Checks the public pages with an anonymous client, reading the decoded HTML as text. It covers
 * the product list by category, the sale list, the product page with its details and view counter,
 * and the category menu. The tests share one database, so each builds its own products and
 * categories and asserts on their names and ids.
 */
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Xunit;
using web_catalog.Models;

namespace web_catalog.Tests
{
    public class PageTests : IClassFixture<CatalogFactory>
    {
        private readonly CatalogFactory _factory;

        public PageTests(CatalogFactory factory)
        {
            _factory = factory;
        }

        private async Task<string> Page(string url)
        {
            // Each page uses a new client that never signs in, so these pages must be reachable
            // without the cookie.
            return await CatalogFactory.Html(await _factory.Client().GetAsync(url));
        }

        [Fact]
        public async Task ProductList_ShowsActiveProductsAndSubcategories()
        {
            // Several products below share this category object; after the first Add it carries
            // its generated Id.
            Category category = new Category { Name = "Tools" };
            Product active = CatalogFactory.NewProduct("Hammer", category);
            // The main image is listed second, yet the page must use front.png.
            active.Images = new() { new Image { Path = "side.png" }, new Image { Path = "front.png", IsMain = true } };
            _factory.Add(active);
            // Saw is linked by keys and keeps IsActive false, its default, so it must not be
            // listed.
            _factory.Add(new Product { Name = "Saw", BrandId = active.BrandId, CategoryId = category.Id });
            // Drill sits in an active subcategory of Tools. The Tools page names that subcategory
            // but not the product, while the all-products page shows it.
            _factory.Add(CatalogFactory.NewProduct("Drill", new Category { Name = "Power tools", ParentId = category.Id }));
            // Old tools holds only an inactive product, and the Tools page must not name it.
            Product hidden = CatalogFactory.NewProduct("Old", new Category { Name = "Old tools", ParentId = category.Id });
            hidden.IsActive = false;
            _factory.Add(hidden);

            string page = await Page($"/products?categoryId={category.Id}");

            Assert.Contains("<h1>Tools</h1>", page);
            Assert.Contains("Power tools", page);
            Assert.DoesNotContain("Old tools", page);
            Assert.Contains($"<a href=\"/Product/{active.Id}\">Nova Hammer</a>", page);
            Assert.Contains($"/images/product/{active.Id}/front.png", page);
            Assert.DoesNotContain("Saw", page);
            Assert.DoesNotContain("Drill", page);

            string all = await Page("/products");
            // Without categoryId the page shows the all-products heading and active products from
            // every category.
            Assert.Contains("<h1>Все товары</h1>", all);
            Assert.Contains("Nova Drill", all);
            Assert.DoesNotContain("Nova Old", all);
        }

        [Fact]
        public async Task Sales_ShowsOnlyProductsOnSale()
        {
            Product sale = CatalogFactory.NewProduct("Bargain");
            // Only this product sets IsOnSale, and its sale price of 80 from NewProduct is
            // expected on the page.
            sale.IsOnSale = true;
            _factory.Add(sale);
            _factory.Add(CatalogFactory.NewProduct("Regular"));

            string page = await Page("/sales");

            Assert.Contains("<h1>Распродажа</h1>", page);
            Assert.Contains("Nova Bargain", page);
            Assert.Contains("Цена со скидкой: 80", page);
            Assert.DoesNotContain("Nova Regular", page);
        }

        [Fact]
        public async Task ProductPage_ShowsDetailsAndCountsViews()
        {
            Region region = new Region
            {
                Name = "East",
                Addresses = new() { new RegionAddress { Name = "Store", Address = "Main st 1" } },
                Phones = new() { new RegionPhone { Name = "Desk", Phone = "+7 111" } }
            };
            Product product = CatalogFactory.NewProduct("Sofa");
            product.Badge = new Badge { Name = "Hit" };
            product.Images = new() { new Image { Path = "sofa.png" } };
            product.Specs = new() { new ProductSpec { Value = "2 m", Spec = new Spec { Name = "Length", Group = new SpecGroup { Name = "Size" } } } };
            product.Availability = new() { new Availability { Region = region } };
            _factory.Add(product);
            // The site-wide phone and address settings must also appear on the product page.
            _factory.Add(new SystemSetting { Key = "phone", Value = "+7 999" });
            _factory.Add(new SystemSetting { Key = "address", Value = "Head office" });

            string page = await Page($"/Product/{product.Id}");
            // The second load only adds a view; together with the first it makes Views equal 2.
            await Page($"/Product/{product.Id}");

            foreach (string text in new[] { "Nova Sofa", "Hit", "Цена: 100", $"/images/product/{product.Id}/sofa.png",
                "<td>Size</td><td>Length</td><td>2 m</td>", "East", "Store: Main st 1", "Desk: +7 111", "+7 999", "Head office" })
            {
                Assert.Contains(text, page);
            }
            Assert.Equal(2, _factory.Db(db => db.Products.Single(p => p.Id == product.Id).Views));
            // An id with no product answers 404.
            Assert.Equal(HttpStatusCode.NotFound, (await _factory.Client().GetAsync("/Product/999999")).StatusCode);
        }

        [Fact]
        public async Task CategoryMenu_ShowsTopLevelMainCategories()
        {
            Category main = _factory.Add(new Category { Name = "Garden", IsMain = true });
            // Seeds is main but has a parent, and Misc is top level but not main, so neither
            // belongs in the menu.
            _factory.Add(new Category { Name = "Seeds", IsMain = true, ParentId = main.Id });
            _factory.Add(new Category { Name = "Misc" });

            string page = await Page("/sales");

            Assert.Contains($"<a href=\"/products?categoryId={main.Id}\">Garden</a>", page);
            Assert.DoesNotContain("Seeds", page);
            Assert.DoesNotContain("Misc", page);
        }
    }
}
