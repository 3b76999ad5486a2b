/*
 * Subclasses the Xamarin.Forms ListView without adding any behavior of its own.
 */
using Xamarin.Forms;

namespace talrerio.im.Controls
{
    public class SyncListView : ListView
    {
        /// <summary>
        /// Runs only the base ListView constructor, so its defaults apply.
        /// </summary>
        public SyncListView() {
        }
    }
}
