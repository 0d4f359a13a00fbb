// The host's part, and no more: settings, databases, requests with the signed-in user's claims.
// A user registers, the operator makes them super admin, the super admin creates a master company,
// its admin sets a password and signs in, then saves and lists through AdminCommonBO.
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using System.Text;
using System.Text.RegularExpressions;
using LanneDor.MELTANIA.BusinessObjects;
using LanneDor.MELTANIA.Common;
using LanneDor.MELTANIA.DataAccessObjects;
using LanneDor.MELTANIA.DataAccessObjects.Implementations;
using LanneDor.MELTANIA.DataAccessObjects.Interfaces;
using LanneDor.MELTANIA.ViewModels;
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.IdentityModel.Tokens;

const string Password = "Secret#123";
IConfigurationRoot configuration = new ConfigurationBuilder().SetBasePath(AppContext.BaseDirectory).AddJsonFile("appsettings.json").Build();
AppSetting appSetting = configuration.GetSection("AppSetting").Get<AppSetting>();
string mailFolder = appSetting.SmtpSetting.PickupDirectory;

// The shipped templates and master data, copied where PostgreSQL's own user can read them
// (creating a master company imports the CSV files with a server-side COPY).
string shipped = Path.Combine(AppContext.BaseDirectory, "Storage");
foreach (string file in Directory.GetFiles(shipped, "*", SearchOption.AllDirectories))
{
    string copy = Path.Combine(appSetting.StoragePath, Path.GetRelativePath(shipped, file));
    Directory.CreateDirectory(Path.GetDirectoryName(copy));
    File.Copy(file, copy, true);
}

foreach (string entry in Directory.GetFileSystemEntries(appSetting.StoragePath, "*", SearchOption.AllDirectories).Append(appSetting.StoragePath))
{
    File.SetUnixFileMode(entry, Directory.Exists(entry) ? (UnixFileMode)0x1ED : (UnixFileMode)0x1A4);
}

Directory.CreateDirectory(mailFolder);
Array.ForEach(Directory.GetFiles(mailFolder, "*.eml"), File.Delete);

// The auth, main and forex databases, dropped, created and migrated.
var tools = new PostgresMigrationTools(new PostgresDatabaseAccessHelper(), appSetting);
var contexts = new List<DbContext>
{
    Auth(),
    new MELTANIADatabaseContext(new DbContextOptionsBuilder<MELTANIADatabaseContext>().UseNpgsql(string.Format(appSetting.DBConnectionString, "Database=" + appSetting.DefaultDatabase + ";")).Options),
    new MELTANIAForexDatabaseContext(new DbContextOptionsBuilder<MELTANIAForexDatabaseContext>().UseNpgsql(configuration.GetConnectionString(EnvironmentVariables.ForexConnectionString)).Options),
};
if (!new PostgresDatabaseBootstrapper(contexts, configuration, tools).BootstrapDatabases(true, true, SeedFlags.None))
{
    Console.WriteLine("Bootstrapping failed; is PostgreSQL running?");
    return 1;
}

// A user registers and activates the account from the mailed link.
Account(Request()).RegisterUser(new User
{
    Contact = new Contact { EmailAddress = "root@meltania.example", FirstName = "Rhea", LastName = "Kapoor", CompanyName = "MELTANIA Operations" },
    Address = new Address { City = "Mumbai", Country = new Country { CountryId = 83, CountryName = "India" } },
});
User registered = Account(Request()).ValidateActivation(MailedCode("activationcode"));
Account(Request()).UpdateUserPassword(registered.UserGuid.Value, Password, Password);
Account(Request()).ActivateUserAccount(registered.UserGuid.Value, true);

// The operator makes that user a super admin.
using (var auth = Auth())
{
    auth.Users.Single(u => u.UserGuid == registered.UserGuid).Role = UserRole.SuperAdmin;
    auth.SaveChanges();
}

// The super admin creates a master company: its own database, and an admin who is mailed a link.
ClaimsPrincipal root = SignIn("root@meltania.example");
var request = Request(root);
new SuperAdminBO(Auth(), Main(request), appSetting, request, tools).CreateMasterAccount(new Company
{
    CompanyName = "Globex Trading", Tenant = "globex", ExpiresOn = DateTime.UtcNow.AddYears(1),
    Contact = new Contact { EmailAddress = "admin@globex.example", FirstName = "Mira", LastName = "Shah" },
    Modules = new List<Module> { Module.Orders, Module.Invoices, Module.Forwards },
    Currency = new Currency { CurrencyId = 1 }, BillingCurrencies = new List<int> { 1 }, HedgeCurrencies = new List<int> { 2, 3 },
});
request = Request(root);
Company master = (await new SuperAdminBO(Auth(), Main(request), appSetting, request, tools).GetAuthMasterCompanies()).Single();
Console.WriteLine($"Master company: {master.CompanyName}, expires {master.ExpiresOn:yyyy-MM-dd}, database meltania_{master.CompanyGuid.ToString().Replace("-", "_")}");

// Its admin sets a password from the mailed link and signs in.
User admin = Account(Request()).ValidatePasswordReset(MailedCode("resetcode"));
Account(Request()).UpdateUserPassword(admin.UserGuid.Value, Password, Password);
ClaimsPrincipal signedIn = SignIn("admin@globex.example");

// The admin saves a company of the tenant, then reads it and the master company back.
request = Request(signedIn);
Company saved = new AdminCommonBO(Auth(), Main(request), appSetting, request).SaveCompany(new Company
{
    CompanyName = "Globex Textiles", CINNumber = "U17110MH2024PTC000042",
    Contact = new Contact { EmailAddress = "accounts@globex-textiles.example", FirstName = "Dev", LastName = "Iyer" },
    Currency = new Currency { CurrencyId = 1 }, BillingCurrencies = new List<int> { 1 }, HedgeCurrencies = new List<int> { 2, 4 },
}, out long companyId);
request = Request(signedIn);
var common = new AdminCommonBO(Auth(), Main(request), appSetting, request);
Company company = common.GetCompanyById(saved.CompanyGuid.Value, false, common.MasterCompanyId);
Console.WriteLine($"Saved company {companyId}: {company.CompanyName} ({company.CINNumber}), contact {company.Contact.FirstName} {company.Contact.LastName}, currency {company.Currency.CurrencyCode}");
Console.WriteLine("Its currencies: " + string.Join(", ", common.GetCompanyCurrencies(saved.CompanyGuid.Value).Select(c => $"{c.CurrencyCode} ({c.CurrencyType})")));
Company own = common.GetCompanyById(master.CompanyGuid.Value);
Console.WriteLine($"Master company as its admin reads it: {own.CompanyName}, contact {own.Contact.FirstName} {own.Contact.LastName}, hedge currencies {string.Join(", ", own.HedgeCurrencies)}");
return 0;

MELTANIAAuthDatabaseContext Auth() => new MELTANIAAuthDatabaseContext(new DbContextOptionsBuilder<MELTANIAAuthDatabaseContext>().UseNpgsql(configuration.GetConnectionString(EnvironmentVariables.AuthConnectionString)).Options);

// A tenant context as a host registers it: it connects through the request's connectionstring
// claim, or to the default database.
MELTANIADatabaseContext Main(IHttpContextAccessor accessor) => new MELTANIADatabaseContext(new DbContextOptions<MELTANIADatabaseContext>(), appSetting, accessor);

AccountBO Account(IHttpContextAccessor accessor) => new AccountBO(Auth(), Main(accessor), appSetting, accessor);

// One request; HttpContextAccessor keeps one current context, so each is made right before use.
IHttpContextAccessor Request(ClaimsPrincipal user = null) => new HttpContextAccessor { HttpContext = new DefaultHttpContext { User = user ?? new ClaimsPrincipal(new ClaimsIdentity()) } };

// Authenticates and signs in, then validates the token as the host's JWT authentication would
// and gives the user that its claims make.
ClaimsPrincipal SignIn(string email)
{
    User user = Account(Request()).AuthenticateUser(new AuthCreds { UserName = email, Password = Password });
    string token = Account(Request()).SignIn(user).Token;
    return new JwtSecurityTokenHandler().ValidateToken(token, new TokenValidationParameters
    {
        ValidIssuer = appSetting.JWTSetting.Issuer,
        ValidAudience = appSetting.JWTSetting.Issuer,
        IssuerSigningKey = new SymmetricSecurityKey(Encoding.UTF8.GetBytes(appSetting.JWTSetting.Key)),
    }, out _);
}

// The code a link in the newest mail carries (the .eml body is quoted-printable).
Guid MailedCode(string name)
{
    string mail = File.ReadAllText(new DirectoryInfo(mailFolder).GetFiles("*.eml").OrderBy(f => f.CreationTimeUtc).Last().FullName).Replace("=\r\n", "");
    mail = Regex.Replace(mail, "=([0-9A-F]{2})", m => ((char)Convert.ToInt32(m.Groups[1].Value, 16)).ToString());
    return Guid.Parse(Regex.Match(mail, name + "=([0-9a-f-]{36})").Groups[1].Value);
}
