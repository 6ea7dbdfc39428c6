/*
 * Signs staff in with one shared password. The posted password goes through PBKDF2 with the salt
 * from the PasswordHash setting and is compared with the stored hash. A match issues the cookie
 * that the [Authorize] pages require. The GET shows the form, and the POST needs that form's
 * antiforgery token.
 */
using System;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.AspNetCore.Cryptography.KeyDerivation;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;

namespace web_catalog.Controllers
{
    /// <summary>
    /// Staff sign in with the password whose "salt:hash" the Password creator made; that string
    /// is the PasswordHash setting, and while it is empty nobody gets in.
    /// </summary>
    public class AccountController : Controller
    {
        #region Constructors
        private readonly IConfiguration _configuration;

        public AccountController(IConfiguration configuration)
        {
            _configuration = configuration;
        }
        #endregion

        #region Actions
        // GET: Account/Login
        [HttpGet("[controller]/[action]")]
        public IActionResult Login()
        {
            return View();
        }

        // POST: Account/Login
        [HttpPost("[controller]/[action]")]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Login(string password, string returnUrl)
        {
            // A refusal renders the form again with status 200 and the error text, and issues no
            // cookie.
            if (!IsValidPassword(password))
            {
                ViewData["Error"] = "Неверный пароль";
                return View();
            }

            // Every staff sign-in gets the same identity: a single Name claim under the cookie
            // scheme registered in Program.
            ClaimsIdentity identity = new ClaimsIdentity(new[] { new Claim(ClaimTypes.Name, "staff") },
                CookieAuthenticationDefaults.AuthenticationScheme);
            await HttpContext.SignInAsync(new ClaimsPrincipal(identity));
            // Only a local return URL is followed; a missing one or an absolute URL to another
            // host falls back to the staff home /a.
            return Redirect(Url.IsLocalUrl(returnUrl) ? returnUrl : "/a");
        }
        #endregion

        #region Helpers
        private bool IsValidPassword(string password)
        {
            // A missing setting becomes an empty string whose split gives one part. That value,
            // and any value without exactly one colon, fails the length check below.
            string[] saltAndHash = (_configuration["PasswordHash"] ?? "").Split(':');
            if (string.IsNullOrEmpty(password) || saltAndHash.Length != 2)
            {
                return false;
            }
            // The Password creator's settings: HMAC-SHA512, 10000 iterations, 16 bytes, its salt.
            byte[] hashed = KeyDerivation.Pbkdf2(password, Convert.FromBase64String(saltAndHash[0]),
                KeyDerivationPrf.HMACSHA512, 10000, 16);
            // FixedTimeEquals takes the same time whichever bytes differ, and it returns false
            // when the lengths differ.
            return CryptographicOperations.FixedTimeEquals(hashed, Convert.FromBase64String(saltAndHash[1]));
        }
        #endregion
    }
}
