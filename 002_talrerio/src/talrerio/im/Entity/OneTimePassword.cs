/*
 * Wrapper and payload for a one-time password exchange, pairing an email id and a
 * terms-and-conditions id with the code.
 */
namespace talrerio.im.Entity
{
    public class OneTimePasswords
    {
        public OneTimePassword OneTimePassword { get; set; }
    }
    public class OneTimePassword
    {
        public string _EmailId { get; set; }
        public string _TermsConditionId { get; set; }
        public string _OTP { get; set; }
    }

}
