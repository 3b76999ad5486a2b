// The resource ids the head's code uses that the generated Resource.Designer.cs does not hold (layouts, the
// scanner screen and list-row ids, three drawables); new values follow the generated ones of each type.
namespace QuasaLio.Droid {
	public partial class Resource {
		public partial class Drawable {
			public const int LauncherIcon = 2131165445;
			public const int appcolor_progress_horizontal = 2131165446;
			public const int my_custom_edittext = 2131165447;
		}
		public partial class Id {
			public const int ListImageViewIncoming = 2131231081;
			public const int ListImageViewKitIndicator = 2131231082;
			public const int ListItemCategory = 2131231083;
			public const int ListItemCategoryGlow = 2131231084;
			public const int ListItemCheckBox = 2131231085;
			public const int ListItemConsumption = 2131231086;
			public const int ListItemDescription = 2131231087;
			public const int ListItemId = 2131231088;
			public const int ListItemLastCategory = 2131231089;
			public const int ListItemQty = 2131231090;
			public const int ListItemReceipt = 2131231091;
			public const int ListItemSubCategory = 2131231092;
			public const int ListUserFullName = 2131231093;
			public const int ListUserName = 2131231094;
			public const int btn_switch_camera = 2131231095;
			public const int green_overlay = 2131231096;
			public const int text_bottom = 2131231097;
		}
		public class Layout {
			public const int ListItemDesign = 2131427328;
			public const int ListUserItemDesign = 2131427329;
			public const int Tabbar = 2131427330;
			public const int Toolbar = 2131427331;
			public const int zxing_capture = 2131427332;
		}
	}
}
