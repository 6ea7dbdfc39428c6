/*
 * Covers staff access. It checks the PasswordCreator password, the refusal of wrong passwords, the
 * redirect of anonymous requests to the login page, the staff product pages and the image upload.
 * The upload test builds a real PNG with Magick.NET and posts it along with a text file, to check
 * that only the image is stored.
 */
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using ImageMagick;
using Xunit;
using web_catalog.Models;

namespace web_catalog.Tests
{
    public class StaffTests : IClassFixture<CatalogFactory>
    {
        private readonly CatalogFactory _factory;

        public StaffTests(CatalogFactory factory)
        {
            _factory = factory;
        }

        [Fact]
        public async Task PasswordCreator_PrintsAndWritesSaltHashThatSignsIn()
        {
            Assert.True(PasswordCreator.Printed.Success);
            // Printed is a regex Match and Written a string. The written text must equal the
            // printed value with trailing whitespace trimmed plus one newline, once CRLF is turned
            // into LF.
            Assert.Equal(PasswordCreator.Printed.Value.TrimEnd() + "\n", PasswordCreator.Written.Replace("\r\n", "\n"));

            // A fresh client with no ReturnUrl, so the redirect goes to the staff home /a.
            HttpResponseMessage response = await CatalogFactory.Login(_factory.Client(), PasswordCreator.Pass);

            Assert.Equal(HttpStatusCode.Redirect, response.StatusCode);
            Assert.Equal("/a", response.Headers.Location.OriginalString);
        }

        [Fact]
        public async Task Login_RefusesWrongOrEmptyPasswordAndReturnsToReturnUrl()
        {
            HttpClient client = _factory.Client();
            HttpResponseMessage anonymous = await client.GetAsync("/Api/Brands");
            // The anonymous request is redirected to the cookie handler's login path.
            Assert.Equal("/Account/Login", anonymous.Headers.Location.AbsolutePath);

            // Both the wrong and the empty password get the form back with status 200 and the
            // error text.
            foreach (string password in new[] { "wrong", "" })
            {
                HttpResponseMessage refused = await CatalogFactory.Login(client, password);
                Assert.Equal(HttpStatusCode.OK, refused.StatusCode);
                Assert.Contains("Неверный пароль", await CatalogFactory.Html(refused));
            }
            // The failed attempts leave the client without a sign-in cookie, so the API still
            // redirects.
            Assert.Equal(HttpStatusCode.Redirect, (await client.GetAsync("/Api/Brands")).StatusCode);

            // The ReturnUrl value is local, so after sign-in the redirect goes back to
            // /Api/Brands.
            HttpResponseMessage response = await CatalogFactory.Login(client, PasswordCreator.Pass, "?ReturnUrl=%2FApi%2FBrands");
            Assert.Equal("/Api/Brands", response.Headers.Location.OriginalString);
            Assert.Equal(HttpStatusCode.OK, (await client.GetAsync("/Api/Brands")).StatusCode);
        }

        [Fact]
        public async Task StaffHome_ForwardsToProductList()
        {
            HttpResponseMessage anonymous = await _factory.Client().GetAsync("/a");
            // The staff home is protected the same way as the API.
            Assert.Equal("/Account/Login", anonymous.Headers.Location.AbsolutePath);

            HttpResponseMessage response = await (await _factory.SignedIn()).GetAsync("/a");
            // Once signed in, /a forwards to the staff product list.
            Assert.Equal("/a/Products", response.Headers.Location.OriginalString);
        }

        [Fact]
        public async Task StaffProducts_ListAndEditPage()
        {
            Product product = CatalogFactory.NewProduct("Staff");
            product.Images = new() { new Image { Path = "main.png", IsMain = true } };
            _factory.Add(product);
            HttpClient client = await _factory.SignedIn();

            string list = await client.GetStringAsync("/a/Products");
            // The list links each product's full name to its staff edit page.
            Assert.Contains($"href=\"/a/Products/Edit/{product.Id}\">Nova Staff</a>", list);

            string edit = await client.GetStringAsync($"/a/Products/Edit/{product.Id}");
            Assert.Contains($"/images/product/{product.Id}/main.png", edit);
            // The edit page shows the existing image and holds the upload form that posts to
            // /a/Images/CreateNew.
            Assert.Contains("action=\"/a/Images/CreateNew\"", edit);
            // Edit answers 404 for a missing product.
            Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync("/a/Products/Edit/999999")).StatusCode);
        }

        [Fact]
        public async Task ImageUpload_SavesRasterImagesAndSkipsOtherFiles()
        {
            Product product = _factory.Add(CatalogFactory.NewProduct("Upload"));
            HttpClient client = await _factory.SignedIn();
            string editUrl = $"/a/Products/Edit/{product.Id}";
            byte[] png;
            // An 8 by 8 red image encoded as PNG provides real image bytes to upload.
            using (MagickImage image = new MagickImage(MagickColors.Red, 8, 8))
            {
                png = image.ToByteArray(MagickFormat.Png);
            }

            // The antiforgery token comes from the edit page, and both files are sent under the
            // same field name files.
            MultipartFormDataContent form = new MultipartFormDataContent
            {
                { new StringContent(CatalogFactory.Token(await client.GetStringAsync(editUrl))), "__RequestVerificationToken" },
                { new StringContent(product.Id.ToString()), "productId" },
                { new ByteArrayContent(png), "files", "photo.png" },
                { new StringContent("not an image"), "files", "notes.txt" }
            };
            HttpResponseMessage response = await client.PostAsync("/a/Images/CreateNew", form);

            // The upload redirects back to the product's edit page.
            Assert.Equal(editUrl, response.Headers.Location.OriginalString);
            // Only one row is stored, so notes.txt was skipped.
            Image saved = Assert.Single(_factory.Db(db => db.Images.Where(i => i.ProductId == product.Id).ToList()));
            Assert.EndsWith(".png", saved.Path);
            // Losslessly compressed by Magick.NET, so smaller than the upload.
            string file = Assert.Single(Directory.GetFiles(Path.Combine(_factory.WebRoot, "images", "product", product.Id.ToString())));
            Assert.True(new FileInfo(file).Length < png.Length);
            // The saved file is served from the web root with the PNG content type.
            HttpResponseMessage served = await client.GetAsync($"/images/product/{product.Id}/{saved.Path}");
            Assert.Equal("image/png", served.Content.Headers.ContentType.MediaType);
            // The edit page then lists the new image.
            Assert.Contains(saved.Path, await client.GetStringAsync(editUrl));
        }
    }
}
