using System;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.IO;
using System.Linq;
using System.Security.Claims;
using System.Text.RegularExpressions;
using LanneDor.MELTANIA.BusinessObjects;
using LanneDor.MELTANIA.Common;
using LanneDor.MELTANIA.DataAccessObjects;
using LanneDor.MELTANIA.EntityModels;
using LanneDor.MELTANIA.ViewModels;
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;

namespace LanneDor.MELTANIA.Tests
{
    /// <summary>
    /// An auth database and one master company with its own migrated tenant database, set up as
    /// the operator would, and the settings the business objects read (mail goes to a pickup
    /// folder of the test's own).
    /// </summary>
    public sealed class Tenant : IDisposable
    {
        public const string Password = "Secret#123";

        public TestDatabase Db { get; } = new TestDatabase();
        public string AuthName { get; }
        public string MainName { get; }
        public string MailFolder { get; } = Directory.CreateTempSubdirectory("meltania-mail").FullName;
        public AppSetting AppSetting => Db.AppSetting;
        public MasterCompanyEntity Master { get; }
        public long CompanyId { get; }

        public Tenant(string tenantName = null, DateTime? expiresOn = null)
        {
            AppSetting.AppName = "MELTANIA";
            AppSetting.WebUrl = "http://localhost";
            AppSetting.JWTSetting = new JWTSetting { Key = "a-test-signing-key-of-at-least-32-characters", Issuer = "meltania-tests" };
            AppSetting.SmtpSetting = new SmtpSetting { FromEmail = "noreply@meltania.test", PickupDirectory = MailFolder };

            AuthName = Db.CreateDatabase();
            MainName = Db.CreateDatabase();
            using (var auth = Db.Auth(AuthName))
            {
                auth.Database.Migrate();
            }

            using (var main = Db.Main(MainName))
            {
                main.Database.Migrate();
            }

            Db.Tools.ImportMasterCSVData(TestDatabase.Connection(MainName));

            EncryptionKey key = TestDatabase.NewKey();
            Master = new MasterCompanyEntity
            {
                MasterCompanyGuid = Guid.NewGuid(),
                CompanyName = "Acme Exports",
                Tenant = tenantName ?? "acme-" + Guid.NewGuid().ToString("N").Substring(0, 8),
                ExpiresOn = expiresOn ?? DateTime.UtcNow.AddYears(1),
                ConnectionString = new Encryption(key).Encrypt(TestDatabase.Connection(MainName)),
                EncryptionKey = new EncryptionKeyEntity { EncryptionKeyGuid = Guid.NewGuid(), Key = key.Key, IV = key.IV, CreatedTimestamp = DateTime.UtcNow },
                MasterModules = Enum.GetValues<Module>().Select(m => new MasterCompanyModuleEntity { MasterCompanyModuleGuid = Guid.NewGuid(), ModuleId = m }).ToList(),
            };
            using (var auth = Db.Auth(AuthName))
            {
                auth.Companies.Add(Master);
                auth.SaveChanges();
            }

            using (var main = Db.Main(MainName))
            {
                // The master company row as the super admin creates it: encrypted name, a contact.
                var company = new CompanyEntity
                {
                    CompanyGuid = Master.MasterCompanyGuid, CompanyName = new Encryption(key).Encrypt(Master.CompanyName), IsMaster = true, CurrencyId = 1,
                    Contact = new ContactEntity { EmailAddress = "office@acme.test", FirstName = "Asha", LastName = "Rao" },
                };
                main.Companies.Add(company);
                main.SaveChanges();
                CompanyId = company.CompanyId;
            }
        }

        public MELTANIAAuthDatabaseContext Auth() => Db.Auth(AuthName);

        /// <summary>
        /// A tenant context as the host builds it: no options, so it connects through the
        /// request's connectionstring claim.
        /// </summary>
        public MELTANIADatabaseContext Main(IHttpContextAccessor accessor) => new MELTANIADatabaseContext(new DbContextOptions<MELTANIADatabaseContext>(), AppSetting, accessor);

        public static IHttpContextAccessor Anonymous() => new TestDatabase.Request { HttpContext = new DefaultHttpContext() };

        /// <summary>
        /// The request of a signed-in user: the token's claims, as the host's JWT authentication
        /// would put them on the HTTP context.
        /// </summary>
        public IHttpContextAccessor SignedIn(string token)
        {
            var claims = new JwtSecurityTokenHandler().ReadJwtToken(token).Claims.Where(c => !new[] { "aud", "iss", "exp", "nbf", "iat" }.Contains(c.Type));
            return TestDatabase.Accessor(claims);
        }

        public AccountBO Account(IHttpContextAccessor accessor = null)
        {
            accessor ??= Anonymous();
            return new AccountBO(Auth(), Main(accessor), AppSetting, accessor);
        }

        /// <summary>
        /// A user of this master company that can sign in: its auth user and its tenant user.
        /// </summary>
        public AuthUserEntity AddUser(string email, UserRole role = UserRole.Admin)
        {
            var authUser = new AuthUserEntity
            {
                UserGuid = Guid.NewGuid(), UserName = email, FirstName = "Asha", LastName = "Rao", Role = role,
                MasterCompanyGuid = role == UserRole.SuperAdmin ? null : Master.MasterCompanyGuid,
                IsApproved = true, ActivatedOn = DateTime.UtcNow, IsLocked = false,
            };
            using (var auth = Auth())
            {
                auth.Users.Add(authUser);
                auth.SaveChanges();
            }

            using (var main = Db.Main(MainName))
            {
                main.Users.Add(new UserEntity
                {
                    UserGuid = authUser.UserGuid, UserName = email, Role = role, MasterCompanyId = CompanyId, IsApproved = true,
                    Contact = new ContactEntity { EmailAddress = email, FirstName = "Asha", LastName = "Rao" },
                });
                main.SaveChanges();
            }

            Account().UpdateUserPassword(authUser.UserGuid, Password, Password);
            return authUser;
        }

        /// <summary>Signs a user in and gives the request the host would then serve.</summary>
        public IHttpContextAccessor SignIn(string email)
        {
            var account = Account();
            User user = account.AuthenticateUser(new AuthCreds { UserName = email, Password = Password });
            return SignedIn(Account().SignIn(user).Token);
        }

        /// <summary>The mails written so far, decoded from quoted-printable.</summary>
        public List<string> Mails() => Directory.GetFiles(MailFolder, "*.eml").OrderBy(File.GetCreationTimeUtc)
            .Select(f => Regex.Replace(File.ReadAllText(f).Replace("=\r\n", ""), "=([0-9A-F]{2})", m => ((char)Convert.ToInt32(m.Groups[1].Value, 16)).ToString())).ToList();

        public void Dispose() => Db.Dispose();
    }
}
