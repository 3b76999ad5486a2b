/*
 * Stores a user's identity, password, token, user-name suffix and company fields in SQLite with a
 * remember-me flag, keyed by user name so each user has at most one row.
 */
using System;
using SQLite;

namespace talrerio.im.Db_Entity
{
    public class Session
    {
        [PrimaryKey]
        [Unique]
        public string UserName { get; set; }

        [NotNull]
        public Guid? Id { get; set; }

        [NotNull]
        public string FirstName { get; set; }

        [NotNull]
        public string LastName { get; set; }

        [NotNull]
        public string Password { get; set; }

        [NotNull]
        public string Email { get; set; }

        [NotNull]
        public string Token { get; set; }

        [NotNull]
        public string UserNameSuffix { get; set; }

        public bool IsRememberMe { get; set; }

        public string Mnemonic { get; set; }

        public string ParentCompanyId { get; set; }
    }
}
