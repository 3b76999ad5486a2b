/*
 * Builds a checkable category tree for display. The constructor loads it in the background. It
 * asks CategoryHelper for item counts, keeps only categories with stock under them, links the flat
 * rows into trees rooted at level 2 and drops hidden roots by name. It then converts the result
 * into CategoryModel nodes that are added to Categories on the main thread. When the user toggles
 * a node, it raises CategoryCheckBoxChanged, and the view model sets the same state on every
 * descendant without raising the event again.
 */
namespace QuasaLio.BusinessLayer.ViewModels
{
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Threading.Tasks;
    using System.ComponentModel;
    using QuasaLio.Helpers;
    using App = talrerio.im.App;
    using EntityCountInfo = talrerio.im.EntityCountInfo;
    using talrerio.im.Helpers;
    using Xamarin.Forms;
    using Xamarin.Forms.Internals;
    using QuasaLio.BusinessLayer.Entity.DeltaEntities;
    using System;
    using System.Collections.Generic;
    using System.Collections.Concurrent;
    using talrerio.im.Entity;
    using System.Runtime.CompilerServices;

    [Preserve(AllMembers = true)]
    public class CategoryViewModel
    {
        /// <summary>
        /// Created up front and never replaced, so bindings can attach before loading finishes.
        /// </summary>
        public ObservableCollection<CategoryModel> Categories { get; set; } = new ObservableCollection<CategoryModel>();

        public CategoryViewModel()
        {
            // Loading runs on a worker thread so the constructor returns at once; Categories fills
            // in later, and items are added on the main thread.
            Task.Run(async () =>
            {
                // The loader is hidden in the finally block, so it closes whether loading succeeds
                // or throws.
                MPLoader.ShowLoader("Loading...");
                try
                {
                    await GetCategories();
                }
                catch (Exception ex)
                {
                    // Errors are only logged; Categories keeps whatever items were queued before
                    // the failure.
                    App.LoggingService.Error(ex.Message + " " + ex.StackTrace);
                }
                finally
                {
                    MPLoader.HideLoader();
                }
            });
        }

        /// <summary>
        /// Handler for every node's CategoryCheckBoxChanged. It finds the node by ID anywhere in
        /// the tree, then sets each direct child's check without raising the event and recurses on
        /// that child. Example: checking A, with child B and grandchild C, sets B and then C, while
        /// only A's change raised the event.
        /// </summary>
        private void SetCheckedBoxes(Guid categorId, bool arg)
        {
            if (Categories != null && Categories.Count > 0)
            {
                var category = GetCateggory(categorId, Categories.ToList());
                if (category != null)
                {
                    foreach (var item in category.SubCategories)
                    {
                        item.ChangedCheckedProperty(arg, false);
                        SetCheckedBoxes(item.ID, arg);
                    }
                }
            }
        }

        /// <summary>
        /// Searches one tree level at a time: first the given list, then every node's subcategories
        /// flattened into the next list.
        /// </summary>
        private CategoryModel GetCateggory(Guid id, List<CategoryModel> categories)
        {
            var category = categories.FirstOrDefault(x => x.ID == id);
            if (category != null)
            {
                return category;
            }

            return GetCateggory(id, categories.SelectMany(x => x.SubCategories).ToList());
        }

        private async Task<ObservableCollection<CategoryModel>> GetCategories()
        {
            var allcategories = string.Join(",", CategoryHelper.AllCategories.Select(x => string.Format("'{0}'", x.ID)));
            var configuration = ConfigurationManager.Instance.Configuration;

            // For a CreateTransfer transaction, the destination and then the source transfer
            // location are passed along with the quoted ID list.
            var itemCountInfo = configuration.TransactionType == TransactionType.CreateTransfer ? await CategoryHelper.GetCateroysItemCountInfo(allcategories, configuration.TransferRequisitionDestinationLocation, configuration.TransferRequisitionSourceLocation) : await CategoryHelper.GetCateroysItemCountInfo(allcategories); // For Transfer Requisition send location

            if (CategoryHelper.AllCategories != null)
            {
                // Filtering runs on the flat list before the tree is built, so a category whose
                // parent was filtered out never reaches the tree.
                var  dbCategories = FilterCategoryBasedOnInventory(CategoryHelper.AllCategories, itemCountInfo);

                var categories = ConvertDbEntitiesToTreeForm(dbCategories);

                // Only root names are matched, since the list holds just the level-2 roots; hidden
                // children stay under their roots.
                categories.RemoveAll(x => ConfigurationManager.Instance.Configuration.HiddenCategoreis.Contains(x.Name));

                var items = categories.OrderBy(x => x.Level).ThenBy(x => x.Name).ToList();

                foreach (var item in ConvetDBEntityTreeToModel(items))
                {
                    // Each add is queued to the UI thread, so the method can return before
                    // Categories holds every root.
                    Device.BeginInvokeOnMainThread(() => Categories.Add(item));
                } 
            }

            return Categories;
        }

        /// <summary>
        /// Keeps a category when the summed count of every category whose ID path contains its ID,
        /// matched by substring, is above zero. Example: counts "3" and "0" sum to 3, so the
        /// category stays; all zeros or no matching rows give 0, so it is dropped. A null
        /// itemCountInfo makes the comparison null, which is not &lt;= 0, so every category is
        /// kept.
        /// </summary>
        private List<Category> FilterCategoryBasedOnInventory(ConcurrentBag<Category> dbCategories, List<EntityCountInfo> itemCountInfo)
        {
            var requierdCategories = new List<Category>();
            foreach (var item in dbCategories)
            {
                string strCategoryId = string.Format("{0}", item.ID);
                var currentCategorysChild = dbCategories.Where(x => x.FullPathBasedOnIds !=  null && x.FullPathBasedOnIds.Contains(strCategoryId)).Select(c => Convert.ToString(c.ID)).ToList();
                if (!(itemCountInfo?.Where(x => currentCategorysChild.Contains(x.Value)).Sum(x => Convert.ToInt32(x.Count)) <= 0))
                { 
                    requierdCategories.Add(item);
                } 
            }

            return requierdCategories;
        }

        /// <summary>
        /// Recursively mirrors each Category and its ordered children; a null list yields an empty
        /// collection, so leaves get an empty SubCategories.
        /// </summary>
        private ObservableCollection<CategoryModel> ConvetDBEntityTreeToModel(List<Category> categories)
        {
            ObservableCollection<CategoryModel> models = new ObservableCollection<CategoryModel>();
            if (categories != null)
            {
                foreach (var item in categories)
                {
                    // Child and Parent owners get their own icons; any other owner value gets
                    // OwnCategory.png.
                    var categoryOwnwer = CategoryHelper.GetCategoryOwnwer(item);
                    CategoryModel subCategoryModel = new CategoryModel()
                    {
                        Name = item.Name,
                        ID = item.ID,
                        SubCategories = ConvetDBEntityTreeToModel(item.Categories?.OrderBy(x => x.Level).ThenBy(x => x.Name).ToList()),
                        CategoryOwnerIdicatorImage = categoryOwnwer == CategoryOwner.Child ? "ChildsCategory.png" : categoryOwnwer == CategoryOwner.Parent ? "ParentsCategory.png" : "OwnCategory.png",
                    };
                    // Wiring every node at every depth to SetCheckedBoxes is what lets a user's
                    // check cascade down.
                    subCategoryModel.CategoryCheckBoxChanged += SetCheckedBoxes;
                    models.Add(subCategoryModel);
                }
            }

            return models;
        }

        /// <summary>
        /// Convert flat categories into tree form
        /// </summary>
        /// <param name="categories">categories</param>
        public List<Category> ConvertDbEntitiesToTreeForm(List<Category> categories)
        {
            // Roots are non-deleted level-2 categories; deleted categories and their subtrees are
            // left out at every depth.
            var convertedCategories = new List<Category>();

            // Get Level 2 category which are main parent category
            foreach (var category in categories.Where(x => x.Level == 2 && !x.IsDeleted))
            {
                CheckIfChildCollectionExiss(category);
                // Clearing first replaces any children the entity already held, so a repeated call
                // on the same entities does not duplicate them.
                category.Categories.Clear();
                category.Categories.AddRange(GetChildCategories(categories, category));
                convertedCategories.Add(category);
            }

            return convertedCategories;
        }

        List<Category> GetChildCategories(List<Category> categories, Category category)
        {
            List<Category> childCategories = new List<Category>();

            // Get category child category
            foreach (var childCategory in categories.Where(c => c.ParentID == category.ID && !c.IsDeleted))
            {
                CheckIfChildCollectionExiss(childCategory);
                childCategory.Categories.Clear();
                childCategory.Categories.AddRange(GetChildCategories(categories, childCategory));
                childCategories.Add(childCategory);
            }

            return childCategories;
        }

        private void CheckIfChildCollectionExiss(Category cat)
        {
            if (cat.Categories == null)
            {
                cat.Categories = new List<Category>();
            }
        }

        /// <summary>
        /// With isSubCategory false, each direct child overwrites the model's Name and ID, so the
        /// last child wins. Every deeper descendant is then added flat to that model's
        /// SubCategories, which must already exist.
        /// </summary>
        private void BindSubcategory(Category item, CategoryModel subCategoryModel, bool isSubCategory = false)
        {
            if (item.Categories != null)
            {
                foreach (var sub in item.Categories)
                {
                    if (isSubCategory)
                    {
                        CategoryModel itemsubcat = new CategoryModel()
                        {
                            Name = sub.Name,
                            ID = sub.ID,
                        };
                        subCategoryModel.SubCategories.Add(itemsubcat);
                    }
                    else
                    {
                        subCategoryModel.Name = sub.Name;
                        subCategoryModel.ID = sub.ID;
                    }
                    BindSubcategory(sub, subCategoryModel, true);
                }
            }
        }
    }

    [Preserve(AllMembers = true)]
    public class CategoryModel : INotifyPropertyChanged
    {
        private string name;
        private String categoryOwnerIdicatorImage;

        public event CategoryCheckBoxChange CategoryCheckBoxChanged;

        private bool isChecked;

        public Guid ID { get; set; }

        public string Name
        {
            get
            {
                return this.name;
            }

            set
            {
                this.name = value;
                this.RaisedOnPropertyChanged("Name");
            }
        }

        public string CategoryOwnerIdicatorImage
        {
            get
            {
                return this.categoryOwnerIdicatorImage;
            }

            set
            {
                this.categoryOwnerIdicatorImage = value;
                this.RaisedOnPropertyChanged("CategoryOwnerIdicatorImage");
            }
        }

        public ObservableCollection<CategoryModel> SubCategories { get; set; }


        public bool IsChecked
        {
            get
            {
                return isChecked;
            }
            set
            {
                // Assigning the current value does nothing; on a real change, exceptions from the
                // cascade handlers are logged and swallowed.
                if (isChecked != value)
                {
                    try
                    {
                        ChangedCheckedProperty(value, true);
                    }
                    catch (Exception ex)
                    {
                        App.LoggingService.Error(ex.Message + " " + ex.StackTrace);
                    }
                }
            }
        }

        /// <summary>
        /// Handler exceptions are logged rather than thrown, so a failing binding cannot stop a
        /// setter.
        /// </summary>
        public void RaisedOnPropertyChanged(string _PropertyName)
        {
            try
            {
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs(_PropertyName));
                }
            }
            catch (Exception ex)
            {
                App.LoggingService.Error(ex.Message + " " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Sets the field without comparing and raises IsChecked each time. It fires
        /// CategoryCheckBoxChanged only when propogateChange is true; SetCheckedBoxes passes false,
        /// so the cascade does not re-trigger itself.
        /// </summary>
        public void ChangedCheckedProperty(bool value, bool propogateChange)
        {
            this.isChecked = value;
            this.RaisedOnPropertyChanged("IsChecked");
            if (propogateChange)
            {
                CategoryCheckBoxChanged?.Invoke(ID, value);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
