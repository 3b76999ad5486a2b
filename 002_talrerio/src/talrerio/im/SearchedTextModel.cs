/*
 * Holds one recent search text and the index that the cell template binds into each row's
 * automation ids.
 */
namespace talrerio.im
{
    public class SearchedTextModel
    {
        public string text { get; set; }
        public int AutomationIndex { get; set; }

        public SearchedTextModel()
        {
        }
    }
}
