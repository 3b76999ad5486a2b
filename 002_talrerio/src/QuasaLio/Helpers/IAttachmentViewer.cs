/*
 * Contract to open a named attachment under a given title.
 */
namespace QuasaLio.Helpers
{
    public interface IAttachmentViewer
    {
        void openAttachment(string name, string title);
    }
}
