/*
 * Builds, in code, the list cell for one recent search: a single-line, tail-truncated label
 * wrapped in a ViewCell. Text and automation ids are bound by path to the item's text and
 * AutomationIndex properties, so they resolve against whatever object becomes the cell's binding
 * context. Each call to LoadDataTemplate returns a new cell.
 */
using Xamarin.Forms;

namespace talrerio.im
{
    public partial class ItemSearchPage : global::talrerio.im.BasePage
    {
        private sealed partial class RecentSearchCellTemplate
        {
            internal ItemSearchPage root;

            internal object LoadDataTemplate()
            {
                var label = new Label
                {
                    Margin = new Thickness(10, 0, 10, 0),
                    LineBreakMode = LineBreakMode.TailTruncation,
                    FontSize = 15,
                    TextColor = new Color(0.2862745225429535, 0.2862745225429535, 0.2862745225429535, 1),
                    BackgroundColor = Color.White,
                    VerticalTextAlignment = TextAlignment.Center
                };
                // The index is formatted into the id, so an AutomationIndex of 3 gives
                // RecentSearchesListView_ItemNoLabel_3.
                label.SetBinding(Element.AutomationIdProperty, new Binding("AutomationIndex", stringFormat: "RecentSearchesListView_ItemNoLabel_{0}"));
                label.SetBinding(Label.TextProperty, new Binding("text"));

                var cell = new ViewCell();
                AutomationProperties.SetIsInAccessibleTree(cell, true);
                // The cell gets its own id from the same index, for example
                // RecentSearchesListView_ViewCell_3.
                cell.SetBinding(Element.AutomationIdProperty, new Binding("AutomationIndex", stringFormat: "RecentSearchesListView_ViewCell_{0}"));
                cell.View = label;
                return cell;
            }
        }
    }
}
