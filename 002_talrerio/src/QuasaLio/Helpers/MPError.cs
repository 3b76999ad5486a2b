/*
 * Extends the shared error entity with a title string.
 */
namespace QuasaLio.Helpers
{
    public class MPError:talrerio.im.Entity.Error
    {
		public string ErrorTitle { get; set; }
    }
}
