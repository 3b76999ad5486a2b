/*
 * Android list adapter that renders the DataSource entries of a NativeListView either as item rows
 * or as user rows. The constructor copies the view's Items into tableItems, which every position
 * lookup uses afterwards. GetView reads the current configuration on each call and fills the row's
 * text. It then decides the visibility of the checkbox, quantity, kit indicator and category
 * images, and colors the row's container. Because Android recycles row views, every visual
 * attribute is set on each pass. A checkbox click goes through handleCheckBox, which writes the
 * checked state back to the item and notifies the NativeListView. GetView also records the largest
 * number of visible rows seen in the static numberOfVisibleItems.
 */
using System;
using Android.App;
using Android.OS;
using Android.Widget;
using Android.Views;
using System.Collections.Generic;
using System.Linq;
using talrerio.im.Controls;
using talrerio.im.Entity;
using Android.Views.InputMethods;
using Object = Java.Lang.Object;
using Android.Graphics.Drawables;
using Android.Graphics;
using talrerio.im.Utility;
using talrerio.im.Helpers;
using QuasaLio.Droid;

namespace talrerio.im.Android.Controls
{
    public class NativeAndroidListViewAdapter : BaseAdapter<DataSource>
    {
        private readonly Activity context;
        private Configuration configuration;
        /// <summary>
        /// Filled from view.Items in the constructor; Android positions index straight into this
        /// list.
        /// </summary>
        private List<DataSource> tableItems = new List<DataSource>();
        private Item itemDetails = new Item();
        private User userDetails = new User();
        
        /// <summary>
        /// Static, so it is shared by every adapter instance; it only ever grows, holding the
        /// largest visible-row count seen by any GetView call.
        /// </summary>
        public static int numberOfVisibleItems;
        /// <summary>
        /// Item rows read IsCheckbox from it and checkbox clicks notify it, so an adapter showing
        /// item rows needs a non-null view.
        /// </summary>
        private NativeListView nativeListView;
        private Common utility = new Common();

        /// <summary>
        /// Write-only setter; it only replaces the stored itemDetails field.
        /// </summary>
        public Item itemDetail
        {
            set { itemDetails = value; }
        }

        public User userDetail
        {
            set { userDetails = value; }
        }

        public NativeAndroidListViewAdapter(Activity context, NativeListView view)
            : base()
        {
            this.context = context;

            // With a null view, tableItems stays empty and Count is 0.
            if (view != null)
            {
                this.nativeListView = view;
                // ToList copies the sequence, so items added to or removed from view.Items later
                // are not seen by this adapter.
                this.tableItems = view.Items.ToList();
            }
        }

        public override DataSource this[int position]
        {
            get { return tableItems[position]; }
        }

        /// <summary>
        /// The position itself serves as the id, so ids are not stable across list changes.
        /// </summary>
        public override long GetItemId(int position)
        {
            return position;
        }

        public override int Count
        {
            get { return tableItems.Count; }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // Read on every call, so a change of transaction type or login shows on the next
            // redraw.
            configuration = ConfigurationManager.Instance.Configuration;
            var item = tableItems[position];
            View view = convertView;

            // Item row: convertView is reused when Android supplies one, otherwise the item layout
            // is inflated.
            if (item.itemDetails != null)
            {
                if (view == null) // no view to re-use, create new
                    view = context.LayoutInflater.Inflate(Resource.Layout.ListItemDesign, null);

                view.FindViewById<TextView>(Resource.Id.ListItemId).Text = item.itemDetails?._Id;
                view.FindViewById<TextView>(Resource.Id.ListItemDescription).Text = item.itemDetails?._sDesc;
                view.FindViewById<TextView>(Resource.Id.ListItemCategory).Text = item.itemDetails.CategoryFullName;

                // In cycle counting, a non-blind count shows quantity plus unit, and a blind count
                // shows only the unit. For example, _QOH 5 with unit EA gives "5 EA" in the first
                // case and "EA" in the second.
                if(configuration.TransactionType == TransactionType.CycleCount)
                {
                    if (utility.CanNonBlindCycleCount())
                    {
                        // The first location's unit is shown; a null Locs or a null or empty Loc list leaves
                        // just the quantity followed by a space.
                        view.FindViewById<TextView>(Resource.Id.ListItemQty).Text = item.itemDetails?._QOH + " " + item.itemDetails?.Locs?.Loc?.FirstOrDefault()?._IssueUOM;
                    } else
                    {
                        view.FindViewById<TextView>(Resource.Id.ListItemQty).Text = item.itemDetails?.Locs?.Loc?.FirstOrDefault()?._IssueUOM;
                    }
                }
                else
                {
                    // Other transaction types always show quantity and unit, using the first
                    // location's unit.
                    view.FindViewById<TextView>(Resource.Id.ListItemQty).Text = item.itemDetails?._QOH + " " + item.itemDetails?.Locs?.Loc?.FirstOrDefault()?._IssueUOM;
                }

                var checkbox = view.FindViewById<CheckBox>(Resource.Id.ListItemCheckBox);

                // With IsCheckbox off, the checkbox is hidden outright; with it on, the item's
                // ShowCheckBox flag decides.
                if (this.nativeListView.IsCheckbox)
                {
                    if (item.itemDetails != null)
                    {
                        checkbox.Visibility = item.itemDetails.ShowCheckBox ? ViewStates.Visible : ViewStates.Gone;
                        view.FindViewById<TextView>(Resource.Id.ListItemQty).Visibility = (item.itemDetails.ShowUOM) ? ViewStates.Visible : ViewStates.Gone;
                    }
                    else
                    {
                        checkbox.Visibility = ViewStates.Visible;
                    }
                }
                else
                {
                    checkbox.Visibility = ViewStates.Gone;
                }

                // Runs after the checkbox block, so the quantity's final visibility comes from
                // Components, not ShowUOM. A kit (non-null Components) shows the kit indicator and
                // hides the quantity; anything else shows the quantity.
                if (item.itemDetails.Components == null)
                {
                    view.FindViewById<ImageView>(Resource.Id.ListImageViewKitIndicator).Visibility = ViewStates.Gone;
                    view.FindViewById<TextView>(Resource.Id.ListItemQty).Visibility = ViewStates.Visible;
                }
                else
                {
                    view.FindViewById<ImageView>(Resource.Id.ListImageViewKitIndicator).Visibility = ViewStates.Visible;
                    view.FindViewById<TextView>(Resource.Id.ListItemQty).Visibility = ViewStates.Gone;
                }


                // Categories get an owner icon and level-specific styling. Plain items get dark
                // gray text, all category and owner images hidden, and a pale background. This
                // resets whatever a recycled category row left behind.
                if (item.itemDetails.IsCategory)
                {
                    SetCategoryOwnerImage(item, view);
                    SetCateogryBoxContent(item, view, checkbox);
                }
                else {

                    view.FindViewById<TextView>(Resource.Id.ListItemId).SetTextColor(global::Android.Graphics.Color.DarkGray);
                    view.FindViewById<TextView>(Resource.Id.ListItemDescription).SetTextColor(global::Android.Graphics.Color.DarkGray);
                    HideCategoryLevelImages(view);
                    HideCategoryOwnerImages(view);
                    SetBoxColor(checkbox, new global::Android.Graphics.Color(252, 255, 245));
                }

                // Checked is set from the model before the handler is attached; Tag carries the
                // position so handleCheckBox can find the item.
                checkbox.Checked = item.itemDetails.isSelected;
                checkbox.Tag = position;
                // Removing before adding keeps a recycled checkbox from firing handleCheckBox
                // twice per click.
                checkbox.Click -= handleCheckBox;
                checkbox.Click += handleCheckBox;

                // Assumes the parent is an Android ListView. The visible count is last - first +
                // 1; for example, first 3 and last 10 give 8, kept only if larger than the stored
                // value.
                global::Android.Widget.ListView parentList = parent as global::Android.Widget.ListView;
                 int first = parentList.FirstVisiblePosition;
                int last = parentList.LastVisiblePosition;
                int result = (last - first) + 1;
                numberOfVisibleItems = result > numberOfVisibleItems ? result : numberOfVisibleItems;

                App.LoggingService.Debug("***start " + first);
                App.LoggingService.Debug("***end " + last);
                App.LoggingService.Debug("***numberOfVisibleItems " + numberOfVisibleItems);
            }

            // User row: the user layout is inflated if there is no view to reuse, and " (YOU)" is
            // appended when the user name equals the configured LoginId.
            if (item.userDetails != null)
            {
                if (view == null) // no view to re-use, create new
                    view = context.LayoutInflater.Inflate(Resource.Layout.ListUserItemDesign, null);

                if (configuration.LoginId == item.userDetails._UserName)
                {
                    view.FindViewById<TextView>(Resource.Id.ListUserName).Text = item.userDetails._FN + " " + item.userDetails._LN + " (YOU)";
                }
                else
                {
                    view.FindViewById<TextView>(Resource.Id.ListUserName).Text = item.userDetails._FN + " " + item.userDetails._LN;
                }

                view.FindViewById<TextView>(Resource.Id.ListUserFullName).Text = item.userDetails._UserName;

            }

            // When an item has neither item nor user details, convertView is returned exactly as
            // received.
            return view;
        }


        /// <summary>
        /// Hides all three category-level images; used for plain items and for unknown levels.
        /// </summary>
        private static void HideCategoryLevelImages(View view)
        {
            //Category Level Box
            //Category Level 2 Box - Glow
            view.FindViewById<ImageView>(Resource.Id.ListItemCategoryGlow).Visibility = global::Android.Views.ViewStates.Gone;
            //Category Level 3 Box - Dark Blue
            view.FindViewById<ImageView>(Resource.Id.ListItemSubCategory).Visibility = global::Android.Views.ViewStates.Gone;
            //Category Level 4 Box - light blue
            view.FindViewById<ImageView>(Resource.Id.ListItemLastCategory).Visibility = global::Android.Views.ViewStates.Gone;
        }

        /// <summary>
        /// Hides all three owner images; used for plain items.
        /// </summary>
        private static void HideCategoryOwnerImages(View view)
        {
            //Receip
            view.FindViewById<ImageView>(Resource.Id.ListItemReceipt).Visibility = global::Android.Views.ViewStates.Gone;
            //Consumption
            view.FindViewById<ImageView>(Resource.Id.ListItemConsumption).Visibility = global::Android.Views.ViewStates.Gone;
            //Incoming
            view.FindViewById<ImageView>(Resource.Id.ListImageViewIncoming).Visibility = global::Android.Views.ViewStates.Gone;
        }

        /// <summary>
        /// Exactly one level image is shown for levels 2, 3 and 4. These levels get white text and
        /// their own row background, with darker shades for higher levels. Any other level gets
        /// dark gray text and no level image, and the background is left unchanged.
        /// </summary>
        private static void SetCateogryBoxContent(DataSource item, View view, CheckBox checkbox)
        {

            // CategoryLevel is compared against the enum values cast to int; a null itemDetails
            // gives null, which falls to default.
            switch (item.itemDetails?.CategoryLevel)
            {
                case (int)ItemCategoryLevel.Level2:
                    view.FindViewById<ImageView>(Resource.Id.ListItemCategoryGlow).Visibility = global::Android.Views.ViewStates.Visible;
                    view.FindViewById<ImageView>(Resource.Id.ListItemSubCategory).Visibility = global::Android.Views.ViewStates.Gone;
                    view.FindViewById<ImageView>(Resource.Id.ListItemLastCategory).Visibility = global::Android.Views.ViewStates.Gone;
                    SetBoxColor(checkbox, new global::Android.Graphics.Color(10, 74, 122));
                    view.FindViewById<TextView>(Resource.Id.ListItemId).SetTextColor(global::Android.Graphics.Color.White);
                    view.FindViewById<TextView>(Resource.Id.ListItemDescription).SetTextColor(global::Android.Graphics.Color.White);
                    break;
                case (int)ItemCategoryLevel.Level3:
                    view.FindViewById<ImageView>(Resource.Id.ListItemSubCategory).Visibility = global::Android.Views.ViewStates.Visible;
                    view.FindViewById<ImageView>(Resource.Id.ListItemCategoryGlow).Visibility = global::Android.Views.ViewStates.Gone;
                    view.FindViewById<ImageView>(Resource.Id.ListItemLastCategory).Visibility = global::Android.Views.ViewStates.Gone;
                    SetBoxColor(checkbox, new global::Android.Graphics.Color(0, 105, 174));
                    view.FindViewById<TextView>(Resource.Id.ListItemId).SetTextColor(global::Android.Graphics.Color.White);
                    view.FindViewById<TextView>(Resource.Id.ListItemDescription).SetTextColor(global::Android.Graphics.Color.White);
                    break;
                case (int)ItemCategoryLevel.Level4:
                    view.FindViewById<ImageView>(Resource.Id.ListItemCategoryGlow).Visibility = global::Android.Views.ViewStates.Gone;
                    view.FindViewById<ImageView>(Resource.Id.ListItemSubCategory).Visibility = global::Android.Views.ViewStates.Gone;
                    view.FindViewById<ImageView>(Resource.Id.ListItemLastCategory).Visibility = global::Android.Views.ViewStates.Visible;
                    view.FindViewById<TextView>(Resource.Id.ListItemId).SetTextColor(global::Android.Graphics.Color.White);
                    view.FindViewById<TextView>(Resource.Id.ListItemDescription).SetTextColor(global::Android.Graphics.Color.White);
                    SetBoxColor(checkbox, new global::Android.Graphics.Color(69, 141, 203));
                    break;
                default:
                    view.FindViewById<TextView>(Resource.Id.ListItemId).SetTextColor(global::Android.Graphics.Color.DarkGray);
                    view.FindViewById<TextView>(Resource.Id.ListItemDescription).SetTextColor(global::Android.Graphics.Color.DarkGray);
                    HideCategoryLevelImages(view);
                    break;
            }
        }

        private static void SetCategoryOwnerImage(DataSource item, View view)
        {
            // As the code maps it: Receipt shows ListImageViewIncoming, Consumption shows
            // ListItemConsumption, and INCOMING shows ListItemReceipt. Any other owner hides all
            // three.
            switch (item.itemDetails.CategoryOwner)
            {
                case CategoryOwner.Receipt:
                    //Receipt show received
                    view.FindViewById<ImageView>(Resource.Id.ListItemReceipt).Visibility = global::Android.Views.ViewStates.Gone;
                    view.FindViewById<ImageView>(Resource.Id.ListImageViewIncoming).Visibility = global::Android.Views.ViewStates.Visible;
                    view.FindViewById<ImageView>(Resource.Id.ListItemConsumption).Visibility = global::Android.Views.ViewStates.Gone;
                    break;
                case CategoryOwner.Consumption:
                    //Consumption show issued
                    view.FindViewById<ImageView>(Resource.Id.ListItemReceipt).Visibility = global::Android.Views.ViewStates.Gone;
                    view.FindViewById<ImageView>(Resource.Id.ListImageViewIncoming).Visibility = global::Android.Views.ViewStates.Gone;
                    view.FindViewById<ImageView>(Resource.Id.ListItemConsumption).Visibility = global::Android.Views.ViewStates.Visible;
                    break;
                case CategoryOwner.INCOMING:
                    view.FindViewById<ImageView>(Resource.Id.ListItemReceipt).Visibility = global::Android.Views.ViewStates.Visible;
                    view.FindViewById<ImageView>(Resource.Id.ListImageViewIncoming).Visibility = global::Android.Views.ViewStates.Gone;
                    view.FindViewById<ImageView>(Resource.Id.ListItemConsumption).Visibility = global::Android.Views.ViewStates.Gone;
                    break;
                default:
                    //Neither
                    view.FindViewById<ImageView>(Resource.Id.ListItemReceipt).Visibility = global::Android.Views.ViewStates.Gone;
                    view.FindViewById<ImageView>(Resource.Id.ListImageViewIncoming).Visibility = global::Android.Views.ViewStates.Gone;
                    view.FindViewById<ImageView>(Resource.Id.ListItemConsumption).Visibility = global::Android.Views.ViewStates.Gone;
                    break;
            }
        }

        /// <summary>
        /// Colors the checkbox's parent, which is the row container, and gives it a minimum height
        /// of 100 pixels; if the parent is not a ViewGroup, nothing changes.
        /// </summary>
        private static void SetBoxColor(CheckBox checkbox, global::Android.Graphics.Color color)
        {
            // Navigate to parent view -- which in this case is RelativeLayout
            ViewGroup parentRelativeLayout = checkbox.Parent as ViewGroup;
            if (parentRelativeLayout != null)
            {
                parentRelativeLayout.SetBackgroundColor(color);
                parentRelativeLayout.SetMinimumHeight(100);
            }
        }

        /// <summary>
        /// Reads the position stored in Tag by GetView, copies the checkbox state into the item's
        /// isSelected, then hands the item to the NativeListView.
        /// </summary>
        void handleCheckBox(object sender, EventArgs e)
        {
            int position = (int)((CheckBox)sender).Tag;
            var item = tableItems[position];
            item.itemDetails.isSelected = ((CheckBox)sender).Checked;
            nativeListView.checkboxButtonItemSelected(item);
        }
    }
}
