#pragma warning disable 1591

namespace Mellatra.Android {
	
	
	public partial class Resource {
		
		public partial class Drawable {
			
			// aapt resource value: 0x7f070000
			public const int accept_icon = 2131165184;
			
			// aapt resource value: 0x7f070001
			public const int actionbar_back_indicator = 2131165185;
			
			// aapt resource value: 0x7f070002
			public const int actionbar_back_indicator_dark = 2131165186;
			
			// aapt resource value: 0x7f070003
			public const int actionbar_background = 2131165187;
			
			// aapt resource value: 0x7f070004
			public const int actionbar_background_alt = 2131165188;
			
			// aapt resource value: 0x7f070005
			public const int actionbar_background_black = 2131165189;
			
			// aapt resource value: 0x7f070006
			public const int actionbar_background_blue = 2131165190;
			
			// aapt resource value: 0x7f070007
			public const int actionbar_background_darkgray = 2131165191;
			
			// aapt resource value: 0x7f070008
			public const int actionbar_background_lightgray = 2131165192;
			
			// aapt resource value: 0x7f070009
			public const int actionbar_btn = 2131165193;
			
			// aapt resource value: 0x7f07000a
			public const int actionbar_btn_alt = 2131165194;
			
			// aapt resource value: 0x7f07000b
			public const int actionbar_btn_black = 2131165195;
			
			// aapt resource value: 0x7f07000c
			public const int actionbar_btn_blue = 2131165196;
			
			// aapt resource value: 0x7f07000d
			public const int actionbar_btn_darkgray = 2131165197;
			
			// aapt resource value: 0x7f07000e
			public const int actionbar_btn_lightgray = 2131165198;
			
			// aapt resource value: 0x7f07000f
			public const int actionbar_btn_normal = 2131165199;
			
			// aapt resource value: 0x7f070010
			public const int actionbar_btn_normal_alt = 2131165200;
			
			// aapt resource value: 0x7f070011
			public const int actionbar_btn_pressed = 2131165201;
			
			// aapt resource value: 0x7f070012
			public const int actionbar_btn_pressed_alt = 2131165202;
			
			// aapt resource value: 0x7f070013
			public const int Peltatix_app_Icon_512 = 2131165203;
			
			// aapt resource value: 0x7f070014
			public const int Peltatix_create_btn_attach_001 = 2131165204;
			
			// aapt resource value: 0x7f070015
			public const int Peltatix_create_btn_directory_001 = 2131165205;
			
			// aapt resource value: 0x7f070016
			public const int Peltatix_Create_icon_complete_001 = 2131165206;
			
			// aapt resource value: 0x7f070017
			public const int Peltatix_global_arrow_down_001 = 2131165207;
			
			// aapt resource value: 0x7f070018
			public const int Peltatix_global_arrow_right_001 = 2131165208;
			
			// aapt resource value: 0x7f070019
			public const int Peltatix_global_btn_back_001 = 2131165209;
			
			// aapt resource value: 0x7f07001a
			public const int Peltatix_global_btn_search_001 = 2131165210;
			
			// aapt resource value: 0x7f07001b
			public const int Peltatix_global_btn_submenu_001 = 2131165211;
			
			// aapt resource value: 0x7f07001c
			public const int Peltatix_global_cell_bg = 2131165212;
			
			// aapt resource value: 0x7f07001d
			public const int Peltatix_global_cell_shadow_001 = 2131165213;
			
			// aapt resource value: 0x7f07001e
			public const int Peltatix_global_icon_connection_lost_001 = 2131165214;
			
			// aapt resource value: 0x7f07001f
			public const int Peltatix_global_loading_static_001 = 2131165215;
			
			// aapt resource value: 0x7f070020
			public const int Peltatix_global_logo_001 = 2131165216;
			
			// aapt resource value: 0x7f070021
			public const int Peltatix_global_logo_white_001 = 2131165217;
			
			// aapt resource value: 0x7f070022
			public const int Peltatix_global_numberBadge_001 = 2131165218;
			
			// aapt resource value: 0x7f070023
			public const int Peltatix_global_sidemenu_divider_001 = 2131165219;
			
			// aapt resource value: 0x7f070024
			public const int Peltatix_global_sidemenu_icon_details_001_09 = 2131165220;
			
			// aapt resource value: 0x7f070025
			public const int Peltatix_global_sidemenu_icon_gauges_001 = 2131165221;
			
			// aapt resource value: 0x7f070026
			public const int Peltatix_global_sidemenu_icon_help_001 = 2131165222;
			
			// aapt resource value: 0x7f070027
			public const int Peltatix_global_sidemenu_icon_items_001 = 2131165223;
			
			// aapt resource value: 0x7f070028
			public const int Peltatix_global_sidemenu_icon_task_001 = 2131165224;
			
			// aapt resource value: 0x7f070029
			public const int Peltatix_global_sidemenu_shadow_001 = 2131165225;
			
			// aapt resource value: 0x7f07002a
			public const int Peltatix_global_sortProperty_001 = 2131165226;
			
			// aapt resource value: 0x7f07002b
			public const int Peltatix_global_timeTaken_bg_001 = 2131165227;
			
			// aapt resource value: 0x7f07002c
			public const int Peltatix_global_timeTaken_highlight_001 = 2131165228;
			
			// aapt resource value: 0x7f07002d
			public const int Peltatix_global_timeTaken_spinner_bg_001 = 2131165229;
			
			// aapt resource value: 0x7f07002e
			public const int Peltatix_global_vignette_bg_001 = 2131165230;
			
			// aapt resource value: 0x7f07002f
			public const int Peltatix_HS_badge_number_001 = 2131165231;
			
			// aapt resource value: 0x7f070030
			public const int Peltatix_HS_btn_asset_tag_001 = 2131165232;
			
			// aapt resource value: 0x7f070031
			public const int Peltatix_HS_btn_Create_001 = 2131165233;
			
			// aapt resource value: 0x7f070032
			public const int Peltatix_HS_btn_divider_001 = 2131165234;
			
			// aapt resource value: 0x7f070033
			public const int Peltatix_HS_btn_info_001 = 2131165235;
			
			// aapt resource value: 0x7f070034
			public const int Peltatix_HS_btn_logout_001 = 2131165236;
			
			// aapt resource value: 0x7f070035
			public const int Peltatix_HS_btn_mywork_001 = 2131165237;
			
			// aapt resource value: 0x7f070036
			public const int Peltatix_HS_btn_overview_001 = 2131165238;
			
			// aapt resource value: 0x7f070037
			public const int Peltatix_HS_btn_search_001 = 2131165239;
			
			// aapt resource value: 0x7f070038
			public const int Peltatix_HS_btn_tile_centre_001 = 2131165240;
			
			// aapt resource value: 0x7f070039
			public const int Peltatix_HS_btn_tile_left_001 = 2131165241;
			
			// aapt resource value: 0x7f07003a
			public const int Peltatix_HS_btn_tile_right_001 = 2131165242;
			
			// aapt resource value: 0x7f07003b
			public const int Peltatix_HS_pagenation_empty_001 = 2131165243;
			
			// aapt resource value: 0x7f07003c
			public const int Peltatix_HS_pagenation_fill_001 = 2131165244;
			
			// aapt resource value: 0x7f07003d
			public const int Peltatix_LaunchApp_loginfields_001 = 2131165245;
			
			// aapt resource value: 0x7f07003e
			public const int Peltatix_LaunchApp_Splash_001 = 2131165246;
			
			// aapt resource value: 0x7f07003f
			public const int Peltatix_PI_priority_bar_001 = 2131165247;
			
			// aapt resource value: 0x7f070040
			public const int Peltatix_PM_btn_TimeTaken_001 = 2131165248;
			
			// aapt resource value: 0x7f070041
			public const int Peltatix_PM_btn_TimeTaken_002 = 2131165249;
			
			// aapt resource value: 0x7f070042
			public const int Peltatix_PM_gauges_icon_saved_001 = 2131165250;
			
			// aapt resource value: 0x7f070043
			public const int Peltatix_PM_items_btn_radio_001 = 2131165251;
			
			// aapt resource value: 0x7f070044
			public const int Peltatix_PM_items_btn_radio_002 = 2131165252;
			
			// aapt resource value: 0x7f070045
			public const int Peltatix_PM_items_fail_001 = 2131165253;
			
			// aapt resource value: 0x7f070046
			public const int Peltatix_PM_items_pass_001 = 2131165254;
			
			// aapt resource value: 0x7f070047
			public const int Peltatix_PM_priority_bar_001 = 2131165255;
			
			// aapt resource value: 0x7f070048
			public const int Peltatix_PM_tasks_icon_textline_001 = 2131165256;
			
			// aapt resource value: 0x7f070049
			public const int Peltatix_TR_btn_newMSG_001 = 2131165257;
			
			// aapt resource value: 0x7f07004a
			public const int Peltatix_TR_btn_newMSG_002 = 2131165258;
			
			// aapt resource value: 0x7f07004b
			public const int Peltatix_TR_cell_icon_assign_pool_001 = 2131165259;
			
			// aapt resource value: 0x7f07004c
			public const int Peltatix_TR_cell_icon_attachment_001 = 2131165260;
			
			// aapt resource value: 0x7f07004d
			public const int Peltatix_TR_detailView_new_msg_divider_001 = 2131165261;
			
			// aapt resource value: 0x7f07004e
			public const int peltatix_tr_history_sub_bar_001 = 2131165262;
			
			// aapt resource value: 0x7f07004f
			public const int Peltatix_TR_msg_point_from = 2131165263;
			
			// aapt resource value: 0x7f070050
			public const int Peltatix_TR_msg_point_to = 2131165264;
			
			// aapt resource value: 0x7f070051
			public const int Peltatix_TR_priority_bar_001 = 2131165265;
			
			// aapt resource value: 0x7f070052
			public const int applyall = 2131165266;
			
			// aapt resource value: 0x7f070053
			public const int applytoall = 2131165267;
			
			// aapt resource value: 0x7f070054
			public const int assign_icon = 2131165268;
			
			// aapt resource value: 0x7f070055
			public const int assign_single_icon = 2131165269;
			
			// aapt resource value: 0x7f070056
			public const int attachment_icon = 2131165270;
			
			// aapt resource value: 0x7f070057
			public const int back_button_default_state = 2131165271;
			
			// aapt resource value: 0x7f070058
			public const int back_button_pressed_state = 2131165272;
			
			// aapt resource value: 0x7f070059
			public const int back_button_selector = 2131165273;
			
			// aapt resource value: 0x7f07005a
			public const int bg2 = 2131165274;
			
			// aapt resource value: 0x7f07005b
			public const int bi_tab_button_text_selector = 2131165275;
			
			// aapt resource value: 0x7f07005c
			public const int border_black = 2131165276;
			
			// aapt resource value: 0x7f07005d
			public const int border_select = 2131165277;
			
			// aapt resource value: 0x7f07005e
			public const int bottomactionbar_background = 2131165278;
			
			// aapt resource value: 0x7f07005f
			public const int bottomactionbar_background_black = 2131165279;
			
			// aapt resource value: 0x7f070060
			public const int bottomactionbar_background_blue = 2131165280;
			
			// aapt resource value: 0x7f070061
			public const int bottomactionbar_background_darkgray = 2131165281;
			
			// aapt resource value: 0x7f070062
			public const int bottomactionbar_background_lightgray = 2131165282;
			
			// aapt resource value: 0x7f070063
			public const int bottomactionbar_btn = 2131165283;
			
			// aapt resource value: 0x7f070064
			public const int bottomactionbar_btn_black = 2131165284;
			
			// aapt resource value: 0x7f070065
			public const int bottomactionbar_btn_blue = 2131165285;
			
			// aapt resource value: 0x7f070066
			public const int bottomactionbar_btn_darkgray = 2131165286;
			
			// aapt resource value: 0x7f070067
			public const int bottomactionbar_btn_lightgray = 2131165287;
			
			// aapt resource value: 0x7f070068
			public const int bottomactionbar_btn_normal = 2131165288;
			
			// aapt resource value: 0x7f070069
			public const int bottomactionbar_btn_pressed = 2131165289;
			
			// aapt resource value: 0x7f07006a
			public const int btn_border_state = 2131165290;
			
			// aapt resource value: 0x7f07006b
			public const int btn_select_state = 2131165291;
			
			// aapt resource value: 0x7f07006c
			public const int btn_unchange = 2131165292;
			
			// aapt resource value: 0x7f07006d
			public const int btn_with_bg = 2131165293;
			
			// aapt resource value: 0x7f07006e
			public const int camera = 2131165294;
			
			// aapt resource value: 0x7f07006f
			public const int checkmark = 2131165295;
			
			// aapt resource value: 0x7f070070
			public const int close_wo = 2131165296;
			
			// aapt resource value: 0x7f070071
			public const int common_full_open_on_phone = 2131165297;
			
			// aapt resource value: 0x7f070072
			public const int common_google_signin_btn_icon_dark = 2131165298;
			
			// aapt resource value: 0x7f070073
			public const int common_google_signin_btn_icon_dark_focused = 2131165299;
			
			// aapt resource value: 0x7f070074
			public const int common_google_signin_btn_icon_dark_normal = 2131165300;
			
			// aapt resource value: 0x7f070075
			public const int common_google_signin_btn_icon_dark_normal_background = 2131165301;
			
			// aapt resource value: 0x7f070076
			public const int common_google_signin_btn_icon_disabled = 2131165302;
			
			// aapt resource value: 0x7f070077
			public const int common_google_signin_btn_icon_light = 2131165303;
			
			// aapt resource value: 0x7f070078
			public const int common_google_signin_btn_icon_light_focused = 2131165304;
			
			// aapt resource value: 0x7f070079
			public const int common_google_signin_btn_icon_light_normal = 2131165305;
			
			// aapt resource value: 0x7f07007a
			public const int common_google_signin_btn_icon_light_normal_background = 2131165306;
			
			// aapt resource value: 0x7f07007b
			public const int common_google_signin_btn_text_dark = 2131165307;
			
			// aapt resource value: 0x7f07007c
			public const int common_google_signin_btn_text_dark_focused = 2131165308;
			
			// aapt resource value: 0x7f07007d
			public const int common_google_signin_btn_text_dark_normal = 2131165309;
			
			// aapt resource value: 0x7f07007e
			public const int common_google_signin_btn_text_dark_normal_background = 2131165310;
			
			// aapt resource value: 0x7f07007f
			public const int common_google_signin_btn_text_disabled = 2131165311;
			
			// aapt resource value: 0x7f070080
			public const int common_google_signin_btn_text_light = 2131165312;
			
			// aapt resource value: 0x7f070081
			public const int common_google_signin_btn_text_light_focused = 2131165313;
			
			// aapt resource value: 0x7f070082
			public const int common_google_signin_btn_text_light_normal = 2131165314;
			
			// aapt resource value: 0x7f070083
			public const int common_google_signin_btn_text_light_normal_background = 2131165315;
			
			// aapt resource value: 0x7f070084
			public const int complete_icon = 2131165316;
			
			// aapt resource value: 0x7f070085
			public const int completed_status = 2131165317;
			
			// aapt resource value: 0x7f070086
			public const int create_icon = 2131165318;
			
			// aapt resource value: 0x7f070087
			public const int create_wo = 2131165319;
			
			// aapt resource value: 0x7f070088
			public const int create_wo_inactive = 2131165320;
			
			// aapt resource value: 0x7f070089
			public const int create_wo_selector = 2131165321;
			
			// aapt resource value: 0x7f07008a
			public const int customer_support_button_selector = 2131165322;
			
			// aapt resource value: 0x7f07008b
			public const int delay_icon = 2131165323;
			
			// aapt resource value: 0x7f07008c
			public const int details_icon = 2131165324;
			
			// aapt resource value: 0x7f07008d
			public const int dropdown_btn_holo_dark = 2131165325;
			
			// aapt resource value: 0x7f07008e
			public const int dropdown_btn_holo_light = 2131165326;
			
			// aapt resource value: 0x7f07008f
			public const int dropdown_disabled_holo_dark = 2131165327;
			
			// aapt resource value: 0x7f070090
			public const int dropdown_disabled_holo_light = 2131165328;
			
			// aapt resource value: 0x7f070091
			public const int dropdown_focused_holo_dark = 2131165329;
			
			// aapt resource value: 0x7f070092
			public const int dropdown_focused_holo_light = 2131165330;
			
			// aapt resource value: 0x7f070093
			public const int dropdown_normal_holo_dark = 2131165331;
			
			// aapt resource value: 0x7f070094
			public const int dropdown_normal_holo_light = 2131165332;
			
			// aapt resource value: 0x7f070095
			public const int dropdown_pressed_holo_dark = 2131165333;
			
			// aapt resource value: 0x7f070096
			public const int dropdown_pressed_holo_light = 2131165334;
			
			// aapt resource value: 0x7f070097
			public const int edittext_disable = 2131165335;
			
			// aapt resource value: 0x7f070098
			public const int email_confirmation_remind_later_selector = 2131165336;
			
			// aapt resource value: 0x7f070099
			public const int equipment_list_item_selector = 2131165337;
			
			// aapt resource value: 0x7f07009a
			public const int failed_status = 2131165338;
			
			// aapt resource value: 0x7f07009b
			public const int gauge_reading_down = 2131165339;
			
			// aapt resource value: 0x7f07009c
			public const int gauge_reading_down2 = 2131165340;
			
			// aapt resource value: 0x7f07009d
			public const int gauge_reading_up = 2131165341;
			
			// aapt resource value: 0x7f07009e
			public const int gauge_reading_up2 = 2131165342;
			
			// aapt resource value: 0x7f07009f
			public const int geo_icon = 2131165343;
			
			// aapt resource value: 0x7f0700a0
			public const int googleg_disabled_color_18 = 2131165344;
			
			// aapt resource value: 0x7f0700a1
			public const int googleg_standard_color_18 = 2131165345;
			
			// aapt resource value: 0x7f0700a2
			public const int history_icon = 2131165346;
			
			// aapt resource value: 0x7f0700a3
			public const int home_icon = 2131165347;
			
			// aapt resource value: 0x7f0700a4
			public const int ic_action_done = 2131165348;
			
			// aapt resource value: 0x7f0700a5
			public const int ic_action_overflow = 2131165349;
			
			// aapt resource value: 0x7f0700a6
			public const int ic_action_overflow_dark = 2131165350;
			
			// aapt resource value: 0x7f0700a7
			public const int ic_app_logo = 2131165351;
			
			// aapt resource value: 0x7f0700a8
			public const int ic_clear_black_24dp = 2131165352;
			
			// aapt resource value: 0x7f0700a9
			public const int ic_errorstatus = 2131165353;
			
			// aapt resource value: 0x7f0700aa
			public const int ic_flash = 2131165354;
			
			// aapt resource value: 0x7f0700ab
			public const int ic_launcher_peltatix = 2131165355;
			
			// aapt resource value: 0x7f0700ac
			public const int ic_launcher_foreground = 2131165356;
			
			// aapt resource value: 0x7f0700ad
			public const int ic_push_notification = 2131165357;
			
			// aapt resource value: 0x7f0700ae
			public const int ic_successstatus = 2131165358;
			
			// aapt resource value: 0x7f0700af
			public const int impairment_icon = 2131165359;
			
			// aapt resource value: 0x7f0700b0
			public const int info_icon = 2131165360;
			
			// aapt resource value: 0x7f0700b1
			public const int information = 2131165361;
			
			// aapt resource value: 0x7f0700b2
			public const int left_tab_bg_selected = 2131165362;
			
			// aapt resource value: 0x7f0700b3
			public const int left_tab_bg_unselected = 2131165363;
			
			// aapt resource value: 0x7f0700b4
			public const int left_tab_selector = 2131165364;
			
			// aapt resource value: 0x7f0700b5
			public const int list_item_selector = 2131165365;
			
			// aapt resource value: 0x7f0700b6
			public const int listview_bg = 2131165366;
			
			// aapt resource value: 0x7f0700b7
			public const int Loading_anim_v1 = 2131165367;
			
			// aapt resource value: 0x7f0700b8
			public const int Loading_anim_v2 = 2131165368;
			
			// aapt resource value: 0x7f0700b9
			public const int login_border_select = 2131165369;
			
			// aapt resource value: 0x7f0700ba
			public const int login_btn_back = 2131165370;
			
			// aapt resource value: 0x7f0700bb
			public const int login_btn_disabled = 2131165371;
			
			// aapt resource value: 0x7f0700bc
			public const int login_btn_state = 2131165372;
			
			// aapt resource value: 0x7f0700bd
			public const int login_button_selector = 2131165373;
			
			// aapt resource value: 0x7f0700be
			public const int login_edittext_default = 2131165374;
			
			// aapt resource value: 0x7f0700bf
			public const int login_edittext_disable = 2131165375;
			
			// aapt resource value: 0x7f0700c0
			public const int login_edittext_error_default = 2131165376;
			
			// aapt resource value: 0x7f0700c1
			public const int login_edittext_pressed = 2131165377;
			
			// aapt resource value: 0x7f0700c2
			public const int login_edittext_selector = 2131165378;
			
			// aapt resource value: 0x7f0700c3
			public const int login_error_bg_drawable = 2131165379;
			
			// aapt resource value: 0x7f0700c4
			public const int login_less_transparent_background = 2131165380;
			
			// aapt resource value: 0x7f0700c5
			public const int login_semi_transparent_background = 2131165381;
			
			// aapt resource value: 0x7f0700c6
			public const int logout_icon = 2131165382;
			
			// aapt resource value: 0x7f0700c7
			public const int message_icon = 2131165383;
			
			// aapt resource value: 0x7f0700c8
			public const int msg_reply_btn = 2131165384;
			
			// aapt resource value: 0x7f0700c9
			public const int my_work_icon = 2131165385;
			
			// aapt resource value: 0x7f0700ca
			public const int NA = 2131165386;
			
			// aapt resource value: 0x7f0700cb
			public const int ND = 2131165387;
			
			// aapt resource value: 0x7f0700cc
			public const int new_attachment_icon = 2131165388;
			
			// aapt resource value: 0x7f0700cd
			public const int notebook = 2131165389;
			
			// aapt resource value: 0x7f0700ce
			public const int notification_action_background = 2131165390;
			
			// aapt resource value: 0x7f0700cf
			public const int notification_bg = 2131165391;
			
			// aapt resource value: 0x7f0700d0
			public const int notification_bg_low = 2131165392;
			
			// aapt resource value: 0x7f0700d1
			public const int notification_bg_low_normal = 2131165393;
			
			// aapt resource value: 0x7f0700d2
			public const int notification_bg_low_pressed = 2131165394;
			
			// aapt resource value: 0x7f0700d3
			public const int notification_bg_normal = 2131165395;
			
			// aapt resource value: 0x7f0700d4
			public const int notification_bg_normal_pressed = 2131165396;
			
			// aapt resource value: 0x7f0700d5
			public const int notification_icon_background = 2131165397;
			
			// aapt resource value: 0x7f0700d6
			public const int notification_template_icon_bg = 2131165398;
			
			// aapt resource value: 0x7f0700d7
			public const int notification_template_icon_low_bg = 2131165399;
			
			// aapt resource value: 0x7f0700d8
			public const int notification_tile_bg = 2131165400;
			
			// aapt resource value: 0x7f0700d9
			public const int notify_panel_notification_icon_bg = 2131165401;
			
			// aapt resource value: 0x7f0700da
			public const int overview_icon = 2131165402;
			
			// aapt resource value: 0x7f0700db
			public const int pending_status = 2131165403;
			
			// aapt resource value: 0x7f0700dc
			public const int pi_divider = 2131165404;
			
			// aapt resource value: 0x7f0700dd
			public const int rating_na = 2131165405;
			
			// aapt resource value: 0x7f0700de
			public const int rating_na_FR_PT = 2131165406;
			
			// aapt resource value: 0x7f0700df
			public const int rating_na_large = 2131165407;
			
			// aapt resource value: 0x7f0700e0
			public const int rating_na_large_FR_PT = 2131165408;
			
			// aapt resource value: 0x7f0700e1
			public const int rating_na_medium = 2131165409;
			
			// aapt resource value: 0x7f0700e2
			public const int rating_na_medium_FR_PT = 2131165410;
			
			// aapt resource value: 0x7f0700e3
			public const int rating_na_small = 2131165411;
			
			// aapt resource value: 0x7f0700e4
			public const int rating_na_small_FR_PT = 2131165412;
			
			// aapt resource value: 0x7f0700e5
			public const int rating_rcflag = 2131165413;
			
			// aapt resource value: 0x7f0700e6
			public const int rating_rcflag_large = 2131165414;
			
			// aapt resource value: 0x7f0700e7
			public const int rating_rcflag_medium = 2131165415;
			
			// aapt resource value: 0x7f0700e8
			public const int rating_star = 2131165416;
			
			// aapt resource value: 0x7f0700e9
			public const int rating_star_large = 2131165417;
			
			// aapt resource value: 0x7f0700ea
			public const int rating_star_medium = 2131165418;
			
			// aapt resource value: 0x7f0700eb
			public const int rating_star_small = 2131165419;
			
			// aapt resource value: 0x7f0700ec
			public const int rating_thumb_down = 2131165420;
			
			// aapt resource value: 0x7f0700ed
			public const int rating_thumb_down_large = 2131165421;
			
			// aapt resource value: 0x7f0700ee
			public const int rating_thumb_down_medium = 2131165422;
			
			// aapt resource value: 0x7f0700ef
			public const int rating_thumb_down_small = 2131165423;
			
			// aapt resource value: 0x7f0700f0
			public const int rating_thumb_up = 2131165424;
			
			// aapt resource value: 0x7f0700f1
			public const int rating_thumb_up_large = 2131165425;
			
			// aapt resource value: 0x7f0700f2
			public const int rating_thumb_up_medium = 2131165426;
			
			// aapt resource value: 0x7f0700f3
			public const int rating_thumb_up_small = 2131165427;
			
			// aapt resource value: 0x7f0700f4
			public const int reject_icon = 2131165428;
			
			// aapt resource value: 0x7f0700f5
			public const int right_caret = 2131165429;
			
			// aapt resource value: 0x7f0700f6
			public const int right_tab_bg_selected = 2131165430;
			
			// aapt resource value: 0x7f0700f7
			public const int right_tab_bg_unselected = 2131165431;
			
			// aapt resource value: 0x7f0700f8
			public const int right_tab_selector = 2131165432;
			
			// aapt resource value: 0x7f0700f9
			public const int round_corner = 2131165433;
			
			// aapt resource value: 0x7f0700fa
			public const int round_corner_blue = 2131165434;
			
			// aapt resource value: 0x7f0700fb
			public const int roundedbg = 2131165435;
			
			// aapt resource value: 0x7f0700fc
			public const int roundedbgdark = 2131165436;
			
			// aapt resource value: 0x7f0700fd
			public const int scan_sbu_menu_icon = 2131165437;
			
			// aapt resource value: 0x7f0700fe
			public const int search_icon = 2131165438;
			
			// aapt resource value: 0x7f0700ff
			public const int services = 2131165439;
			
			// aapt resource value: 0x7f070100
			public const int shape_line = 2131165440;
			
			// aapt resource value: 0x7f070101
			public const int Sliding_Menu_Shadow = 2131165441;
			
			// aapt resource value: 0x7f070102
			public const int spinner_default_state = 2131165442;
			
			// aapt resource value: 0x7f070103
			public const int spinner_selected_state = 2131165443;
			
			// aapt resource value: 0x7f070104
			public const int spinner_selector = 2131165444;
			
			// aapt resource value: 0x7f070105
			public const int splash = 2131165445;
			
			// aapt resource value: 0x7f070106
			public const int splash_screen = 2131165446;
			
			// aapt resource value: 0x7f070107
			public const int start_icon = 2131165447;
			
			// aapt resource value: 0x7f070108
			public const int start_icon_white = 2131165448;
			
			// aapt resource value: 0x7f070109
			public const int switch_thumb_selector = 2131165449;
			
			// aapt resource value: 0x7f07010a
			public const int switch_track_selector = 2131165450;
			
			// aapt resource value: 0x7f07010b
			public const int time_taken_icon = 2131165451;
			
			// aapt resource value: 0x7f07010c
			public const int tr_list_focused = 2131165452;
			
			// aapt resource value: 0x7f07010d
			public const int tr_select_state = 2131165453;
			
			// aapt resource value: 0x7f07010e
			public const int tr_unchange = 2131165454;
			
			// aapt resource value: 0x7f07010f
			public const int travel_icon = 2131165455;
			
			// aapt resource value: 0x7f070110
			public const int vpi__tab_indicator = 2131165456;
			
			// aapt resource value: 0x7f070111
			public const int vpi__tab_selected_focused_holo = 2131165457;
			
			// aapt resource value: 0x7f070112
			public const int vpi__tab_selected_holo = 2131165458;
			
			// aapt resource value: 0x7f070113
			public const int vpi__tab_selected_pressed_holo = 2131165459;
			
			// aapt resource value: 0x7f070114
			public const int vpi__tab_unselected_focused_holo = 2131165460;
			
			// aapt resource value: 0x7f070115
			public const int vpi__tab_unselected_holo = 2131165461;
			
			// aapt resource value: 0x7f070116
			public const int vpi__tab_unselected_pressed_holo = 2131165462;
			
			// aapt resource value: 0x7f070117
			public const int waiting = 2131165463;
			
			// aapt resource value: 0x7f070118
			public const int warning_button = 2131165464;
			
			// aapt resource value: 0x7f070119
			public const int wo_created_flag = 2131165465;
			
			// aapt resource value: 0x7f07011a
			public const int wo_created_flag_large = 2131165466;
			
			// aapt resource value: 0x7f07011b
			public const int wo_created_flag_medium = 2131165467;
			
			static Drawable() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			/// <summary>
			/// The private constructor stops anyone from creating an instance, because the class
			/// exists only to hold the drawable ID constants and the static initialization hook
			/// above. Without it, C# would add a public parameterless constructor, and callers
			/// could create useless instances. Removing the class's ability to be constructed does
			/// not affect reading the constants, since they are const and resolved at compile time.
			/// Other parts of this partial class may still add members, but they cannot add a
			/// second parameterless constructor, because one is already declared here.
			/// </summary>
			private Drawable() {
			}
		}
	}
}
#pragma warning restore 1591
