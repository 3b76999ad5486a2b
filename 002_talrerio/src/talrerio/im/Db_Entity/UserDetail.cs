/*
 * Maps a user record keyed by user_name, with an optional id, names, password and email, and
 * cascading lists of notifications, permissions and companies.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using SQLite;
using SQLiteNetExtensions.Attributes;


namespace talrerio.im.Db_Entity
{
    public class UserDetail
    {
        [PrimaryKey]
        [NotNull]
        [Unique]
        [MaxLength(256)]
        public string user_name { get; set; }

        public Guid? user_Id { get; set; }

        [MaxLength(256)]
        public string first_name { get; set; }

        [MaxLength(256)]
        public string last_name { get; set; }
        /// <summary>
        /// This NotNull applies to password below despite the blank line, so a user row cannot be
        /// saved without a password.
        /// </summary>
        [NotNull]

        [MaxLength(256)]
        public string password { get; set; }

        [MaxLength(256)]
        public string email { get; set; }

        [OneToMany(CascadeOperations = CascadeOperation.All)]
        public List<Notification> Notifications { get; set; }

        [OneToMany(CascadeOperations = CascadeOperation.All)]
        public List<Permission> Permissions { get; set; }

        [OneToMany(CascadeOperations = CascadeOperation.All)]
        public List<Company> Companies { get; set; }
    }
}
