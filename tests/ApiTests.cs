/*
 * Exercises the JSON API under /Api with a signed-in client. All tests in this class share one
 * database. Each test adds its own rows through the factory and finds them by id in the responses,
 * so rows from other tests do not disturb its assertions. Besides the lists, the tests check
 * create, update and delete, and that deleting or changing a row that is gone answers 500.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using Xunit;
using web_catalog.Models;

namespace web_catalog.Tests
{
    public class ApiTests : IClassFixture<CatalogFactory>
    {
        private readonly CatalogFactory _factory;

        public ApiTests(CatalogFactory factory)
        {
            _factory = factory;
        }

        private static async Task<JsonElement> Json(HttpClient client, string url)
        {
            // Parses the whole response body and returns its root, an array or an object.
            return JsonDocument.Parse(await client.GetStringAsync(url)).RootElement;
        }

        private static JsonElement ById(JsonElement array, int id)
        {
            // Single throws when the id is absent or repeated, so each call also asserts that the
            // row is listed exactly once.
            return array.EnumerateArray().Single(e => e.GetProperty("id").GetInt32() == id);
        }

        private static FormUrlEncodedContent Form(params (string, object)[] fields)
        {
            // Each value goes through ToString, so ints are sent as their decimal text for model
            // binding.
            return new FormUrlEncodedContent(fields.Select(f => new KeyValuePair<string, string>(f.Item1, f.Item2.ToString())));
        }

        private Spec NewSpec(string name)
        {
            // Each spec gets a new group whose name is built from the spec's name, so tests can
            // check both through the API.
            return _factory.Add(new Spec { Name = name, NameFull = name + " full", Group = new SpecGroup { Name = "Group " + name, IsMain = true } });
        }

        [Fact]
        public async Task Brands_AreListed()
        {
            Brand brand = _factory.Add(new Brand { Name = "Acme" });

            JsonElement json = ById(await Json(await _factory.SignedIn(), "/Api/Brands"), brand.Id);

            Assert.Equal("Acme", json.GetProperty("name").GetString());
        }

        [Fact]
        public async Task Categories_AreListedWithParent()
        {
            Category child = _factory.Add(new Category { Name = "Kettles", Order = 2, Parent = new Category { Name = "Kitchen", Order = 1 } });

            JsonElement categories = await Json(await _factory.SignedIn(), "/Api/Categories");

            Assert.Equal("Kitchen", ById(categories, child.Id).GetProperty("parent").GetProperty("name").GetString());
            // The parent row is listed too, and its own parent serialises as JSON null because it
            // is top level.
            Assert.Equal(JsonValueKind.Null, ById(categories, child.ParentId.Value).GetProperty("parent").ValueKind);
        }

        [Fact]
        public async Task Images_ListSetMainAndDelete()
        {
            Product product = CatalogFactory.NewProduct("Lamp");
            product.Images = new() { new Image { Path = "a.png", IsMain = true }, new Image { Path = "b.png" } };
            _factory.Add(product);
            int first = product.Images[0].Id, second = product.Images[1].Id;
            string dir = Directory.CreateDirectory(Path.Combine(_factory.WebRoot, "images", "product", product.Id.ToString())).FullName;
            // Only b.png gets a file on disk, so the delete below can be checked by that file
            // disappearing.
            File.WriteAllText(Path.Combine(dir, "b.png"), "");
            HttpClient client = await _factory.SignedIn();

            // The API names a product by brand plus product name, here Nova and Lamp.
            Assert.Equal("Nova Lamp", ById(await Json(client, "/Api/Images"), second).GetProperty("product").GetProperty("name").GetString());

            Assert.Equal(HttpStatusCode.OK, (await client.PostAsync($"/Api/Images/{second}/setMain", null)).StatusCode);
            // The first image was main before; after setMain the second is the product's only main
            // image.
            Assert.Equal(new[] { second }, _factory.Db(db => db.Images.Where(i => i.ProductId == product.Id && i.IsMain).Select(i => i.Id).ToArray()));

            Assert.Equal(HttpStatusCode.OK, (await client.DeleteAsync($"/Api/Images/{second}")).StatusCode);
            Assert.False(File.Exists(Path.Combine(dir, "b.png")));
            Assert.Equal(new[] { first }, _factory.Db(db => db.Images.Where(i => i.ProductId == product.Id).Select(i => i.Id).ToArray()));

            // Once the image is gone, deleting it again and setting it main both answer 500.
            Assert.Equal(HttpStatusCode.InternalServerError, (await client.DeleteAsync($"/Api/Images/{second}")).StatusCode);
            Assert.Equal(HttpStatusCode.InternalServerError, (await client.PostAsync($"/Api/Images/{second}/setMain", null)).StatusCode);
        }

        [Fact]
        public async Task ProductSpecs_CreateReadUpdateDelete()
        {
            Product product = _factory.Add(CatalogFactory.NewProduct("Phone"));
            Spec spec = NewSpec("Weight");
            HttpClient client = await _factory.SignedIn();

            // The form carries only keys, so the spec and product are linked by id.
            Assert.Equal(HttpStatusCode.OK, (await client.PostAsync("/Api/ProductSpecs", Form(("SpecId", spec.Id), ("ProductId", product.Id), ("Value", "1 kg")))).StatusCode);
            JsonElement created = (await Json(client, $"/Api/ProductSpecs/{product.Id}")).EnumerateArray().Single();
            int id = created.GetProperty("id").GetInt32();
            // nameFull comes back as group name, slash, spec name, not the stored value Weight
            // full.
            Assert.Equal("Group Weight / Weight", created.GetProperty("spec").GetProperty("nameFull").GetString());
            Assert.Equal("Nova Phone", ById(await Json(client, "/Api/ProductSpecs"), id).GetProperty("product").GetProperty("name").GetString());

            // The PUT response is not checked; the next read shows whether the value became 2 kg.
            await client.PutAsync("/Api/ProductSpecs", Form(("Id", id), ("SpecId", spec.Id), ("ProductId", product.Id), ("Value", "2 kg")));
            Assert.Equal("2 kg", ById(await Json(client, $"/Api/ProductSpecs/{product.Id}"), id).GetProperty("value").GetString());

            Assert.Equal(HttpStatusCode.OK, (await client.DeleteAsync($"/Api/ProductSpecs/{id}")).StatusCode);
            Assert.Empty((await Json(client, $"/Api/ProductSpecs/{product.Id}")).EnumerateArray());
            // A second delete of the same id answers 500.
            Assert.Equal(HttpStatusCode.InternalServerError, (await client.DeleteAsync($"/Api/ProductSpecs/{id}")).StatusCode);
        }

        [Fact]
        public async Task Products_FilterByRegionAndManageAvailability()
        {
            Product product = _factory.Add(CatalogFactory.NewProduct("Chair"));
            Region region = _factory.Add(new Region { Name = "North" });
            HttpClient client = await _factory.SignedIn();
            FormUrlEncodedContent pair = Form(("ProductId", product.Id), ("RegionId", region.Id));
            string byRegion = $"/Api/Products?regionId={region.Id}";

            Assert.Equal("Nova Chair", ById(await Json(client, "/Api/Products"), product.Id).GetProperty("name").GetString());
            // The region is new, so its product list is empty before any link exists.
            Assert.Empty((await Json(client, byRegion)).EnumerateArray());

            await client.PostAsync("/Api/Products/availability", pair);
            // Posting the same pair again still answers 200, and the availability list below holds
            // only one row for it.
            Assert.Equal(HttpStatusCode.OK, (await client.PostAsync("/Api/Products/availability", pair)).StatusCode);
            JsonElement availability = (await Json(client, $"/Api/Products/{product.Id}/availability")).EnumerateArray().Single();
            Assert.Equal("North", availability.GetProperty("region").GetProperty("name").GetString());
            // With the link in place, the region filter returns only this product.
            Assert.Equal(product.Id, (await Json(client, byRegion)).EnumerateArray().Single().GetProperty("id").GetInt32());

            // Removal by pair passes both ids in the query string; a second such removal answers
            // 500.
            Assert.Equal(HttpStatusCode.OK, (await client.DeleteAsync($"/Api/Products/availability?ProductId={product.Id}&RegionId={region.Id}")).StatusCode);
            Assert.Empty((await Json(client, byRegion)).EnumerateArray());
            Assert.Equal(HttpStatusCode.InternalServerError, (await client.DeleteAsync($"/Api/Products/availability?ProductId={product.Id}&RegionId={region.Id}")).StatusCode);

            await client.PostAsync("/Api/Products/availability", pair);
            // The link is created again so it can also be removed by its own id, which answers 500
            // the second time.
            int id = (await Json(client, $"/Api/Products/{product.Id}/availability"))[0].GetProperty("id").GetInt32();
            Assert.Equal(HttpStatusCode.OK, (await client.DeleteAsync($"/Api/Products/availability/{id}")).StatusCode);
            Assert.Equal(HttpStatusCode.InternalServerError, (await client.DeleteAsync($"/Api/Products/availability/{id}")).StatusCode);
        }

        [Fact]
        public async Task Regions_ContactsAndProducts()
        {
            Region region = _factory.Add(new Region { Name = "South" });
            Product product = CatalogFactory.NewProduct("Desk");
            // The link uses the region's key, so adding the product does not insert the region
            // again.
            product.Availability = new() { new Availability { RegionId = region.Id } };
            // Shelf is never linked to the region, so it must appear among the region's
            // not-available products.
            Product other = _factory.Add(CatalogFactory.NewProduct("Shelf"));
            _factory.Add(product);
            HttpClient client = await _factory.SignedIn();

            Assert.Equal("South", ById(await Json(client, "/Api/Regions"), region.Id).GetProperty("name").GetString());
            Assert.Equal(product.Id, (await Json(client, $"/Api/Regions/{region.Id}/available")).EnumerateArray().Single().GetProperty("id").GetInt32());
            // ById throws if Shelf is missing, which makes this line the assertion.
            ById(await Json(client, $"/Api/Regions/{region.Id}/notAvailable"), other.Id);

            // Addresses, phones and mails follow one create, update and delete pattern. Each pair
            // gives the URL segment and the form field that holds the contact value.
            foreach ((string kind, string field) in new[] { ("addresses", "Address"), ("phones", "Phone"), ("mails", "Mail") })
            {
                string list = $"/Api/Regions/{region.Id}/{kind}";
                Assert.Equal(HttpStatusCode.OK, (await client.PostAsync($"/Api/Regions/{kind}", Form(("Name", "Office"), (field, "one"), ("RegionId", region.Id)))).StatusCode);
                int id = (await Json(client, list)).EnumerateArray().Single().GetProperty("id").GetInt32();

                await client.PutAsync($"/Api/Regions/{kind}", Form(("Id", id), ("Name", "Office"), (field, "two"), ("RegionId", region.Id)));
                // The JSON property is the field name in lower case, such as phone for Phone.
                Assert.Equal("two", (await Json(client, list))[0].GetProperty(field.ToLower()).GetString());

                Assert.Equal(HttpStatusCode.OK, (await client.DeleteAsync($"/Api/Regions/{kind}/{id}")).StatusCode);
                Assert.Empty((await Json(client, list)).EnumerateArray());
                // Deleting the removed contact again answers 500.
                Assert.Equal(HttpStatusCode.InternalServerError, (await client.DeleteAsync($"/Api/Regions/{kind}/{id}")).StatusCode);
            }
        }

        [Fact]
        public async Task SpecGroups_AreListed()
        {
            Spec spec = NewSpec("Height");

            JsonElement json = ById(await Json(await _factory.SignedIn(), "/Api/SpecGroups"), spec.GroupId);

            Assert.Equal("Group Height", json.GetProperty("name").GetString());
            // NewSpec always creates its group with IsMain true.
            Assert.True(json.GetProperty("isMain").GetBoolean());
        }

        [Fact]
        public async Task Specs_AreListedWithGroup()
        {
            Spec spec = NewSpec("Width");

            JsonElement json = ById(await Json(await _factory.SignedIn(), "/Api/Specs"), spec.Id);

            Assert.Equal("Group Width", json.GetProperty("group").GetProperty("name").GetString());
        }

        [Fact]
        public async Task SystemSettings_AreListed()
        {
            // Key phone also appears in PageTests, but that class has its own factory and
            // database.
            SystemSetting setting = _factory.Add(new SystemSetting { Key = "phone", Value = "+7 000" });

            JsonElement json = ById(await Json(await _factory.SignedIn(), "/Api/SystemSettings"), setting.Id);

            Assert.Equal("+7 000", json.GetProperty("value").GetString());
        }
    }
}
