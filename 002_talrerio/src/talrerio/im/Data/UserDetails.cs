/*
 * SQLite table row holding one user's login name, password, full name and token, keyed by an
 * auto-incremented integer id.
 */
using SQLite;

using talrerio.im.Entity;

namespace talrerio.im.Data
{
    public class UserDetails
    {
        public UserDetails()
        {
        }

        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public string Userfullname { get; set; }
        public string Token { get; set; }

    }
}
