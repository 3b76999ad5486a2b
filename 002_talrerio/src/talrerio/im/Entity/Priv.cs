/*
 * Privs wraps the list of Priv codes held by User.Privs. Prefs and Security have no members, so
 * they carry nothing but their presence.
 */
using System.Collections.Generic;
namespace talrerio.im.Entity
{
    public class Priv
    {
        public string _Code
        {
            get;
            set;
        }
    }
    public class Privs
    {
        [Newtonsoft.Json.JsonConverterAttribute(typeof(SingleOrArrayConverter<Priv>))]
        public List<Priv> Priv
        {
            get;
            set;
        }
    }
    public class Prefs
    {

    }
    public class Security
    {

    }
}
