#pragma warning disable 1591

namespace QuasaLio.Droid {
	
	
	/// <summary>
	///  Auto-generated resource ID mapping.
	///  This is what the code uses to find and map resources.
	/// </summary>
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0")]
	public partial class Resource {
		
		public partial class Drawable {
			
			public const int abc_ab_share_pack_mtrl_alpha = 2131165190;
			
			public const int abc_action_bar_item_background_material = 2131165191;
			
			public const int abc_btn_borderless_material = 2131165192;
			
			public const int abc_btn_check_material = 2131165193;
			
			public const int abc_btn_check_material_anim = 2131165194;
			
			public const int abc_btn_check_to_on_mtrl_000 = 2131165195;
			
			public const int abc_btn_check_to_on_mtrl_015 = 2131165196;
			
			public const int abc_btn_colored_material = 2131165197;
			
			public const int abc_btn_default_mtrl_shape = 2131165198;
			
			public const int abc_btn_radio_material = 2131165199;
			
			public const int abc_btn_radio_material_anim = 2131165200;
			
			public const int abc_btn_radio_to_on_mtrl_000 = 2131165201;
			
			public const int abc_btn_radio_to_on_mtrl_015 = 2131165202;
			
			public const int abc_btn_switch_to_on_mtrl_00001 = 2131165203;
			
			public const int abc_btn_switch_to_on_mtrl_00012 = 2131165204;
			
			public const int abc_cab_background_internal_bg = 2131165205;
			
			public const int abc_cab_background_top_material = 2131165206;
			
			public const int abc_cab_background_top_mtrl_alpha = 2131165207;
			
			public const int abc_control_background_material = 2131165208;
			
			public const int abc_dialog_material_background = 2131165209;
			
			public const int abc_edit_text_material = 2131165210;
			
			public const int abc_ic_ab_back_material = 2131165211;
			
			public const int abc_ic_arrow_drop_right_black_24dp = 2131165212;
			
			public const int abc_ic_clear_material = 2131165213;
			
			public const int abc_ic_commit_search_api_mtrl_alpha = 2131165214;
			
			public const int abc_ic_go_search_api_material = 2131165215;
			
			public const int abc_ic_menu_copy_mtrl_am_alpha = 2131165216;
			
			public const int abc_ic_menu_cut_mtrl_alpha = 2131165217;
			
			public const int abc_ic_menu_overflow_material = 2131165218;
			
			public const int abc_ic_menu_paste_mtrl_am_alpha = 2131165219;
			
			public const int abc_ic_menu_selectall_mtrl_alpha = 2131165220;
			
			public const int abc_ic_menu_share_mtrl_alpha = 2131165221;
			
			public const int abc_ic_search_api_material = 2131165222;
			
			public const int abc_ic_star_black_16dp = 2131165223;
			
			public const int abc_ic_star_black_36dp = 2131165224;
			
			public const int abc_ic_star_black_48dp = 2131165225;
			
			public const int abc_ic_star_half_black_16dp = 2131165226;
			
			public const int abc_ic_star_half_black_36dp = 2131165227;
			
			public const int abc_ic_star_half_black_48dp = 2131165228;
			
			public const int abc_ic_voice_search_api_material = 2131165229;
			
			public const int abc_item_background_holo_dark = 2131165230;
			
			public const int abc_item_background_holo_light = 2131165231;
			
			public const int abc_list_divider_material = 2131165232;
			
			public const int abc_list_divider_mtrl_alpha = 2131165233;
			
			public const int abc_list_focused_holo = 2131165234;
			
			public const int abc_list_longpressed_holo = 2131165235;
			
			public const int abc_list_pressed_holo_dark = 2131165236;
			
			public const int abc_list_pressed_holo_light = 2131165237;
			
			public const int abc_list_selector_background_transition_holo_dark = 2131165238;
			
			public const int abc_list_selector_background_transition_holo_light = 2131165239;
			
			public const int abc_list_selector_disabled_holo_dark = 2131165240;
			
			public const int abc_list_selector_disabled_holo_light = 2131165241;
			
			public const int abc_list_selector_holo_dark = 2131165242;
			
			public const int abc_list_selector_holo_light = 2131165243;
			
			public const int abc_menu_hardkey_panel_mtrl_mult = 2131165244;
			
			public const int abc_popup_background_mtrl_mult = 2131165245;
			
			public const int abc_ratingbar_indicator_material = 2131165246;
			
			public const int abc_ratingbar_material = 2131165247;
			
			public const int abc_ratingbar_small_material = 2131165248;
			
			public const int abc_scrubber_control_off_mtrl_alpha = 2131165249;
			
			public const int abc_scrubber_control_to_pressed_mtrl_000 = 2131165250;
			
			public const int abc_scrubber_control_to_pressed_mtrl_005 = 2131165251;
			
			public const int abc_scrubber_primary_mtrl_alpha = 2131165252;
			
			public const int abc_scrubber_track_mtrl_alpha = 2131165253;
			
			public const int abc_seekbar_thumb_material = 2131165254;
			
			public const int abc_seekbar_tick_mark_material = 2131165255;
			
			public const int abc_seekbar_track_material = 2131165256;
			
			public const int abc_spinner_mtrl_am_alpha = 2131165257;
			
			public const int abc_spinner_textfield_background_material = 2131165258;
			
			public const int abc_switch_thumb_material = 2131165259;
			
			public const int abc_switch_track_mtrl_alpha = 2131165260;
			
			public const int abc_tab_indicator_material = 2131165261;
			
			public const int abc_tab_indicator_mtrl_alpha = 2131165262;
			
			public const int abc_text_cursor_material = 2131165263;
			
			public const int abc_text_select_handle_left_mtrl_dark = 2131165264;
			
			public const int abc_text_select_handle_left_mtrl_light = 2131165265;
			
			public const int abc_text_select_handle_middle_mtrl_dark = 2131165266;
			
			public const int abc_text_select_handle_middle_mtrl_light = 2131165267;
			
			public const int abc_text_select_handle_right_mtrl_dark = 2131165268;
			
			public const int abc_text_select_handle_right_mtrl_light = 2131165269;
			
			public const int abc_textfield_activated_mtrl_alpha = 2131165270;
			
			public const int abc_textfield_default_mtrl_alpha = 2131165271;
			
			public const int abc_textfield_search_activated_mtrl_alpha = 2131165272;
			
			public const int abc_textfield_search_default_mtrl_alpha = 2131165273;
			
			public const int abc_textfield_search_material = 2131165274;
			
			public const int abc_vector_test = 2131165275;
			
			public const int arrow_right = 2131165276;
			
			public const int Avatar1 = 2131165277;
			
			public const int Avatar10 = 2131165278;
			
			public const int Avatar11 = 2131165279;
			
			public const int Avatar12 = 2131165280;
			
			public const int Avatar13 = 2131165281;
			
			public const int Avatar14 = 2131165282;
			
			public const int Avatar15 = 2131165283;
			
			public const int Avatar16 = 2131165284;
			
			public const int Avatar17 = 2131165285;
			
			public const int Avatar18 = 2131165286;
			
			public const int Avatar19 = 2131165287;
			
			public const int Avatar2 = 2131165288;
			
			public const int Avatar20 = 2131165289;
			
			public const int Avatar21 = 2131165290;
			
			public const int Avatar22 = 2131165291;
			
			public const int Avatar23 = 2131165292;
			
			public const int Avatar24 = 2131165293;
			
			public const int Avatar25 = 2131165294;
			
			public const int Avatar26 = 2131165295;
			
			public const int Avatar27 = 2131165296;
			
			public const int Avatar28 = 2131165297;
			
			public const int Avatar29 = 2131165298;
			
			public const int Avatar3 = 2131165299;
			
			public const int Avatar30 = 2131165300;
			
			public const int Avatar4 = 2131165301;
			
			public const int Avatar5 = 2131165302;
			
			public const int Avatar6 = 2131165303;
			
			public const int Avatar7 = 2131165304;
			
			public const int Avatar8 = 2131165305;
			
			public const int Avatar9 = 2131165306;
			
			public const int avd_hide_password = 2131165307;
			
			public const int avd_show_password = 2131165308;
			
			public const int back = 2131165309;
			
			public const int background_editor = 2131165310;
			
			public const int barcode = 2131165311;
			
			public const int border_rectangle = 2131165312;
			
			public const int btn_checkbox_checked_mtrl = 2131165313;
			
			public const int btn_checkbox_checked_to_unchecked_mtrl_animation = 2131165314;
			
			public const int btn_checkbox_unchecked_mtrl = 2131165315;
			
			public const int btn_checkbox_unchecked_to_checked_mtrl_animation = 2131165316;
			
			public const int btn_radio_off_mtrl = 2131165317;
			
			public const int btn_radio_off_to_on_mtrl_animation = 2131165318;
			
			public const int btn_radio_on_mtrl = 2131165319;
			
			public const int btn_radio_on_to_off_mtrl_animation = 2131165320;
			
			public const int bundle = 2131165321;
			
			public const int camera = 2131165322;
			
			public const int cancel = 2131165323;
			
			public const int category = 2131165324;
			
			public const int CategoryFilterSelected = 2131165325;
			
			public const int CategoryFilterUnselected = 2131165326;
			
			public const int Check = 2131165327;
			
			public const int Check_fill = 2131165328;
			
			public const int ChildsCategory = 2131165329;
			
			public const int clear_button_icon = 2131165330;
			
			public const int copy = 2131165331;
			
			public const int cross_white = 2131165332;
			
			public const int CustomSelector = 2131165333;
			
			public const int cyclecount = 2131165334;
			
			public const int design_bottom_navigation_item_background = 2131165335;
			
			public const int design_fab_background = 2131165336;
			
			public const int design_ic_visibility = 2131165337;
			
			public const int design_ic_visibility_off = 2131165338;
			
			public const int design_password_eye = 2131165339;
			
			public const int design_snackbar_background = 2131165340;
			
			public const int destock = 2131165341;
			
			public const int dropdown = 2131165342;
			
			public const int flash_white_light = 2131165343;
			
			public const int flash_yellow_light = 2131165344;
			
			public const int green_on_switch = 2131165345;
			
			public const int grey_off_switch = 2131165346;
			
			public const int header_logo = 2131165347;
			
			public const int ic_errorstatus = 2131165348;
			
			public const int ic_home = 2131165349;
			
			public const int ic_mtrl_checked_circle = 2131165350;
			
			public const int ic_mtrl_chip_checked_black = 2131165351;
			
			public const int ic_mtrl_chip_checked_circle = 2131165352;
			
			public const int ic_mtrl_chip_close_circle = 2131165353;
			
			public const int ic_successstatus = 2131165354;
			
			public const int icon = 2131165355;
			
			public const int icon_adaptive_back = 2131165356;
			
			public const int icon_adaptive_fore = 2131165357;
			
			public const int input_layout_drop_down_icon = 2131165358;
			
			public const int inputlayout_togglecollapseicon = 2131165359;
			
			public const int inputlayout_togglevisibleicon = 2131165360;
			
			public const int issue = 2131165361;
			
			public const int labal_corner_radius = 2131165362;
			
			public const int loader = 2131165363;
			
			public const int material_ic_calendar_black_24dp = 2131165364;
			
			public const int material_ic_clear_black_24dp = 2131165365;
			
			public const int material_ic_edit_black_24dp = 2131165366;
			
			public const int material_ic_keyboard_arrow_left_black_24dp = 2131165367;
			
			public const int material_ic_keyboard_arrow_right_black_24dp = 2131165368;
			
			public const int material_ic_menu_arrow_down_black_24dp = 2131165369;
			
			public const int material_ic_menu_arrow_up_black_24dp = 2131165370;
			
			public const int mtrl_dialog_background = 2131165371;
			
			public const int mtrl_dropdown_arrow = 2131165372;
			
			public const int mtrl_ic_arrow_drop_down = 2131165373;
			
			public const int mtrl_ic_arrow_drop_up = 2131165374;
			
			public const int mtrl_ic_cancel = 2131165375;
			
			public const int mtrl_ic_error = 2131165376;
			
			public const int mtrl_popupmenu_background = 2131165377;
			
			public const int mtrl_popupmenu_background_dark = 2131165378;
			
			public const int mtrl_tabs_default_indicator = 2131165379;
			
			public const int navigation_empty_icon = 2131165380;
			
			public const int NodeCollapse = 2131165381;
			
			public const int NodeExpand = 2131165382;
			
			public const int notification_action_background = 2131165383;
			
			public const int notification_bg = 2131165384;
			
			public const int notification_bg_low = 2131165385;
			
			public const int notification_bg_low_normal = 2131165386;
			
			public const int notification_bg_low_pressed = 2131165387;
			
			public const int notification_bg_normal = 2131165388;
			
			public const int notification_bg_normal_pressed = 2131165389;
			
			public const int notification_icon_background = 2131165390;
			
			public const int notification_template_icon_bg = 2131165391;
			
			public const int notification_template_icon_low_bg = 2131165392;
			
			public const int notification_tile_bg = 2131165393;
			
			public const int notify_panel_notification_icon_bg = 2131165394;
			
			public const int overlay_border = 2131165395;
			
			public const int OwnCategory = 2131165396;
			
			public const int ParentsCategory = 2131165397;
			
			public const int placeholder = 2131165398;
			
			public const int progress_bar = 2131165399;
			
			public const int progress_bar_background = 2131165400;
			
			public const int progress_bar_progress = 2131165401;
			
			public const int QohZeroSelected = 2131165402;
			
			public const int QohZeroUnselected = 2131165403;
			
			public const int qrcode = 2131165404;
			
			public const int receive = 2131165405;
			
			public const int replenishment = 2131165406;
			
			public const int restock = 2131165407;
			
			public const int returnitem = 2131165408;
			
			public const int roundedbg = 2131165409;
			
			public const int roundedbgdark = 2131165410;
			
			public const int RoundedEntry = 2131165411;
			
			public const int search = 2131165412;
			
			public const int settings = 2131165413;
			
			public const int sfcheckbox_animation = 2131165414;
			
			public const int sfcheckbox_checked = 2131165415;
			
			public const int sfcheckbox_checked_indeterminate = 2131165416;
			
			public const int sfcheckbox_checked_unchecked = 2131165417;
			
			public const int sfcheckbox_indeterminate = 2131165418;
			
			public const int sfcheckbox_indeterminate_checked = 2131165419;
			
			public const int sfcheckbox_indeterminate_unchecked = 2131165420;
			
			public const int sfcheckbox_unchecked = 2131165421;
			
			public const int sfcheckbox_unchecked_checked = 2131165422;
			
			public const int sfcheckbox_unchecked_indeterminate = 2131165423;
			
			public const int small_placeholder = 2131165424;
			
			public const int splash_logo = 2131165425;
			
			public const int SplashBackground = 2131165426;
			
			public const int stock = 2131165427;
			
			public const int StripeProgress = 2131165428;
			
			public const int subcategory = 2131165429;
			
			public const int success = 2131165430;
			
			public const int test_custom_background = 2131165431;
			
			public const int textClearButton = 2131165432;
			
			public const int tooltip_arrow_down = 2131165433;
			
			public const int tooltip_arrow_down_left = 2131165434;
			
			public const int tooltip_arrow_down_right = 2131165435;
			
			public const int tooltip_arrow_left = 2131165436;
			
			public const int tooltip_arrow_right = 2131165437;
			
			public const int tooltip_arrow_up = 2131165438;
			
			public const int tooltip_arrow_up_left = 2131165439;
			
			public const int tooltip_arrow_up_right = 2131165440;
			
			public const int tooltip_frame_dark = 2131165441;
			
			public const int tooltip_frame_light = 2131165442;
			
			public const int tooltip_no_arrow = 2131165443;
			
			public const int trade = 2131165444;
			
			static Drawable() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Drawable() {
			}
		}
		
		public partial class Id {
			
			public const int accessibility_action_clickable_span = 2131230743;
			
			public const int accessibility_custom_action_0 = 2131230744;
			
			public const int accessibility_custom_action_1 = 2131230745;
			
			public const int accessibility_custom_action_10 = 2131230746;
			
			public const int accessibility_custom_action_11 = 2131230747;
			
			public const int accessibility_custom_action_12 = 2131230748;
			
			public const int accessibility_custom_action_13 = 2131230749;
			
			public const int accessibility_custom_action_14 = 2131230750;
			
			public const int accessibility_custom_action_15 = 2131230751;
			
			public const int accessibility_custom_action_16 = 2131230752;
			
			public const int accessibility_custom_action_17 = 2131230753;
			
			public const int accessibility_custom_action_18 = 2131230754;
			
			public const int accessibility_custom_action_19 = 2131230755;
			
			public const int accessibility_custom_action_2 = 2131230756;
			
			public const int accessibility_custom_action_20 = 2131230757;
			
			public const int accessibility_custom_action_21 = 2131230758;
			
			public const int accessibility_custom_action_22 = 2131230759;
			
			public const int accessibility_custom_action_23 = 2131230760;
			
			public const int accessibility_custom_action_24 = 2131230761;
			
			public const int accessibility_custom_action_25 = 2131230762;
			
			public const int accessibility_custom_action_26 = 2131230763;
			
			public const int accessibility_custom_action_27 = 2131230764;
			
			public const int accessibility_custom_action_28 = 2131230765;
			
			public const int accessibility_custom_action_29 = 2131230766;
			
			public const int accessibility_custom_action_3 = 2131230767;
			
			public const int accessibility_custom_action_30 = 2131230768;
			
			public const int accessibility_custom_action_31 = 2131230769;
			
			public const int accessibility_custom_action_4 = 2131230770;
			
			public const int accessibility_custom_action_5 = 2131230771;
			
			public const int accessibility_custom_action_6 = 2131230772;
			
			public const int accessibility_custom_action_7 = 2131230773;
			
			public const int accessibility_custom_action_8 = 2131230774;
			
			public const int accessibility_custom_action_9 = 2131230775;
			
			public const int action0 = 2131230776;
			
			public const int actions = 2131230794;
			
			public const int action_bar = 2131230777;
			
			public const int action_bar_activity_content = 2131230778;
			
			public const int action_bar_container = 2131230779;
			
			public const int action_bar_root = 2131230780;
			
			public const int action_bar_spinner = 2131230781;
			
			public const int action_bar_subtitle = 2131230782;
			
			public const int action_bar_title = 2131230783;
			
			public const int action_container = 2131230784;
			
			public const int action_context_bar = 2131230785;
			
			public const int action_divider = 2131230786;
			
			public const int action_image = 2131230787;
			
			public const int action_menu_divider = 2131230788;
			
			public const int action_menu_presenter = 2131230789;
			
			public const int action_mode_bar = 2131230790;
			
			public const int action_mode_bar_stub = 2131230791;
			
			public const int action_mode_close_button = 2131230792;
			
			public const int action_text = 2131230793;
			
			public const int activity_chooser_view_content = 2131230795;
			
			public const int @add = 2131230796;
			
			public const int alertTitle = 2131230797;
			
			public const int all = 2131230798;
			
			public const int ALT = 2131230720;
			
			public const int always = 2131230799;
			
			public const int @async = 2131230800;
			
			public const int auto = 2131230801;
			
			public const int beginning = 2131230802;
			
			public const int blocking = 2131230803;
			
			public const int border = 2131230804;
			
			public const int BorderView = 2131230723;
			
			public const int bottom = 2131230805;
			
			public const int bottomtab_navarea = 2131230806;
			
			public const int bottomtab_tabbar = 2131230807;
			
			public const int BOTTOM_END = 2131230721;
			
			public const int BOTTOM_START = 2131230722;
			
			public const int browser_actions_header_text = 2131230808;
			
			public const int browser_actions_menu_items = 2131230811;
			
			public const int browser_actions_menu_item_icon = 2131230809;
			
			public const int browser_actions_menu_item_text = 2131230810;
			
			public const int browser_actions_menu_view = 2131230812;
			
			public const int buttonPanel = 2131230813;
			
			public const int camera = 2131230814;
			
			public const int cancelButton = 2131230815;
			
			public const int cancel_action = 2131230816;
			
			public const int cancel_button = 2131230817;
			
			public const int center = 2131230818;
			
			public const int centerCrop = 2131230819;
			
			public const int center_horizontal = 2131230820;
			
			public const int center_vertical = 2131230821;
			
			public const int checkbox = 2131230822;
			
			public const int @checked = 2131230823;
			
			public const int ChildsCategory = 2131230725;
			
			public const int chip = 2131230824;
			
			public const int chip1 = 2131230825;
			
			public const int chip2 = 2131230826;
			
			public const int chip3 = 2131230827;
			
			public const int chip_group = 2131230828;
			
			public const int chronometer = 2131230829;
			
			public const int clear_text = 2131230830;
			
			public const int clip_horizontal = 2131230831;
			
			public const int clip_vertical = 2131230832;
			
			public const int collapseActionView = 2131230833;
			
			public const int confirm_button = 2131230834;
			
			public const int container = 2131230835;
			
			public const int content = 2131230836;
			
			public const int contentPanel = 2131230837;
			
			public const int coordinator = 2131230838;
			
			public const int CTRL = 2131230724;
			
			public const int custom = 2131230839;
			
			public const int customPanel = 2131230840;
			
			public const int cut = 2131230841;
			
			public const int date_picker_actions = 2131230842;
			
			public const int decor_content_parent = 2131230843;
			
			public const int default_activity_button = 2131230844;
			
			public const int design_bottom_sheet = 2131230845;
			
			public const int design_menu_item_action_area = 2131230846;
			
			public const int design_menu_item_action_area_stub = 2131230847;
			
			public const int design_menu_item_text = 2131230848;
			
			public const int design_navigation_view = 2131230849;
			
			public const int dialog_button = 2131230850;
			
			public const int disableHome = 2131230851;
			
			public const int dropdown_menu = 2131230852;
			
			public const int edit_query = 2131230853;
			
			public const int end = 2131230854;
			
			public const int end_padder = 2131230855;
			
			public const int enterAlways = 2131230856;
			
			public const int enterAlwaysCollapsed = 2131230857;
			
			public const int exitUntilCollapsed = 2131230858;
			
			public const int expand_activities_button = 2131230859;
			
			public const int expanded_menu = 2131230860;
			
			public const int fade = 2131230861;
			
			public const int fill = 2131230862;
			
			public const int fill_horizontal = 2131230863;
			
			public const int fill_vertical = 2131230864;
			
			public const int filled = 2131230865;
			
			public const int fitCenter = 2131230866;
			
			public const int fitToContents = 2131230867;
			
			public const int fitXY = 2131230868;
			
			public const int @fixed = 2131230869;
			
			public const int floating = 2131230870;
			
			public const int flyoutcontent_appbar = 2131230871;
			
			public const int forever = 2131230872;
			
			public const int fragment_container_view_tag = 2131230873;
			
			public const int FUNCTION = 2131230726;
			
			public const int ghost_view = 2131230874;
			
			public const int ghost_view_holder = 2131230875;
			
			public const int gone = 2131230876;
			
			public const int greenOverlayParent = 2131230877;
			
			public const int group_divider = 2131230878;
			
			public const int hideable = 2131230879;
			
			public const int home = 2131230880;
			
			public const int homeAsUp = 2131230881;
			
			public const int icon = 2131230882;
			
			public const int icon_group = 2131230883;
			
			public const int ifRoom = 2131230884;
			
			public const int Image = 2131230727;
			
			public const int image = 2131230885;
			
			public const int imagewithtext = 2131230886;
			
			public const int ImgBundle = 2131230728;
			
			public const int imgCategory = 2131230887;
			
			public const int imgSubCategory = 2131230888;
			
			public const int ImgTrade = 2131230729;
			
			public const int indeterminate = 2131230889;
			
			public const int info = 2131230890;
			
			public const int italic = 2131230891;
			
			public const int ItemDescription = 2131230730;
			
			public const int ItemNumber = 2131230731;
			
			public const int item_touch_helper_previous_elevation = 2131230892;
			
			public const int labeled = 2131230893;
			
			public const int largeLabel = 2131230894;
			
			public const int left = 2131230895;
			
			public const int line1 = 2131230896;
			
			public const int line3 = 2131230897;
			
			public const int listMode = 2131230898;
			
			public const int list_item = 2131230899;
			
			public const int loadingImage = 2131230900;
			
			public const int loadingProgressBar = 2131230901;
			
			public const int loadingProgressWheel = 2131230902;
			
			public const int main_appbar = 2131230903;
			
			public const int main_tablayout = 2131230904;
			
			public const int main_toolbar = 2131230905;
			
			public const int main_viewpager = 2131230906;
			
			public const int masked = 2131230907;
			
			public const int media_actions = 2131230908;
			
			public const int media_controller_compat_view_tag = 2131230909;
			
			public const int message = 2131230910;
			
			public const int META = 2131230732;
			
			public const int middle = 2131230911;
			
			public const int mini = 2131230912;
			
			public const int month_grid = 2131230913;
			
			public const int month_navigation_bar = 2131230914;
			
			public const int month_navigation_fragment_toggle = 2131230915;
			
			public const int month_navigation_next = 2131230916;
			
			public const int month_navigation_previous = 2131230917;
			
			public const int month_title = 2131230918;
			
			public const int mtrl_calendar_day_selector_frame = 2131230919;
			
			public const int mtrl_calendar_days_of_week = 2131230920;
			
			public const int mtrl_calendar_frame = 2131230921;
			
			public const int mtrl_calendar_main_pane = 2131230922;
			
			public const int mtrl_calendar_months = 2131230923;
			
			public const int mtrl_calendar_selection_frame = 2131230924;
			
			public const int mtrl_calendar_text_input_frame = 2131230925;
			
			public const int mtrl_calendar_year_selector_frame = 2131230926;
			
			public const int mtrl_card_checked_layer_id = 2131230927;
			
			public const int mtrl_child_content_container = 2131230928;
			
			public const int mtrl_internal_children_alpha_tag = 2131230929;
			
			public const int mtrl_motion_snapshot_view = 2131230930;
			
			public const int mtrl_picker_fullscreen = 2131230931;
			
			public const int mtrl_picker_header = 2131230932;
			
			public const int mtrl_picker_header_selection_text = 2131230933;
			
			public const int mtrl_picker_header_title_and_selection = 2131230934;
			
			public const int mtrl_picker_header_toggle = 2131230935;
			
			public const int mtrl_picker_text_input_date = 2131230936;
			
			public const int mtrl_picker_text_input_range_end = 2131230937;
			
			public const int mtrl_picker_text_input_range_start = 2131230938;
			
			public const int mtrl_picker_title_text = 2131230939;
			
			public const int multiply = 2131230940;
			
			public const int Name = 2131230733;
			
			public const int navigation_header_container = 2131230941;
			
			public const int never = 2131230942;
			
			public const int noScroll = 2131230943;
			
			public const int none = 2131230944;
			
			public const int normal = 2131230945;
			
			public const int notification_background = 2131230946;
			
			public const int notification_main_column = 2131230947;
			
			public const int notification_main_column_container = 2131230948;
			
			public const int off = 2131230949;
			
			public const int on = 2131230950;
			
			public const int outline = 2131230951;
			
			public const int OwnCategory = 2131230734;
			
			public const int parallax = 2131230952;
			
			public const int parentPanel = 2131230953;
			
			public const int ParentsCateogry = 2131230735;
			
			public const int parent_matrix = 2131230954;
			
			public const int password_toggle = 2131230955;
			
			public const int peekHeight = 2131230956;
			
			public const int pin = 2131230957;
			
			public const int progress_circular = 2131230958;
			
			public const int progress_horizontal = 2131230959;
			
			public const int radio = 2131230960;
			
			public const int right = 2131230961;
			
			public const int right_icon = 2131230962;
			
			public const int right_side = 2131230963;
			
			public const int rounded = 2131230964;
			
			public const int row_index_key = 2131230965;
			
			public const int save_non_transition_alpha = 2131230966;
			
			public const int save_overlay_view = 2131230967;
			
			public const int scale = 2131230968;
			
			public const int screen = 2131230969;
			
			public const int scroll = 2131230970;
			
			public const int scrollIndicatorDown = 2131230971;
			
			public const int scrollIndicatorUp = 2131230972;
			
			public const int scrollView = 2131230973;
			
			public const int scrollable = 2131230974;
			
			public const int search_badge = 2131230975;
			
			public const int search_bar = 2131230976;
			
			public const int search_button = 2131230977;
			
			public const int search_close_btn = 2131230978;
			
			public const int search_edit_frame = 2131230979;
			
			public const int search_go_btn = 2131230980;
			
			public const int search_mag_icon = 2131230981;
			
			public const int search_plate = 2131230982;
			
			public const int search_src_text = 2131230983;
			
			public const int search_voice_btn = 2131230984;
			
			public const int selected = 2131230986;
			
			public const int select_dialog_listview = 2131230985;
			
			public const int shellcontent_appbar = 2131230987;
			
			public const int shellcontent_toolbar = 2131230988;
			
			public const int SHIFT = 2131230736;
			
			public const int shortcut = 2131230989;
			
			public const int showCustom = 2131230990;
			
			public const int showHome = 2131230991;
			
			public const int showTitle = 2131230992;
			
			public const int skipCollapsed = 2131230993;
			
			public const int slide = 2131230994;
			
			public const int sliding_tabs = 2131230995;
			
			public const int smallLabel = 2131230996;
			
			public const int snackbar_action = 2131230997;
			
			public const int snackbar_text = 2131230998;
			
			public const int snap = 2131230999;
			
			public const int snapMargins = 2131231000;
			
			public const int spacer = 2131231001;
			
			public const int split_action_bar = 2131231002;
			
			public const int src_atop = 2131231003;
			
			public const int src_in = 2131231004;
			
			public const int src_over = 2131231005;
			
			public const int start = 2131231006;
			
			public const int status_bar_latest_event_content = 2131231007;
			
			public const int stretch = 2131231008;
			
			public const int submenuarrow = 2131231009;
			
			public const int submit_area = 2131231010;
			
			public const int switch_flashlight = 2131231011;
			
			public const int SYM = 2131230737;
			
			public const int tabMode = 2131231012;
			
			public const int tag_accessibility_actions = 2131231013;
			
			public const int tag_accessibility_clickable_spans = 2131231014;
			
			public const int tag_accessibility_heading = 2131231015;
			
			public const int tag_accessibility_pane_title = 2131231016;
			
			public const int tag_screen_reader_focusable = 2131231017;
			
			public const int tag_transition_group = 2131231018;
			
			public const int tag_unhandled_key_event_manager = 2131231019;
			
			public const int tag_unhandled_key_listeners = 2131231020;
			
			public const int test_checkbox_android_button_tint = 2131231021;
			
			public const int test_checkbox_app_button_tint = 2131231022;
			
			public const int test_radiobutton_android_button_tint = 2131231023;
			
			public const int test_radiobutton_app_button_tint = 2131231024;
			
			public const int text = 2131231025;
			
			public const int text2 = 2131231026;
			
			public const int Text = 2131230740;
			
			public const int textEnd = 2131231027;
			
			public const int textSpacerNoButtons = 2131231028;
			
			public const int textSpacerNoTitle = 2131231029;
			
			public const int textStart = 2131231030;
			
			public const int textViewStatus = 2131231031;
			
			public const int text_input_end_icon = 2131231032;
			
			public const int text_input_start_icon = 2131231033;
			
			public const int textinput_counter = 2131231034;
			
			public const int textinput_error = 2131231035;
			
			public const int textinput_helper_text = 2131231036;
			
			public const int textinput_placeholder = 2131231037;
			
			public const int textinput_prefix_text = 2131231038;
			
			public const int textinput_suffix_text = 2131231039;
			
			public const int time = 2131231040;
			
			public const int title = 2131231041;
			
			public const int titleDividerNoCustom = 2131231042;
			
			public const int title_template = 2131231043;
			
			public const int toolbar = 2131231044;
			
			public const int top = 2131231045;
			
			public const int topPanel = 2131231046;
			
			public const int TOP_END = 2131230738;
			
			public const int TOP_START = 2131230739;
			
			public const int touch_outside = 2131231047;
			
			public const int transition_current_scene = 2131231048;
			
			public const int transition_layout_save = 2131231049;
			
			public const int transition_position = 2131231050;
			
			public const int transition_scene_layoutid_cache = 2131231051;
			
			public const int transition_transform = 2131231052;
			
			public const int txtCategory = 2131231053;
			
			public const int @unchecked = 2131231054;
			
			public const int uniform = 2131231055;
			
			public const int unlabeled = 2131231056;
			
			public const int UomText = 2131230741;
			
			public const int up = 2131231057;
			
			public const int useLogo = 2131231058;
			
			public const int User = 2131230742;
			
			public const int view1 = 2131231059;
			
			public const int view_offset_helper = 2131231060;
			
			public const int view_tree_saved_state_registry_owner = 2131231061;
			
			public const int visible = 2131231062;
			
			public const int visible_removing_fragment_view_tag = 2131231063;
			
			public const int withText = 2131231064;
			
			public const int withinBounds = 2131231065;
			
			public const int wrap_content = 2131231066;
			
			public const int zero_corner_chip = 2131231067;
			
			public const int zxing_back_button = 2131231068;
			
			public const int zxing_barcode_scanner = 2131231069;
			
			public const int zxing_barcode_surface = 2131231070;
			
			public const int zxing_camera_closed = 2131231071;
			
			public const int zxing_camera_error = 2131231072;
			
			public const int zxing_decode = 2131231073;
			
			public const int zxing_decode_failed = 2131231074;
			
			public const int zxing_decode_succeeded = 2131231075;
			
			public const int zxing_possible_result_points = 2131231076;
			
			public const int zxing_preview_failed = 2131231077;
			
			public const int zxing_prewiew_size_ready = 2131231078;
			
			public const int zxing_status_view = 2131231079;
			
			public const int zxing_viewfinder_view = 2131231080;
			
			static Id() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Id() {
			}
		}
		
		public partial class Integer {
			
			public const int abc_config_activityDefaultDur = 2131296256;
			
			public const int abc_config_activityShortDur = 2131296257;
			
			public const int app_bar_elevation_anim_duration = 2131296258;
			
			public const int bottom_sheet_slide_duration = 2131296259;
			
			public const int cancel_button_image_alpha = 2131296260;
			
			public const int config_tooltipAnimTime = 2131296261;
			
			public const int design_snackbar_text_max_lines = 2131296262;
			
			public const int design_tab_indicator_anim_duration_ms = 2131296263;
			
			public const int hide_password_duration = 2131296264;
			
			public const int mtrl_badge_max_character_count = 2131296265;
			
			public const int mtrl_btn_anim_delay_ms = 2131296266;
			
			public const int mtrl_btn_anim_duration_ms = 2131296267;
			
			public const int mtrl_calendar_header_orientation = 2131296268;
			
			public const int mtrl_calendar_selection_text_lines = 2131296269;
			
			public const int mtrl_calendar_year_selector_span = 2131296270;
			
			public const int mtrl_card_anim_delay_ms = 2131296271;
			
			public const int mtrl_card_anim_duration_ms = 2131296272;
			
			public const int mtrl_chip_anim_duration = 2131296273;
			
			public const int mtrl_tab_indicator_anim_duration_ms = 2131296274;
			
			public const int show_password_duration = 2131296275;
			
			public const int status_bar_notification_info_maxnum = 2131296276;
		}
	}
}
#pragma warning restore 1591
