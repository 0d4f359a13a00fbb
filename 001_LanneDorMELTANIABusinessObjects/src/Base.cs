/*
 * Shared base for business objects. It holds the database contexts, settings, mailer and logger
 * supplied through one of six constructors. It also reads the signed-in user's id, role, company,
 * companies, modules and encryption key from the claims of the current HTTP request. Members that
 * touch the user go through Claims, which throws an Unauthorized ExceptionEx for an
 * unauthenticated request, so those members need an authenticated caller. The Get*Id lookups turn
 * a guid into a numeric key, limited to the caller's master company and to rows not marked
 * deleted. The rest are conversion, masking, comparison, currency-code and validation helpers that
 * either return a neutral value or throw an Exception with a user-facing message.
 */
using LanneDor.MELTANIA.DataAccessObjects;
using LanneDor.MELTANIA.EntityModels;
using LanneDor.MELTANIA.ViewModels;
using LanneDor.MELTANIA.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Microsoft.EntityFrameworkCore;
using Microsoft.AspNetCore.Http;
using System.Net;
using LanneDor.MELTANIA.BusinessObjects.Interfaces;
using System.Globalization;

namespace LanneDor.MELTANIA.BusinessObjects {
    public class Base {
        /// <summary>
        /// Assigned only by the constructor whose first parameter is the auth context; IsUserExists
        /// and UpdateUserPassword query it, so they need an instance built that way.
        /// </summary>
        public readonly MELTANIAAuthDatabaseContext AuthContext;
        /// <summary>
        /// Each context stays null when the chosen constructor does not receive it; the Get*Id
        /// lookups and GetDefaultCurrency need a constructor that passes DbContext.
        /// </summary>
        public readonly MELTANIADatabaseContext DbContext;
        public readonly MELTANIAForexDatabaseContext FDbContext;

        public readonly AppSetting AppSetting;
        
        private Encryption encryption;
        /// <summary>
        /// Built on first access from EncryptionKey and reused for the life of this instance;
        /// because EncryptionKey reads a claim, that first access needs an authenticated request.
        /// </summary>
        public Encryption Encryption => encryption ?? (encryption = new Encryption(this.EncryptionKey));

        /// <summary>
        /// Created only by the two constructors that take an auth context; null for every other
        /// constructor.
        /// </summary>
        public readonly ILogger Logger;
        public readonly IMailer Mailer;

        public readonly HttpContext HttpContext;
        /// <summary>
        /// Returns false when there is no HTTP context or any of user, claims or identity is null,
        /// so it can be tested without an exception before touching Claims; otherwise it reports
        /// the identity's own flag.
        /// </summary>
        public bool IsAuthenticated { get => HttpContext == null || HttpContext.User == null || HttpContext.User.Claims == null || HttpContext.User.Identity == null ? false : HttpContext.User.Identity.IsAuthenticated; }

        /// <summary>
        /// Gate for every claim-based member below: an unauthenticated request gets an ExceptionEx
        /// with status 401 instead of an empty sequence.
        /// </summary>
        public IEnumerable<System.Security.Claims.Claim> Claims => IsAuthenticated ? HttpContext.User.Claims : throw new ExceptionEx(System.Net.HttpStatusCode.Unauthorized, "Unauthorized Access", "");

        /// <summary>
        /// Uses ?. so a missing userid claim gives 0, because Convert.ToInt64 of a null string
        /// returns 0; the readers below have no such guard and expect their claim to be present and
        /// well formed.
        /// </summary>
        public long UserId => Convert.ToInt64(this.Claims.FirstOrDefault(f => f.Type == "userid")?.Value);
        public Guid UserGuid => new Guid(this.Claims.FirstOrDefault(f => f.Type == "userguid").Value);
        public long MasterCompanyId => Convert.ToInt64(this.Claims.FirstOrDefault(f => f.Type == "mastercompanyid").Value);
        public Guid MasterCompanyGuid => new Guid(this.Claims.FirstOrDefault(f => f.Type == "mastercompanyguid").Value);
        /// <summary>
        /// The role name is matched case-insensitively, so a claim of "admin" parses to
        /// UserRole.Admin; the two flags below re-read and re-parse the claim on every call.
        /// </summary>
        public UserRole Role => (UserRole)Enum.Parse(typeof(UserRole), this.Claims.FirstOrDefault(f => f.Type == "userrole").Value, true);
        /// <summary>
        /// Admin rights include SuperAdmin; only SuperAdmin passes HasSuperAdminRole.
        /// </summary>
        public bool HasAdminRole => this.Role == UserRole.SuperAdmin || this.Role == UserRole.Admin;
        public bool HasSuperAdminRole => this.Role == UserRole.SuperAdmin;

        public UserAuth UserAuth {
            get {
                // The claim holds UserAuth as JSON; an empty value yields null rather than an
                // empty object.
                var jsonText = this.Claims.FirstOrDefault(f => f.Type == "userauth").Value;
                if (!string.IsNullOrEmpty(jsonText))
                {
                    return Newtonsoft.Json.JsonConvert.DeserializeObject<UserAuth>(jsonText);
                }

                return null;
            }
        }

        public EncryptionKey EncryptionKey {
            get
            {
                // Two layers: the encryptionkey claim is itself ciphertext, decrypted with the
                // application-wide key from AppSetting, and the resulting JSON is the per-user
                // EncryptionKey. Nothing is cached here, so every access decrypts and deserializes
                // again; the Encryption property keeps its own instance to avoid repeating this.
                string jsonText = new Encryption(AppSetting.EncryptionKey).Decrypt(this.Claims.FirstOrDefault(f => f.Type == "encryptionkey").Value);
                if (!string.IsNullOrEmpty(jsonText))
                {
                    return Newtonsoft.Json.JsonConvert.DeserializeObject<EncryptionKey>(jsonText);
                }

                return null;
            }
        }

        private List<long> userCompanies;
        public List<long> UserCompanies {
            get {
                // Cached after the first successful parse; when the claim is empty the field stays
                // null, so every later call reads the claim again and returns null.
                if (this.userCompanies == null) {
                    string jsonText = this.Claims.FirstOrDefault(f => f.Type == "usercompanies").Value;
                    if (!string.IsNullOrEmpty(jsonText))
                    {
                        // Comma-separated ids, e.g. "3,7,12" becomes [3, 7, 12]; long.Parse throws
                        // on any blank or non-numeric entry, such as one left by a trailing comma.
                        this.userCompanies = jsonText.Split(',').Select(s => long.Parse(s)).ToList();
                    }
                }

                return this.userCompanies;
            }
        }

        private List<Module> userModules;
        public List<Module> UserModules {
            get {
                if (this.userModules == null) {
                    string jsonText = this.Claims.FirstOrDefault(f => f.Type == "usermodules").Value;
                    if (!string.IsNullOrEmpty(jsonText))
                    {
                        // Same caching as UserCompanies; each comma-separated name is parsed
                        // case-insensitively into Module, and an unknown name makes Enum.Parse
                        // throw.
                        this.userModules = jsonText.Split(',').Select(s => (Module)Enum.Parse(typeof(Module), s, true)).ToList();
                    }
                }

                return this.userModules;
            }
        }

        /// <summary>
        /// Per-tenant folder under the storage root, e.g. root/42 for master company 42, so it
        /// needs an authenticated request; the logo and template folders below are shared by all
        /// companies and read no claims.
        /// </summary>
        public string FullStoragePath => Path.Combine(AppSetting.StoragePath, MasterCompanyId.ToString());
        public string LogoStoragePath => Path.Combine(AppSetting.StoragePath , "CompanyLogo");
        public string TemplatePath => Path.Combine(AppSetting.StoragePath, "Templates");

        /// <summary>
        /// Only this constructor assigns AuthContext; it also builds the logger from the same auth
        /// context.
        /// </summary>
        public Base(MELTANIAAuthDatabaseContext authContext, MELTANIADatabaseContext dbContext, AppSetting appSetting, IHttpContextAccessor httpContextAccessor) {
            this.HttpContext = httpContextAccessor.HttpContext;
            this.AuthContext = authContext;
            this.DbContext = dbContext;
            this.AppSetting = appSetting;
            // Every constructor creates its own mailer from the settings, so Mailer is set
            // whichever constructor is used.
            this.Mailer = new MailerBO(this.AppSetting);
            this.Logger = new LoggerBO(authContext, appSetting, httpContextAccessor);
        }

        /// <summary>
        /// Leaves AuthContext, FDbContext and Logger null.
        /// </summary>
        public Base(MELTANIADatabaseContext dbContext, AppSetting appSetting, IHttpContextAccessor httpContextAccessor) {
            this.HttpContext = httpContextAccessor.HttpContext;
            this.DbContext = dbContext;
            this.AppSetting = appSetting;
            this.Mailer = new MailerBO(this.AppSetting);
        }

        /// <summary>
        /// Sets both the main and forex contexts; AuthContext and Logger stay null.
        /// </summary>
        public Base(MELTANIADatabaseContext dbContext, MELTANIAForexDatabaseContext fdbContext, AppSetting appSetting, IHttpContextAccessor httpContextAccessor) {
            this.HttpContext = httpContextAccessor.HttpContext;
            this.DbContext = dbContext;
            this.FDbContext = fdbContext;
            this.AppSetting = appSetting;
            this.Mailer = new MailerBO(this.AppSetting);
        }

        public Base(MELTANIAAuthDatabaseContext authContext, MELTANIADatabaseContext dbContext, MELTANIAForexDatabaseContext fdbContext, AppSetting appSetting, IHttpContextAccessor httpContextAccessor) {
            this.HttpContext = httpContextAccessor.HttpContext;
            this.DbContext = dbContext;
            this.FDbContext = fdbContext;
            this.AppSetting = appSetting;
            this.Mailer = new MailerBO(this.AppSetting);
            this.Logger = new LoggerBO(authContext, appSetting, httpContextAccessor);
        }

        /// <summary>
        /// Stores this context in FDbContext; DbContext stays null, so the Get*Id lookups and
        /// GetDefaultCurrency are not usable on such an instance.
        /// </summary>
        public Base(MELTANIAForexDatabaseContext dbContext, AppSetting appSetting, IHttpContextAccessor httpContextAccessor) {
            this.HttpContext = httpContextAccessor.HttpContext;
            this.FDbContext = dbContext;
            this.AppSetting = appSetting;
            this.Mailer = new MailerBO(this.AppSetting);
        }

        /// <summary>
        /// Settings-only instance: every database context and the logger stay null, leaving the
        /// claim readers, path properties and pure helpers usable.
        /// </summary>
        public Base(AppSetting appSetting, IHttpContextAccessor httpContextAccessor) {
            this.HttpContext = httpContextAccessor.HttpContext;
            this.AppSetting = appSetting;
            this.Mailer = new MailerBO(this.AppSetting);
        }

        /// <summary>
        /// Message builders for the validation errors thrown below; MismatchValue returns the same
        /// text as InvalidValue.
        /// </summary>
        public string MissingValue(string property) {
            return $"Please supply {property}";
        }

        public string InvalidValue(string property) {
            return $"Please supply valid {property}";
        }

        public string MismatchValue(string property) {
            return $"Please supply valid {property}";
        }

        public string MaskAccountNo(string accountNo) {
            return MaskValue(accountNo, 4);
        }

        /// <summary>
        /// Keeps the last lastDigit characters and replaces the rest with stars, e.g.
        /// ("1234567890", 4) gives "******7890". A value no longer than lastDigit comes back
        /// unmasked, and null or empty gives an empty string.
        /// </summary>
        public string MaskValue(string value, int lastDigit) {
            if (string.IsNullOrEmpty(value)) {
                return string.Empty;
            }

            if (value.Length > lastDigit) {
                return $"{new string('*', value.Length - lastDigit)}{value.Substring(value.Length - lastDigit)}";
            }

            return value;
        }

        public static readonly decimal Volatility = 6;
        public static readonly decimal Interest = 3;

        /// <summary>
        /// Steps one calendar month at a time from startDate while still on or before endDate,
        /// comparing full date-times, not just months. The day of month therefore matters: starting
        /// on the 15th and ending on the 10th three months later yields three entries, because the
        /// fourth step lands on the 15th, after the end. AddMonths clamps to shorter months, so a
        /// start on the 31st drifts to an earlier day and never returns to it. An endDate before
        /// startDate yields an empty list.
        /// </summary>
        public static List<MonthYear> GetMonthYearList(DateTime startDate, DateTime endDate) {
            DateTime date = startDate;
            DateTime endingDate = endDate;

            var monthYears = new List<MonthYear>();

            for (; date <= endingDate; date = date.AddMonths(1)) {
                var monthYear = new MonthYear();
                monthYear.Month = date.Month;
                monthYear.Year = date.Year;
                monthYears.Add(monthYear);
            }

            return monthYears;
        }

        /// <summary>
        /// Financial-year order runs April through December, then January through March; any other
        /// YearType gives 1 to 12. Position 0 is therefore month 4 for a financial year and month 1
        /// otherwise.
        /// </summary>
        public List<int> GetMonths(YearType yearType) {
            var months = new List<int>();

            if (yearType == YearType.FinancialYear) {
                months.Add(4);
                months.Add(5);
                months.Add(6);
                months.Add(7);
                months.Add(8);
                months.Add(9);
                months.Add(10);
                months.Add(11);
                months.Add(12);

                months.Add(1);
                months.Add(2);
                months.Add(3);
            }
            else {
                for (int j = 1; j <= 12; j++) {
                    months.Add(j);
                }
            }

            return months;
        }

        /// <summary>
        /// Null becomes 0; the same rule repeats below for long and int.
        /// </summary>
        public decimal NullToZero(decimal? value) {
            if (!value.HasValue) {
                return default(decimal);
            }

            return value.Value;
        }

        public long NullToZero(long? value) {
            if (!value.HasValue) {
                return default(long);
            }

            return value.Value;
        }

        public int NullToZero(int? value) {
            if (!value.HasValue) {
                return default(int);
            }

            return value.Value;
        }

        /// <summary>
        /// Counts fractional digits from the printed fraction: Remainder(v, 1) prints as "0.xxxx",
        /// so its length minus two is the digit count. For 2.123456 the fraction prints "0.123456",
        /// 8 - 2 = 6 &gt; 4, so the value rounds half away from zero to 2.1235. A value of 2.12 has
        /// 2 digits and is returned unchanged. A whole number prints "0", giving -1, so it is never
        /// rounded; null gives 0.
        /// </summary>
        public decimal ToDecimal(decimal? value, int decimals = 4) {
            if (value.HasValue) {
                if (decimal.Remainder(value.Value, 1).ToString().Length - 2 > decimals) {
                    return decimal.Round(value.Value, decimals, MidpointRounding.AwayFromZero);
                }

                return value.Value;
            }

            return decimal.Zero;
        }

        /// <summary>
        /// Formats with Indian digit grouping from the hi-IN culture and at most two decimals, e.g.
        /// 1234567.891 becomes "12,34,567.89". The # placeholders print nothing for zero, so 0
        /// gives an empty string, as null does.
        /// </summary>
        public string FormatValue(decimal? value) {
            if (value.HasValue) {
                return value.Value.ToString("#,#.##", CultureInfo.CreateSpecificCulture("hi-IN"));
            }

            return string.Empty;
        }

        public bool ToBool(bool? value) {
            if (!value.HasValue) {
                return false;
            }

            return value.Value;
        }

        /// <summary>
        /// Parses the object's text under the current culture with NumberStyles.Any, so signs,
        /// group separators, currency symbols and exponents are accepted, then trims the result to
        /// four decimals via ToDecimal. Text that fails to parse gives 0 because TryParse resets
        /// the out value. A null argument throws on ToString inside the try and also gives 0.
        /// </summary>
        public decimal ParseDecimal(object value) {
            decimal decimalValue = default(decimal);
            try {
                if (decimal.TryParse(value.ToString(), NumberStyles.Any, CultureInfo.CurrentCulture, out decimalValue)) {
                    return ToDecimal(decimalValue, 4);
                }
            }
            catch {
            }
            return decimalValue;
        }

        /// <summary>
        /// Lowercases with the current culture; null gives an empty string through ToString below.
        /// </summary>
        public string ToLower(object value) {
            var returnValue = string.Empty;
            try {
                returnValue = this.ToString(value).ToLower();
            }
            catch {
            }
            return returnValue;
        }

        /// <summary>
        /// Null gives an empty string rather than null, so callers can chain string methods on the
        /// result.
        /// </summary>
        public string ToString(object value) {
            var returnValue = string.Empty;
            try {
                if (value != null) {
                    returnValue = Convert.ToString(value);
                }
            }
            catch {
            }
            return returnValue;
        }

        /// <summary>
        /// Removes every space character, not only leading and trailing ones, e.g. "AB 12 CD"
        /// becomes "AB12CD"; the final Trim then strips remaining edge whitespace such as tabs.
        /// </summary>
        public String TrimString(object value) {
            var returnValue = this.ToString(value);
            if (!string.IsNullOrEmpty(returnValue)) {
                returnValue = returnValue.Replace(" ", string.Empty).Trim();
            }
            return returnValue;
        }

        /// <summary>
        /// Returns null for null, empty text, DateTime.MinValue, or anything Convert.ToDateTime
        /// cannot read, because the conversion exception is swallowed; text is read using the
        /// current culture.
        /// </summary>
        public DateTime? ParseDateTime(object value) {
            DateTime? dateValue = default(DateTime?);
            try {
                if (value != null && !string.IsNullOrEmpty(value.ToString())) {
                    dateValue = Convert.ToDateTime(value);
                    if (dateValue.HasValue && dateValue.Value == DateTime.MinValue) {
                        dateValue = default(DateTime?);
                    }
                }
            }
            catch {
            }
            return dateValue;
        }

        /// <summary>
        /// True only when both strings are non-empty and equal after trimming, ignoring case by
        /// ordinal rules. So " Abc" matches "aBC ", but two empty strings do not match. The
        /// overloads below convert the object side with ToString and return false for a null object
        /// before delegating here.
        /// </summary>
        public bool Compare(string a, string b) {
            var returnValue = false;
            if (!string.IsNullOrEmpty(a) && !string.IsNullOrEmpty(b)) {
                returnValue = string.Compare(a.Trim(), b.Trim(), StringComparison.OrdinalIgnoreCase) == 0;
            }
            return returnValue;
        }
        
        public bool Compare(string a, object b) {
            var returnValue = false;
            if (b != null) {
                returnValue = Compare(a, b?.ToString());
            }
            return returnValue;
        }

        public bool Compare(object a, string b) {
            var returnValue = false;
            if (a != null) {
                returnValue = Compare(a?.ToString(), b);
            }
            return returnValue;
        }

        /// <summary>
        /// A null long becomes a null first string, so the result is false whatever b holds.
        /// </summary>
        public bool Compare(long? a, object b) {
            var returnValue = false;
            if (b != null) {
                returnValue = Compare(a.HasValue ? a.Value.ToString() : null, b?.ToString());
            }
            return returnValue;
        }

        /// <summary>
        /// DBNull counts as missing, so values read from data readers can be tested the same way as
        /// plain nulls and empty text.
        /// </summary>
        public bool HasValue(object a) {
            var returnValue = true;
            if (a == null || a is DBNull || string.IsNullOrEmpty(a.ToString())) {
                returnValue = false;
            }
            return returnValue;
        }

        /// <summary>
        /// Matches the user name against AuthContext.Users case-insensitively by lowercasing both
        /// sides inside the query.
        /// </summary>
        public bool IsUserExists(string emailId) {
            try {
                var returnValue = false;
                if (this.AuthContext.Users.Where(f => f.UserName.ToLower() == emailId.ToLower()).FirstOrDefault() != null) {
                    returnValue = true;
                }
                return returnValue;
            }
            catch (Exception exception) {
                throw exception;
            }
        }

        /// <summary>
        /// Validation runs first and in this order: password present, confirmation present, both
        /// equal, then Validations.IsValidPassword, whose message becomes the ExceptionEx text.
        /// Nothing is read or written until all four pass. The password then goes through
        /// RfcEncrypt, and both the salt and hash it returns are stored on the non-deleted user
        /// with this guid, along with the two reset flags passed in. Returns null when no such user
        /// exists.
        /// </summary>
        public User UpdateUserPassword(Guid userGuid, string password, string confirmPassword, bool isPasswordResetRequired = false, bool isPasswordResetCodeUsed = false) {
            try {
                if (string.IsNullOrEmpty(password)) {
                    throw new Exception(this.MissingValue("Password"));
                }

                if (string.IsNullOrEmpty(confirmPassword)) {
                    throw new Exception(this.MissingValue("Confirm Password"));
                }

                if (password != confirmPassword) {
                    throw new Exception("Confirm password did not match.");
                }

                var message = string.Empty;
                if (!Validations.IsValidPassword(password, out message)) {
                    throw new ExceptionEx(message);
                }

                var encryption = new Encryption();
                var passwordCrypt = encryption.RfcEncrypt(password, "");

                // Users marked deleted are skipped, so for them the method returns null.
                var userEntity = this.AuthContext.Users.Where(f => f.UserGuid == userGuid && f.IsDeleted == false).FirstOrDefault();
                if (userEntity != null) {
                    userEntity.PasswordSalt = passwordCrypt.PasswordSalt;
                    userEntity.PasswordHash = passwordCrypt.PasswordHash;
                    userEntity.IsPasswordResetRequired = isPasswordResetRequired;
                    userEntity.IsPasswordResetCodeUsed = isPasswordResetCodeUsed;
                    // IsAuthenticated is checked first because UserGuid reads Claims, which throws
                    // for an anonymous request; in that case the previous UpdatedByGuid is kept.
                    userEntity.UpdatedByGuid = this.IsAuthenticated ? this.UserGuid : userEntity.UpdatedByGuid;
                    this.AuthContext.SaveChanges();
                    return Common.PropertyEx.Copy<User>(userEntity);
                }

                return null;
            }
            catch (Exception exception) {
                throw exception;
            }
        }

        /// <summary>
        /// Also matches the master company itself, not only companies under it. Like every Get*Id
        /// lookup below, it reads MasterCompanyId from claims and so needs an authenticated
        /// request. When no row matches, FirstOrDefault on the projected id returns 0, which
        /// callers can test for.
        /// </summary>
        public long GetCompanyId(Guid? companyGuid) {
            try {
                return this.DbContext.Companies.Where(f => f.CompanyGuid == companyGuid && (f.CompanyId == MasterCompanyId || f.MasterCompanyId == MasterCompanyId) && f.IsDeleted == false).Select(s => s.CompanyId).FirstOrDefault();
            }
            catch (Exception exception) {
                throw exception;
            }
        }

        public long GetDivisionId(Guid? divisionGuid) {
            try {
                // This lookup and the ones after it match only rows whose own MasterCompanyId
                // equals the caller's, unlike GetCompanyId.
                return this.DbContext.CompanyDivisions.Where(f => f.DivisionGuid == divisionGuid && f.MasterCompanyId == MasterCompanyId && f.IsDeleted == false).Select(s => s.DivisionId).FirstOrDefault();
            }
            catch (Exception exception) {
                throw exception;
            }
        }

        public long GetMarketingUserId(Guid? marketingUserGuid) {
            try {
                return this.DbContext.MarketingUsers.Where(f => f.MarketingUserGuid == marketingUserGuid && f.MasterCompanyId == MasterCompanyId && f.IsDeleted == false).Select(s => s.MarketingUserId).FirstOrDefault();
            }
            catch (Exception exception) {
                throw exception;
            }
        }

        public long GetOrderId(Guid? orderGuid) {
            try {
                return this.DbContext.Orders.Where(f => f.OrderGuid == orderGuid && f.MasterCompanyId == MasterCompanyId && f.IsDeleted == false).Select(s => s.OrderId).FirstOrDefault();
            }
            catch (Exception exception) {
                throw exception;
            }
        }

        public long GetShipmentId(Guid? shipmentGuid) {
            try {
                // The tenant check goes through the parent Order's MasterCompanyId;
                // GetForwardItemId does the same through its Forward.
                return this.DbContext.Shipments.Where(f => f.ShipmentGuid == shipmentGuid && f.Order.MasterCompanyId == MasterCompanyId && f.IsDeleted == false).Select(s => s.ShipmentId).FirstOrDefault();
            }
            catch (Exception exception) {
                throw exception;
            }
        }

        public long GetInvoiceId(Guid? invoiceGuid) {
            try {
                return this.DbContext.Invoices.Where(f => f.InvoiceGuid == invoiceGuid && f.MasterCompanyId == MasterCompanyId && f.IsDeleted == false).Select(s => s.InvoiceId).FirstOrDefault();
            }
            catch (Exception exception) {
                throw exception;
            }
        }

        public long GetUserId(Guid? userGuid) {
            try {
                return this.DbContext.Users.Where(f => f.UserGuid == userGuid && f.MasterCompanyId == MasterCompanyId && f.IsDeleted == false).Select(s => s.UserId).FirstOrDefault();
            }
            catch (Exception exception) {
                throw exception;
            }
        }

        public long GetClientId(Guid? clientGuid) {
            try {
                return this.DbContext.Clients.Where(f => f.ClientGuid == clientGuid && f.MasterCompanyId == MasterCompanyId && f.IsDeleted == false).Select(s => s.ClientId).FirstOrDefault();
            }
            catch (Exception exception) {
                throw exception;
            }
        }

        public long GetBrandId(Guid? brandGuid) {
            try {
                return this.DbContext.Brands.Where(f => f.BrandGuid == brandGuid && f.MasterCompanyId == MasterCompanyId && f.IsDeleted == false).Select(s => s.BrandId).FirstOrDefault();
            }
            catch (Exception exception) {
                throw exception;
            }
        }

        public long GetProductId(Guid? productGuid) {
            try {
                return this.DbContext.Products.Where(f => f.ProductGuid == productGuid && f.MasterCompanyId == MasterCompanyId && f.IsDeleted == false).Select(s => s.ProductId).FirstOrDefault();
            }
            catch (Exception exception) {
                throw exception;
            }
        }

        public long GetBankId(Guid? bankGuid) {
            try {
                return this.DbContext.Banks.Where(f => f.BankGuid == bankGuid && f.MasterCompanyId == MasterCompanyId && f.IsDeleted == false).Select(s => s.BankId).FirstOrDefault();
            }
            catch (Exception exception) {
                throw exception;
            }
        }

        public long GetForwardId(Guid? forwardGuid) {
            try {
                return this.DbContext.Forwards.Where(f => f.ForwardGuid == forwardGuid && f.MasterCompanyId == MasterCompanyId && f.IsDeleted == false).Select(s => s.ForwardId).FirstOrDefault();
            }
            catch (Exception exception) {
                throw exception;
            }
        }

        public long GetForwardItemId(Guid? forwardItemGuid) {
            try {
                return this.DbContext.ForwardItems.Where(f => f.ForwardItemGuid == forwardItemGuid && f.Forward.MasterCompanyId == MasterCompanyId && f.IsDeleted == false).Select(s => s.ForwardItemId).FirstOrDefault();
            }
            catch (Exception exception) {
                throw exception;
            }
        }

        public long GetBorrowingId(Guid? borrowingGuid) {
            try {
                return this.DbContext.Borrowings.Where(f => f.BorrowingGuid == borrowingGuid && f.MasterCompanyId == MasterCompanyId && f.IsDeleted == false).Select(s => s.BorrowingId).FirstOrDefault();
            }
            catch (Exception exception) {
                throw exception;
            }
        }

        public long GetRemittancePaymentId(Guid? remittancePaymentGuid) {
            try {
                return this.DbContext.RemittancePayments.Where(f => f.RemittancePaymentGuid == remittancePaymentGuid && f.MasterCompanyId == MasterCompanyId && f.IsDeleted == false).Select(s => s.RemittancePaymentId).FirstOrDefault();
            }
            catch (Exception exception) {
                throw exception;
            }
        }

        /// <summary>
        /// Finds the currency set on the company with this guid, provided the currency is active
        /// and the company not deleted, and maps it to the view model; returns null when no row
        /// matches.
        /// </summary>
        public Currency GetDefaultCurrency(Guid? companyGuid) {
            var entity = (from c in this.DbContext.Currencies
                         join co in this.DbContext.Companies on c.CurrencyId equals co.CurrencyId
                         where co.CompanyGuid == companyGuid && c.IsActive == true && co.IsDeleted == false
                         select c).FirstOrDefault();

            return entity == null ? null : this.ToView(entity);
        }

        public long GetVesselId(Guid? vesselGuid) {
            try {
                return this.DbContext.Vessels.Where(f => f.VesselGuid == vesselGuid && f.MasterCompanyId == MasterCompanyId && f.IsDeleted == false).Select(s => s.VesselId).FirstOrDefault();
            }
            catch (Exception exception) {
                throw exception;
            }
        }

        public Rate GetRate(Currency fromCurrency, Currency toCurrency) {
            return new Rate() {
                TodaysRate = 74.50M,
                PremiumRate = 72.2M,
                SpotRate = 74.2M,
                ForwardRate = 73.5M
            };
        }

        /// <summary>
        /// Copies only the id, code, symbol and type.
        /// </summary>
        public Currency ToView(CurrencyEntity entity) {
            return new Currency() {
                CurrencyId = entity.CurrencyId,
                CurrencyCode = entity.CurrencyCode,
                CurrencySymbol = entity.CurrencySymbol,
                CurrencyType = entity.CurrencyType
            };
        }

        /// <summary>
        /// Suffix test, made case-insensitive by uppercasing: "usdinr" is INR. "USDINRCOMP" ends
        /// with "COMP", not "INR", so it is the second clause that counts it as INR.
        /// </summary>
        public bool IsINR(string currency) {
            if (string.IsNullOrEmpty(currency)) {
                return false;
            }

            return currency.ToUpper().EndsWith("INR") || currency.ToUpper().EndsWith("INRCOMP");
        }

        public bool IsINRCOMP(string currency) {
            if (string.IsNullOrEmpty(currency)) {
                return false;
            }

            return currency.ToUpper().EndsWith("INRCOMP");
        }

        /// <summary>
        /// Prefix tests, so "GBPINRCOMP" counts as GBPINR as well as INR and INRCOMP; one value can
        /// satisfy several of these checks at once.
        /// </summary>
        public bool IsGBPINR(string currency) {
            if (string.IsNullOrEmpty(currency)) {
                return false;
            }

            return currency.ToUpper().StartsWith("GBPINR");
        }

        public bool IsUSDINR(string currency) {
            if (string.IsNullOrEmpty(currency)) {
                return false;
            }

            return currency.ToUpper().StartsWith("USDINR");
        }

        public bool IsEURINR(string currency) {
            if (string.IsNullOrEmpty(currency)) {
                return false;
            }

            return currency.ToUpper().StartsWith("EURINR");
        }

        public bool IsEURUSD(string currency) {
            if (string.IsNullOrEmpty(currency)) {
                return false;
            }

            return currency.ToUpper().StartsWith("EURUSD");
        }

        /// <summary>
        /// A null model passes without checks. Email is required and must be well formed; the
        /// confirmation is checked only when supplied and must then equal the email exactly,
        /// including case. First and last name must pass IsValidString; every other field is
        /// optional and checked only when non-empty. The first failing rule throws an Exception
        /// whose message comes from MissingValue, InvalidValue or MismatchValue, so later fields
        /// are not examined.
        /// </summary>
        public void ValidateModel(Contact model) {
            if (model != null) {
                if (!Validations.IsValidString(model.EmailAddress)) {
                    throw new Exception(this.MissingValue("Email Address"));
                }

                if (!Validations.IsValidEmailAddress(model.EmailAddress)) {
                    throw new Exception(this.InvalidValue("Email Address"));
                }

                if (!string.IsNullOrEmpty(model.ConfirmEmailAddress) && !Validations.IsValidEmailAddress(model.ConfirmEmailAddress)) {
                    throw new Exception(this.InvalidValue("Confirm Email Address"));
                }

                if (!string.IsNullOrEmpty(model.ConfirmEmailAddress) && model.EmailAddress != model.ConfirmEmailAddress) {
                    throw new Exception(this.MismatchValue("Confirm Email Address"));
                }

                if (!Validations.IsValidString(model.FirstName)) {
                    throw new Exception(this.InvalidValue("First Name"));
                }

                if (!Validations.IsValidString(model.LastName)) {
                    throw new Exception(this.InvalidValue("Last Name"));
                }

                if (!string.IsNullOrEmpty(model.JobTitle)) {
                    if (!Validations.IsValidString(model.JobTitle)) {
                        throw new Exception(this.InvalidValue("Job Title"));
                    }
                }

                if (!string.IsNullOrEmpty(model.CompanyName)) {
                    if (!Validations.IsValidString(model.CompanyName)) {
                        throw new Exception(this.InvalidValue("Company Name"));
                    }
                }

                if (!string.IsNullOrEmpty(model.ContactNumber)) {
                    if (!Validations.IsValidString(model.ContactNumber)) {
                        throw new Exception(this.InvalidValue("Contact Number"));
                    }
                }

                if (!string.IsNullOrEmpty(model.FaxNumber)) {
                    if (!Validations.IsValidString(model.FaxNumber)) {
                        throw new Exception(this.InvalidValue("Fax Number"));
                    }
                }

                if (!string.IsNullOrEmpty(model.MobileNumber)) {
                    if (!Validations.IsValidString(model.MobileNumber)) {
                        throw new Exception(this.InvalidValue("Mobile Number"));
                    }
                }

                if (!string.IsNullOrEmpty(model.Remarks)) {
                    if (!Validations.IsValidString(model.Remarks)) {
                        throw new Exception(this.InvalidValue("Remarks"));
                    }
                }
            }
        }

        /// <summary>
        /// Every field is optional here: each is checked with IsValidString only when non-empty,
        /// the country only when both it and its name are present, and a null model passes.
        /// </summary>
        public void ValidateModel(Address model) {
            if (model != null) {
                if (!string.IsNullOrEmpty(model.AddressName)) {
                    if (!Validations.IsValidString(model.AddressName)) {
                        throw new Exception(this.InvalidValue("Address Name"));
                    }
                }

                if (!string.IsNullOrEmpty(model.AddressLine1)) {
                    if (!Validations.IsValidString(model.AddressLine1)) {
                        throw new Exception(this.InvalidValue("Address Line1"));
                    }
                }

                if (!string.IsNullOrEmpty(model.AddressLine2)) {
                    if (!Validations.IsValidString(model.AddressLine2)) {
                        throw new Exception(this.InvalidValue("Address Line2"));
                    }
                }

                if (!string.IsNullOrEmpty(model.AddressLine3)) {
                    if (!Validations.IsValidString(model.AddressLine3)) {
                        throw new Exception(this.InvalidValue("Address Line3"));
                    }
                }

                if (!string.IsNullOrEmpty(model.City)) {
                    if (!Validations.IsValidString(model.City)) {
                        throw new Exception(this.InvalidValue("City"));
                    }
                }

                if (!string.IsNullOrEmpty(model.Region)) {
                    if (!Validations.IsValidString(model.Region)) {
                        throw new Exception(this.InvalidValue("Region"));
                    }
                }

                if (!string.IsNullOrEmpty(model.PostCode)) {
                    if (!Validations.IsValidString(model.PostCode)) {
                        throw new Exception(this.InvalidValue("Post Code"));
                    }
                }

                if (model.Country != null && !string.IsNullOrEmpty(model.Country.CountryName)) {
                    if (!Validations.IsValidString(model.Country.CountryName)) {
                        throw new Exception(this.InvalidValue("Country Name"));
                    }
                }

                if (!string.IsNullOrEmpty(model.Remarks)) {
                    if (!Validations.IsValidString(model.Remarks)) {
                        throw new Exception(this.InvalidValue("Remarks"));
                    }
                }
            }
        }
    }
}
