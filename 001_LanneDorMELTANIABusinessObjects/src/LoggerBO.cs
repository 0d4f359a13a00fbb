/*
 * Records one audit row per call. Every public SaveLog overload forwards to the private Write and
 * passes null for each argument it does not take. Write builds an AuditLogEntity and fills the
 * user, client address, host and user agent from the HTTP context when there is one. It then saves
 * the row at once. A model is serialised to JSON and stored encrypted only when an encryption key
 * is set. The HTTP context is captured once in the constructor, so each row describes the request
 * that was current when the logger was built.
 */
using System;
using System.Linq;
using LanneDor.MELTANIA.BusinessObjects.Interfaces;
using LanneDor.MELTANIA.Common;
using LanneDor.MELTANIA.DataAccessObjects;
using LanneDor.MELTANIA.EntityModels;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;

namespace LanneDor.MELTANIA.BusinessObjects
{
    /// <summary>
    /// Writes the audit log (one AuditLog row per call) to the auth database. With a signed-in
    /// user the row carries that user and master company; without one, the masterCompanyGuid given.
    /// </summary>
    public class LoggerBO : ILogger
    {
        private readonly MELTANIAAuthDatabaseContext authContext;
        private readonly AppSetting appSetting;
        /// <summary>
        /// Null when there is no accessor or no current request. Every read in Write goes through
        /// null-conditional operators, so logging outside a request still works and leaves those
        /// columns empty.
        /// </summary>
        private readonly HttpContext httpContext;

        public LoggerBO(MELTANIAAuthDatabaseContext authContext, AppSetting appSetting, IHttpContextAccessor httpContextAccessor)
        {
            this.authContext = authContext;
            this.appSetting = appSetting;
            httpContext = httpContextAccessor?.HttpContext;
        }

        public void SaveLog(LogTypes logType, string message, object model, ContractType? contractType = null,
            Guid? refGuid = null, DTable? refType = null, long? size = null, string userName = null, string htmlMessage = null, Guid? masterCompanyGuid = null)
        {
            // This is the only overload that passes every optional value through to Write,
            // including model, htmlMessage and masterCompanyGuid.
            Write(logType, message, model, contractType, refGuid, refType, size, userName, htmlMessage, masterCompanyGuid);
        }

        public void SaveLog(LogTypes logType, string message, ContractType? contractType = null,
            Guid? refGuid = null, DTable? refType = null, long? size = null, string userName = null)
        {
            Write(logType, message, null, contractType, refGuid, refType, size, userName, null, null);
        }

        public void SaveLog(LogTypes logType, string message, object model, Guid? refGuid = null,
            DTable? refType = null, long? size = null, string userName = null)
        {
            Write(logType, message, model, null, refGuid, refType, size, userName, null, null);
        }

        /// <summary>
        /// Here size comes after userName, unlike the other overloads, so positional callers must
        /// follow this order.
        /// </summary>
        public void SaveLog(LogTypes logType, string message, Guid? refGuid = null,
            DTable? refType = null, string userName = null, long? size = null)
        {
            Write(logType, message, null, null, refGuid, refType, size, userName, null, null);
        }

        public void SaveLog(LogTypes logType, string message, string htmlMessage, Guid? refGuid = null,
            DTable? refType = null, string userName = null)
        {
            // A non-empty htmlMessage also sets HasHTMLLog on the row.
            Write(logType, message, null, null, refGuid, refType, null, userName, htmlMessage, null);
        }

        /// <summary>
        /// A call with exactly three arguments whose third is a string binds here, not to the
        /// htmlMessage overload, because C# prefers the candidate that needs no default values. To
        /// log HTML, add another argument or name htmlMessage.
        /// </summary>
        public void SaveLog(LogTypes logType, string message, string userName)
        {
            Write(logType, message, null, null, null, null, null, userName, null, null);
        }

        public void SaveLog(LogTypes logType, string message)
        {
            Write(logType, message, null, null, null, null, null, null, null, null);
        }

        public void SaveLog(LogTypes logType, string message, Guid? masterCompanyGuid, Guid? refGuid = null,
           DTable? refType = null, string userName = null)
        {
            // The masterCompanyGuid given here is used only when no signed-in user supplies a
            // master company claim.
            Write(logType, message, null, null, refGuid, refType, null, userName, null, masterCompanyGuid);
        }

        private void Write(LogTypes logType, string message, object model, ContractType? contractType,
            Guid? refGuid, DTable? refType, long? size, string userName, string htmlMessage, Guid? masterCompanyGuid)
        {
            // Comparing with true turns a null from any missing link (no context, user or
            // identity) into false.
            bool signedIn = httpContext?.User?.Identity?.IsAuthenticated == true;
            // Returns the first claim of that type parsed as a Guid. It returns null when there is
            // no context, the claim is absent or its value is not a Guid.
            Guid? ClaimGuid(string type)
            {
                return Guid.TryParse(httpContext?.User?.Claims.FirstOrDefault(c => c.Type == type)?.Value, out Guid guid) ? guid : null;
            }

            // An explicit userName wins over the identity name. The claim's master company wins
            // over the argument: a signed-in user with a mastercompanyguid claim X and an argument
            // Y stores X, while an anonymous call stores Y. Enum arguments are stored as their
            // integer values.
            var entity = new AuditLogEntity
            {
                LogGuid = Guid.NewGuid(),
                LogType = logType,
                LoggedOn = DateTime.UtcNow,
                LogMessage = message,
                ContractType = (int?)contractType,
                RefGuid = refGuid,
                RefType = (int?)refType,
                Size = size,
                UserName = userName ?? (signedIn ? httpContext.User.Identity.Name : null),
                UserGuid = signedIn ? ClaimGuid("userguid") : null,
                MasterCompanyGuid = (signedIn ? ClaimGuid("mastercompanyguid") : null) ?? masterCompanyGuid,
                HostAddress = httpContext?.Connection?.RemoteIpAddress?.ToString(),
                Dns = httpContext?.Request?.Host.Value,
                UserAgent = httpContext?.Request?.Headers.UserAgent.ToString(),
                HasHTMLLog = !string.IsNullOrEmpty(htmlMessage),
                LogHTML = htmlMessage,
            };

            // Without a key the model is dropped and LogJson stays unset, so no plain-text copy of
            // it is written.
            if (model != null && appSetting?.EncryptionKey != null)
            {
                entity.LogJson = new Encryption(appSetting.EncryptionKey).Encrypt(JsonConvert.SerializeObject(model));
            }

            authContext.Logs.Add(entity);
            // SaveChanges also saves any other pending changes tracked by the shared context, and
            // database errors reach the caller.
            authContext.SaveChanges();
        }
    }
}
