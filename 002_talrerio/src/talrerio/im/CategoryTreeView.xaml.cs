/*
 * Shows a popup with a Syncfusion tree of checkable categories, searchable by name. On appearing
 * it reads the stored selection (comma-separated, quoted IDs) from the shared configuration
 * singleton, checks the matching categories and expands every node. Closing gathers the checked
 * nodes and writes their IDs back in that same quoted format, then pops the popup. Typing in the
 * search bar swaps the tree's source for a flat list of categories whose names start with the
 * query, or restores the full list when the text is empty.
 */
using QuasaLio.BusinessLayer.ViewModels;
using talrerio.im.Helpers;
using Rg.Plugins.Popup.Services;
using Syncfusion.TreeView.Engine;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace talrerio.im
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CategoryTreeView : Rg.Plugins.Popup.Pages.PopupPage
    {
        #region | Fields |
        public EventHandler CancelHandler;
        #endregion

        #region | Properties |
        /// <summary>
        /// Holds the current search results, which become the tree's ItemsSource while a query is
        /// active; it is reset to empty on each appearance.
        /// </summary>
        private List<CategoryModel> FilteredCategorySource;
        #endregion

        #region | Events |
        #endregion

        #region | Constructor |
        public CategoryTreeView()
        {
            InitializeComponent();
            TapGestureRecognizer tgr = new TapGestureRecognizer();
        }
        #endregion

        #region | Override Methods |
        protected override async void OnAppearing()
        {
            FilteredCategorySource = new List<CategoryModel>();
            if (!string.IsNullOrWhiteSpace(ConfigurationManager.Instance.Configuration.SelectedCategory))
            {
                // Splitting "'3','7'" gives "'3'" and "'7'", and stripping the quotes yields {3,
                // 7}, which matches the format ClosePopup writes.
                HashSet<string> selectedNodes = new HashSet<string>((from x in ConfigurationManager.Instance.Configuration.SelectedCategory.Split(',') select x.Replace("'", string.Empty)).ToList());
                MarkSelectedNodesChecked(treeView.Nodes, selectedNodes);
            }

            ExpandAllChild(treeView.Nodes);
        }
        #endregion

        #region |Private Methods|
        /// <summary>
        /// Walks every node depth first and sets each category's check state from whether its ID,
        /// as a string, is in the set, so categories not in the set are explicitly unchecked.
        /// </summary>
        private void MarkSelectedNodesChecked(TreeViewNodeCollection nodes, HashSet<string> selectedNodes)
        {
            foreach (TreeViewNode node in nodes)
            {
                if (node.Content is CategoryModel categoryItem)
                {
                    bool isChecked = selectedNodes.Contains(Convert.ToString(categoryItem.ID));
                    categoryItem.ChangedCheckedProperty(isChecked, false);
                }

                // Recurses into children even when this node's content is not a category.
                MarkSelectedNodesChecked(node.ChildNodes, selectedNodes);
            }
        }

        private async void ClosePopup(object sender, EventArgs e)
        {
            var selectedNodes = GetSelectedNodes(treeView.Nodes.ToList());
            if (selectedNodes != null && selectedNodes.Count > 0)
            {
                // Checked IDs 3 and 7 produce "'3','7'": each ID is wrapped in single quotes and
                // joined with commas.
                ConfigurationManager.Instance.Configuration.SelectedCategory = @"'" + string.Join(@"','", selectedNodes.Select(x => x.Content as CategoryModel).Select(x => x.ID)) + @"'";
            }
            else
            {
                // With nothing checked the value is emptied, so the next OnAppearing skips the
                // marking step.
                ConfigurationManager.Instance.Configuration.SelectedCategory = string.Empty;
            }

            // Pops only when there is a popup on the navigation stack.
            if (PopupNavigation.Instance.PopupStack.Count > 0)
            {
                await PopupNavigation.Instance.PopAsync(true);
            }
        }

        private void ExpandAll_Clicked(object sender, EventArgs e)
        {
            ExpandAllChild(treeView.Nodes);
        }

        public void ExpandAllChild(TreeViewNodeCollection nodes)
        {
            foreach (TreeViewNode node in nodes)
            {
                treeView.ExpandNode(node);
                ExpandAllChild(node.ChildNodes);
            }
        }

        private void Collapse_Clicked(object sender, EventArgs e)
        {
            treeView.CollapseAll();
        }

        private void Clear_Clicked(object sender, EventArgs e)
        {
            ClaerAllSelection(treeView.Nodes);
        }

        /// <summary>
        /// Unchecks every category at every depth by setting IsChecked directly; a null collection
        /// ends the recursion.
        /// </summary>
        private void ClaerAllSelection(TreeViewNodeCollection nodes)
        {
            if (nodes == null)
            {
                return;
            }

            foreach (TreeViewNode node in nodes)
            {
                if (node.Content is CategoryModel categoryItem)
                {
                    categoryItem.IsChecked = false;
                }

                ClaerAllSelection(node.ChildNodes);
            }
        }

        /// <summary>
        /// Works level by level: collects the checked nodes at this level, then recurses once on
        /// all their children combined, and an empty or null list returns an empty result. Roots A
        /// (checked) and B, where B has a checked child C, give [A, C].
        /// </summary>
        private List<TreeViewNode> GetSelectedNodes(List<TreeViewNode> inputNodes)
        {
            List<TreeViewNode> selectedNodes = new List<TreeViewNode>();

            if (inputNodes != null && inputNodes.Count > 0)
            {
                foreach (TreeViewNode node in inputNodes)
                {
                    CategoryModel catItem = node.Content as CategoryModel;

                    if (catItem != null && catItem.IsChecked)
                    {
                        selectedNodes.Add(node);
                    }
                }

                selectedNodes.AddRange(GetSelectedNodes(inputNodes?.SelectMany(x => x.ChildNodes).ToList()));
            }

            return selectedNodes;
        }
        #endregion

        #region | Helper Methods |
        public void OnSearchBarTextChanged(object sender, TextChangedEventArgs e)
        {
            var searchQuery = e.NewTextValue;

            if (string.IsNullOrEmpty(searchQuery))
            {
                // An empty query restores the full category list and expands it.
                treeView.ItemsSource = viewModel.Categories;
                treeView.ExpandAll();
                return;
            }
            SearchText(searchQuery);
        }

        public void SearchButtonPressed(object sender, EventArgs e)
        {
        }

        private void SearchText(string searchQuery)
        {
            // Top-level categories match by case-insensitive prefix, so "el" matches
            // "Electronics".
            FilteredCategorySource = viewModel.Categories.Where(x => x.Name.ToLower().StartsWith(searchQuery.ToLower())).ToList();

            foreach (var item in viewModel.Categories)
            {
                // Each subtree is then searched so that matching descendants are added as extra
                // flat entries.
                GetChildNode(item, searchQuery);
            }

            treeView.ItemsSource = FilteredCategorySource;
            treeView.ExpandAll();
        }

        private void GetChildNode(CategoryModel node, string searchText)
        {
            if (node.SubCategories.Count < 0)
            {
                return;
            }

            foreach (var child in node.SubCategories)
            {
                // A matching child is skipped when a category already in the filtered list has it
                // as a direct subcategory, so it shows under that parent instead of appearing a
                // second time at top level.
                if (child.Name.ToLower().StartsWith(searchText.ToLower()) && !FilteredCategorySource.Any(x => x.SubCategories.Contains(child)))
                {
                    FilteredCategorySource.Add(child);
                }

                if (child.SubCategories != null)
                {
                    GetChildNode(child, searchText);
                }
            }
        }
        #endregion
    }
}
