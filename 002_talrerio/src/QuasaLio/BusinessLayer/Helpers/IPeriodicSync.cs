/*
 * Contract to start and stop a repeating sync.
 */
namespace QuasaLio.BusinessLayer.Helpers
{
    public interface IPeriodicSync
    {
        void InitialisePeriodicSync();
        void StopPeriodicSync();
    }
}
