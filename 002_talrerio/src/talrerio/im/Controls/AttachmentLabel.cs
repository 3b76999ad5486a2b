/*
 * A Label that also carries an attachment's URI, name and downloaded flag.
 */
using Xamarin.Forms;

namespace talrerio.im.Controls
{
    public class AttachmentLabel : Label
    {
        public string URI { get; set; }
        public string AttachmentName { get; set; }
        public bool isDownloaded { get; set; }

    }
}
