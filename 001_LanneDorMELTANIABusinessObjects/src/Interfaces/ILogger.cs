/*
 * Declares eight void SaveLog overloads. They range from message only up to the full form, which
 * adds a model, contract type, reference, size, user name, HTML message and master company Guid.
 */
using System;
using Common = LanneDor.MELTANIA.Common;

namespace LanneDor.MELTANIA.BusinessObjects.Interfaces
{
    public interface ILogger
    {
        void SaveLog(Common.LogTypes logType, string message, object model, Common.ContractType? contractType = null,
            Guid? refGuid = null, Common.DTable? refType = null, long? size = null, string userName = null, string htmlMessage = null, Guid? masterCompanyGuid = null);

        void SaveLog(Common.LogTypes logType, string message, Common.ContractType? contractType = null,
            Guid? refGuid = null, Common.DTable? refType = null, long? size = null, string userName = null);

        void SaveLog(Common.LogTypes logType, string message, object model, Guid? refGuid = null,
            Common.DTable? refType = null, long? size = null, string userName = null);

        /// <summary>
        /// Puts userName before size, where the overloads above put size first, so positional calls
        /// must follow each overload's own order.
        /// </summary>
        void SaveLog(Common.LogTypes logType, string message, Guid? refGuid = null,
            Common.DTable? refType = null, string userName = null, long? size = null);

        void SaveLog(Common.LogTypes logType, string message, string htmlMessage, Guid? refGuid = null,
            Common.DTable? refType = null, string userName = null);

        /// <summary>
        /// A call with three strings binds here, because overload resolution prefers the candidate
        /// that needs no default values. Reaching htmlMessage takes a fourth argument or a named
        /// one.
        /// </summary>
        void SaveLog(Common.LogTypes logType, string message, string userName);

        void SaveLog(Common.LogTypes logType, string message);

        void SaveLog(Common.LogTypes logType, string message, Guid? masterCompanyGuid, Guid? refGuid = null,
           Common.DTable? refType = null, string userName = null);
    }
}
