/*
 * Distinguishes phone (0) from iPad (1).
 */
namespace QuasaLio.Helpers
{
    public enum MPDeviceType
    {
        phone,
        iPad
    }
}
