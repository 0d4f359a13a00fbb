using System;
using System.Collections.Generic;
using LanneDor.MELTANIA.Common;

namespace LanneDor.MELTANIA.ViewModels
{
    /// <summary>
    /// A user of a tenant. Copied by name from and to UserEntity/AuthUserEntity
    /// (Copy&lt;User&gt;(), CopyToEntity&lt;UserEntity&gt;()), so the names follow the entities.
    /// </summary>
    public class User
    {
        public Guid? UserGuid { get; set; }

        public string UserName { get; set; }

        public UserRole Role { get; set; }

        public bool? IsPasswordResetRequired { get; set; }

        public Company MasterCompany { get; set; }

        public Contact Contact { get; set; }

        public Address Address { get; set; }

        public List<Module> Modules { get; set; }

        public List<Guid> CompanyList { get; set; }

        public bool? IsApproved { get; set; }

        public bool? IsLocked { get; set; }

        public DateTime? ActivatedOn { get; set; }

        public Guid? RegistrationGuid { get; set; }

        public string OldPassword { get; set; }

        public string Password { get; set; }

        public string ConfirmPassword { get; set; }
    }

    /// <summary>
    /// The signed-in user, serialised as JSON into the 'userauth' claim.
    /// </summary>
    public class UserAuth
    {
        public string UserName { get; set; }

        public string EmailId { get; set; }

        public UserRole Role { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string Token { get; set; }

        public DateTime Timestamp { get; set; }

        public List<Module> Modules { get; set; }
    }

    /// <summary>
    /// Sign-in credentials.
    /// </summary>
    public class AuthCreds
    {
        public string UserName { get; set; }

        public string Password { get; set; }
    }

    /// <summary>
    /// Per-user stored data of one UserDataType.
    /// </summary>
    public class UserData
    {
        public UserDataType UserDataType { get; set; }

        public string Data { get; set; }

        public string JSONData { get; set; }
    }
}
