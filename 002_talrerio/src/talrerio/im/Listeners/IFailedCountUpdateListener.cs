/*
 * Callback receiving the latest failed count as an int.
 */
namespace talrerio.im.Listeners
{
    public interface IFailedCountUpdateListener
    {
        void OnFailedCountUpdate(int count);
    }
}
