/*
 * Carries what a login collects as plain strings: user name, password and email, app mode, a
 * custom app URL and user name parts. Nothing here checks them.
 */
using System;
namespace talrerio.im.Entity
{
    /// <summary>
    /// LoginDetails class contains the Login related properties
    /// </summary>
    public class LoginDetails
    {
        public String UserName { get; set; }
        public String Password { get; set; }
        public String AppMode { get; set; }
        public String CustomAppUrl { get; set; }
        public String UserNameSuffix { get; set; }
        public String UserNameIdentifier { get; set; }
        public String Email { get; set; }
    }
}
