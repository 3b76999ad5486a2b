/*
 * Contract exposing one call that closes the running application.
 */
namespace QuasaLio
{
    public interface ICloseApplication
    {
        void CloseApplication();
    }
}
