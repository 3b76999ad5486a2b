/*
 * Empty class with only a parameterless constructor and no members.
 */
using QuasaLio.BusinessLayer.Entity;

namespace QuasaLio.BusinessLayer.Utility
{
    public class EmailValidation
    {
        public EmailValidation()
        {
        }
    }
}
