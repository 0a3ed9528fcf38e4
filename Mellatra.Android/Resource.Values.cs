/*
 * Maps resource names to Android integer resource IDs, with one nested class per resource type:
 * animations, animators, attributes, booleans, colors and dimensions. Each ID follows the Android
 * layout 0xPPTTEEEE, where the top byte is the package (0x7F for every value here), the next byte
 * is the type, and the low 16 bits are the entry index within that type. For example, 2130771968
 * is 0x7F010000, which is entry 0 of type 1. Each nested class pairs a static constructor that
 * calls ResourceIdManager.UpdateIdValues with an empty private constructor. Warning 1591, for
 * public members without XML documentation, is disabled here and restored after the namespace,
 * because none of these members have doc comments.
 */
#pragma warning disable 1591

namespace Mellatra.Android {
	
	
	public partial class Resource {
		
		/// <summary>
		/// The constructor is public and empty. Every shown member is a nested type reached through
		/// the class name, so no Resource instance is needed to read an ID; the class is partial,
		/// so other parts may add more.
		/// </summary>
		public Resource() {
		}
		
		public partial class Animation {
			
			/// <summary>
			/// Animation IDs use type byte 0x01, so they run from 2130771968 (0x7F010000, entry 0)
			/// to 2130771971 (0x7F010003, entry 3). Any value passed where an animation resource ID
			/// is expected must come from this range, or Android resolves a resource of another
			/// type or none.
			/// </summary>
			public const int fragment_fast_out_extra_slow_in = 2130771968;
			
			/// <summary>
			/// RotateTextView is entry 1, between fragment_fast_out_extra_slow_in (0) and
			/// slide_in_top (2). Read IDs from the constants, not from position: in other classes
			/// the listing order and the numeric order differ.
			/// </summary>
			public const int RotateTextView = 2130771969;
			
			public const int slide_in_top = 2130771970;
			
			/// <summary>
			/// These are C# const fields, so every use site compiles the literal value into its own
			/// code. If a value here changes, any assembly that read the old constant keeps the old
			/// number until it is rebuilt.
			/// </summary>
			public const int slide_out_bottom = 2130771971;
			
			/// <summary>
			/// The static constructor runs at most once, when the class is first initialized.
			/// Reading one of the const fields above does not trigger it, because the value is
			/// inlined at the use site; it runs only when something else initializes the type.
			/// </summary>
			static Animation() {
				// Calls the Android runtime's ResourceIdManager.UpdateIdValues before the class is
				// first used. The same call appears in every nested class's static constructor in
				// this file.
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			/// <summary>
			/// The private, empty constructor blocks instances from outside, so Animation only
			/// serves as a named group of constants.
			/// </summary>
			private Animation() {
			}
		}
		
		public partial class Animator {
			
			/// <summary>
			/// Animator IDs use type byte 0x02: fragment_close_enter is 2130837504 (0x7F020000,
			/// entry 0), and the six entries run through fragment_open_exit at 2130837509 (entry
			/// 5).
			/// </summary>
			public const int fragment_close_enter = 2130837504;
			
			public const int fragment_close_exit = 2130837505;
			
			public const int fragment_fade_enter = 2130837506;
			
			public const int fragment_fade_exit = 2130837507;
			
			public const int fragment_open_enter = 2130837508;
			
			public const int fragment_open_exit = 2130837509;
			
			/// <summary>
			/// Same pattern as the other nested classes. Const reads do not run this constructor;
			/// only other access that initializes the type does.
			/// </summary>
			static Animator() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			/// <summary>
			/// Private, so Animator cannot be instantiated; it only groups the six IDs above.
			/// </summary>
			private Animator() {
			}
		}
		
		public partial class Attribute {
			
			/// <summary>
			/// Attribute IDs use type byte 0x03. ahBarColor is 2130903047, which is 0x7F030007,
			/// entry 7. Entries 0 to 6 belong to GroupItemTemplate and the six Mvx names listed
			/// further down, so the listing order here is not the numeric order.
			/// </summary>
			public const int ahBarColor = 2130903047;
			
			public const int ahBarLength = 2130903048;
			
			public const int ahBarWidth = 2130903049;
			
			public const int ahCircleColor = 2130903050;
			
			public const int ahDelayMillis = 2130903051;
			
			public const int ahRadius = 2130903052;
			
			public const int ahRimColor = 2130903053;
			
			public const int ahRimWidth = 2130903054;
			
			public const int ahSpinSpeed = 2130903055;
			
			public const int ahText = 2130903056;
			
			public const int ahTextColor = 2130903057;
			
			public const int ahTextSize = 2130903058;
			
			/// <summary>
			/// alpha (2130903059, entry 19) and the lower-case names after it keep counting up by
			/// one from ahTextSize (entry 18). The alphabetical run from ahBarColor onward has no
			/// gaps until the upper-case names interrupt it.
			/// </summary>
			public const int alpha = 2130903059;
			
			public const int background = 2130903060;
			
			public const int background_item = 2130903061;
			
			public const int behindOffset = 2130903062;
			
			public const int behindScrollScale = 2130903063;
			
			public const int behindWidth = 2130903064;
			
			public const int borderAlpha = 2130903065;
			
			public const int borderColor = 2130903066;
			
			public const int borderLength = 2130903067;
			
			public const int borderWidth = 2130903068;
			
			public const int buttonSize = 2130903069;
			
			public const int centered = 2130903070;
			
			public const int circleCrop = 2130903071;
			
			public const int clipPadding = 2130903072;
			
			public const int colorScheme = 2130903073;
			
			public const int cornerRadius = 2130903074;
			
			public const int drawerLayoutStyle = 2130903075;
			
			public const int elevation = 2130903076;
			
			public const int employeeCaption = 2130903077;
			
			public const int employeeName = 2130903078;
			
			public const int employeeSelection = 2130903079;
			
			public const int fadeDegree = 2130903080;
			
			public const int fadeDelay = 2130903081;
			
			public const int fadeEnabled = 2130903082;
			
			public const int fadeLength = 2130903083;
			
			public const int fades = 2130903084;
			
			public const int fillColor = 2130903085;
			
			public const int finderOffset = 2130903086;
			
			public const int font = 2130903087;
			
			public const int fontProviderAuthority = 2130903088;
			
			public const int fontProviderCerts = 2130903089;
			
			public const int fontProviderFetchStrategy = 2130903090;
			
			public const int fontProviderFetchTimeout = 2130903091;
			
			public const int fontProviderPackage = 2130903092;
			
			public const int fontProviderQuery = 2130903093;
			
			public const int fontProviderSystemFontFamily = 2130903094;
			
			public const int fontStyle = 2130903095;
			
			public const int fontVariationSettings = 2130903096;
			
			public const int fontWeight = 2130903097;
			
			public const int footerColor = 2130903098;
			
			public const int footerIndicatorHeight = 2130903099;
			
			public const int footerIndicatorStyle = 2130903100;
			
			public const int footerIndicatorUnderlinePadding = 2130903101;
			
			public const int footerLineHeight = 2130903102;
			
			public const int footerPadding = 2130903103;
			
			public const int gapWidth = 2130903104;
			
			/// <summary>
			/// GroupItemTemplate is 2130903040, entry 0 and the lowest attribute ID, even though it
			/// is listed between gapWidth (entry 64) and imageAspectRatio (entry 65).
			/// </summary>
			public const int GroupItemTemplate = 2130903040;
			
			public const int imageAspectRatio = 2130903105;
			
			public const int imageAspectRatioAdjust = 2130903106;
			
			public const int is_bottom = 2130903107;
			
			public const int lStar = 2130903108;
			
			public const int laserColor = 2130903109;
			
			public const int laserEnabled = 2130903110;
			
			public const int light_icons = 2130903111;
			
			public const int linePosition = 2130903112;
			
			public const int lineWidth = 2130903113;
			
			public const int maskColor = 2130903114;
			
			public const int mode = 2130903115;
			
			/// <summary>
			/// MvxBind through MvxTemplate take entries 1 to 6 (2130903041 to 2130903046). They are
			/// listed after mode (2130903115) but numbered below ahBarColor, so the numbers here
			/// drop back before the sequence resumes.
			/// </summary>
			public const int MvxBind = 2130903041;
			
			public const int MvxDropDownItemTemplate = 2130903042;
			
			public const int MvxItemTemplate = 2130903043;
			
			public const int MvxLang = 2130903044;
			
			public const int MvxSource = 2130903045;
			
			public const int MvxTemplate = 2130903046;
			
			/// <summary>
			/// nestedScrollViewStyle continues at 2130903116, one past mode at 2130903115. The Mvx
			/// entries listed in between use the low range and do not take numbers from this run.
			/// </summary>
			public const int nestedScrollViewStyle = 2130903116;
			
			public const int notApplicable = 2130903117;
			
			public const int pageColor = 2130903118;
			
			public const int propertyId = 2130903119;
			
			public const int queryPatterns = 2130903120;
			
			public const int radius = 2130903121;
			
			public const int rating = 2130903122;
			
			public const int ratingSize = 2130903123;
			
			public const int readOnly = 2130903124;
			
			public const int requiresCorrection = 2130903125;
			
			public const int requiresCorrectionVisible = 2130903126;
			
			public const int roundedCorner = 2130903127;
			
			public const int scale = 2130903128;
			
			public const int scopeUris = 2130903129;
			
			public const int selectedBold = 2130903130;
			
			public const int selectedColor = 2130903131;
			
			public const int selectorDrawable = 2130903132;
			
			public const int selectorEnabled = 2130903133;
			
			public const int separator = 2130903134;
			
			public const int shadowDrawable = 2130903135;
			
			public const int shadowWidth = 2130903136;
			
			/// <summary>
			/// shortcutMatchRequired, at 2130903137, is entry 97 (2130903137 minus the type base
			/// 2130903040).
			/// </summary>
			public const int shortcutMatchRequired = 2130903137;
			
			public const int shouldScaleToFill = 2130903138;
			
			public const int snap = 2130903139;
			
			public const int squaredFinder = 2130903140;
			
			public const int strokeColor = 2130903141;
			
			public const int strokeWidth = 2130903142;
			
			public const int theme = 2130903143;
			
			public const int title = 2130903144;
			
			public const int titlePadding = 2130903145;
			
			public const int title_color = 2130903146;
			
			public const int topPadding = 2130903147;
			
			public const int touchModeAbove = 2130903148;
			
			public const int touchModeBehind = 2130903149;
			
			public const int ttcIndex = 2130903150;
			
			public const int unselectedColor = 2130903151;
			
			public const int viewAbove = 2130903152;
			
			public const int viewBehind = 2130903153;
			
			public const int vpiCirclePageIndicatorStyle = 2130903154;
			
			public const int vpiIconPageIndicatorStyle = 2130903155;
			
			public const int vpiLinePageIndicatorStyle = 2130903156;
			
			public const int vpiTabPageIndicatorStyle = 2130903157;
			
			public const int vpiTitlePageIndicatorStyle = 2130903158;
			
			/// <summary>
			/// vpiUnderlinePageIndicatorStyle is the highest attribute ID, 2130903159, or entry 119
			/// (0x77). The class declares 120 constants, and no value falls outside entries 0 to
			/// 119.
			/// </summary>
			public const int vpiUnderlinePageIndicatorStyle = 2130903159;
			
			/// <summary>
			/// Same static constructor pattern. Each nested class initializes on its own, so
			/// initializing Attribute does not initialize Color or Dimension.
			/// </summary>
			static Attribute() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			/// <summary>
			/// Private constructor, so Attribute is never instantiated; only its constants are
			/// used.
			/// </summary>
			private Attribute() {
			}
		}
		
		public partial class Boolean {
			
			/// <summary>
			/// Boolean IDs use type byte 0x04. The five entries run from 2130968576 (0x7F040000) to
			/// 2130968580 (0x7F040004), in the same order as they are listed.
			/// </summary>
			public const int default_circle_indicator_centered = 2130968576;
			
			public const int default_circle_indicator_snap = 2130968577;
			
			public const int default_line_indicator_centered = 2130968578;
			
			public const int default_title_indicator_selected_bold = 2130968579;
			
			public const int default_underline_indicator_fades = 2130968580;
			
			/// <summary>
			/// Calls UpdateIdValues once, when Boolean is first initialized. Const reads of the
			/// five IDs above are inlined and do not cause it.
			/// </summary>
			static Boolean() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			/// <summary>
			/// Private constructor blocks instances of Boolean.
			/// </summary>
			private Boolean() {
			}
		}
		
		public partial class Color {
			
			/// <summary>
			/// Color IDs use type byte 0x05. actionbar_accentcolor_black is 2131034123, which is
			/// 0x7F05000B, entry 11. Entries 0 to 10 belong to the eleven names beginning with an
			/// upper-case letter, such as DefaultTextColor, HeaderBkgCreate and Red, which are
			/// spread through the list.
			/// </summary>
			public const int actionbar_accentcolor_black = 2131034123;
			
			public const int actionbar_accentcolor_blue = 2131034124;
			
			public const int actionbar_accentcolor_darkgray = 2131034125;
			
			public const int actionbar_accentcolor_lightgray = 2131034126;
			
			public const int actionbar_background_end = 2131034127;
			
			public const int actionbar_background_end_alt = 2131034128;
			
			public const int actionbar_background_item_pressed_end = 2131034129;
			
			public const int actionbar_background_item_pressed_end_alt = 2131034130;
			
			public const int actionbar_background_item_pressed_start = 2131034131;
			
			public const int actionbar_background_item_pressed_start_alt = 2131034132;
			
			public const int actionbar_background_start = 2131034133;
			
			public const int actionbar_background_start_alt = 2131034134;
			
			public const int actionbar_maincolor_black = 2131034135;
			
			public const int actionbar_maincolor_blue = 2131034136;
			
			public const int actionbar_maincolor_darkgray = 2131034137;
			
			public const int actionbar_maincolor_lightgray = 2131034138;
			
			public const int actionbar_pressedcolor_black = 2131034139;
			
			public const int actionbar_pressedcolor_blue = 2131034140;
			
			public const int actionbar_pressedcolor_darkgray = 2131034141;
			
			public const int actionbar_pressedcolor_lightgray = 2131034142;
			
			public const int actionbar_separator = 2131034143;
			
			public const int actionbar_separator_alt = 2131034144;
			
			public const int actionbar_separator_black = 2131034145;
			
			public const int actionbar_separator_blue = 2131034146;
			
			public const int actionbar_separator_darkgray = 2131034147;
			
			public const int actionbar_separator_lightgray = 2131034148;
			
			public const int actionbar_title = 2131034149;
			
			public const int actionbar_title_alt = 2131034150;
			
			public const int actionbar_title_black = 2131034151;
			
			public const int actionbar_title_blue = 2131034152;
			
			public const int actionbar_title_darkgray = 2131034153;
			
			public const int actionbar_title_lightgray = 2131034154;
			
			public const int androidx_core_ripple_material_light = 2131034155;
			
			public const int androidx_core_secondary_text_default_material_light = 2131034156;
			
			public const int black = 2131034157;
			
			public const int blue = 2131034158;
			
			public const int bottomactionbar_background_end = 2131034159;
			
			public const int bottomactionbar_background_item_pressed_end = 2131034160;
			
			public const int bottomactionbar_background_item_pressed_start = 2131034161;
			
			public const int bottomactionbar_background_start = 2131034162;
			
			public const int bottomactionbar_maincolor_black = 2131034163;
			
			public const int bottomactionbar_maincolor_blue = 2131034164;
			
			public const int bottomactionbar_maincolor_darkgray = 2131034165;
			
			public const int bottomactionbar_maincolor_lightgray = 2131034166;
			
			public const int bottomactionbar_pressedcolor_black = 2131034167;
			
			public const int bottomactionbar_pressedcolor_blue = 2131034168;
			
			public const int bottomactionbar_pressedcolor_darkgray = 2131034169;
			
			public const int bottomactionbar_pressedcolor_lightgray = 2131034170;
			
			public const int bottomactionbar_separator = 2131034171;
			
			public const int bottomactionbar_title = 2131034172;
			
			public const int colourBad = 2131034173;
			
			public const int colourDisabled = 2131034174;
			
			public const int colourGood = 2131034175;
			
			public const int colourImportant = 2131034176;
			
			public const int colourNotImportant = 2131034177;
			
			public const int colourTouching = 2131034178;
			
			/// <summary>
			/// The common_google_signin_btn_* colors occupy entries 67 to 77, from 2131034179 to
			/// 2131034189. Like the rest of the lower-case run, they sit in listing order.
			/// </summary>
			public const int common_google_signin_btn_text_dark = 2131034179;
			
			public const int common_google_signin_btn_text_dark_default = 2131034180;
			
			public const int common_google_signin_btn_text_dark_disabled = 2131034181;
			
			public const int common_google_signin_btn_text_dark_focused = 2131034182;
			
			public const int common_google_signin_btn_text_dark_pressed = 2131034183;
			
			public const int common_google_signin_btn_text_light = 2131034184;
			
			public const int common_google_signin_btn_text_light_default = 2131034185;
			
			public const int common_google_signin_btn_text_light_disabled = 2131034186;
			
			public const int common_google_signin_btn_text_light_focused = 2131034187;
			
			public const int common_google_signin_btn_text_light_pressed = 2131034188;
			
			public const int common_google_signin_btn_tint = 2131034189;
			
			public const int cool_grey = 2131034190;
			
			public const int customer_support_btn_color = 2131034191;
			
			public const int customer_support_text_color = 2131034192;
			
			/// <summary>
			/// DefaultTextColor is 2131034112, which is 0x7F050000: entry 0 and the lowest color
			/// ID, although it is listed after customer_support_text_color (entry 80).
			/// </summary>
			public const int DefaultTextColor = 2131034112;
			
			public const int default_circle_indicator_fill_color = 2131034193;
			
			public const int default_circle_indicator_page_color = 2131034194;
			
			public const int default_circle_indicator_stroke_color = 2131034195;
			
			public const int default_line_indicator_selected_color = 2131034196;
			
			public const int default_line_indicator_unselected_color = 2131034197;
			
			public const int default_title_indicator_footer_color = 2131034198;
			
			public const int default_title_indicator_selected_color = 2131034199;
			
			public const int default_title_indicator_text_color = 2131034200;
			
			public const int default_underline_indicator_selected_color = 2131034201;
			
			public const int footer_color = 2131034202;
			
			public const int forgot_password_link_color = 2131034203;
			
			public const int forgot_password_link_color_clicked = 2131034204;
			
			public const int french_blue = 2131034205;
			
			public const int gray30 = 2131034206;
			
			public const int gray40 = 2131034207;
			
			public const int gray60 = 2131034208;
			
			public const int gray80 = 2131034209;
			
			public const int gray95 = 2131034210;
			
			public const int green = 2131034211;
			
			public const int grey = 2131034212;
			
			/// <summary>
			/// HeaderBkgCreate (entry 1), HeaderBkgWarning (entry 2) and HomeHeaderBkg (entry 3)
			/// break the numeric sequence between grey (entry 100) and hyperlink_text_selector
			/// (entry 101).
			/// </summary>
			public const int HeaderBkgCreate = 2131034113;
			
			public const int HeaderBkgWarning = 2131034114;
			
			public const int HomeHeaderBkg = 2131034115;
			
			public const int hyperlink_text_selector = 2131034213;
			
			/// <summary>
			/// icp_1 through icp_12 take entries in text order, not numeric order: icp_1 is
			/// 2131034214, icp_10 is 2131034215 and icp_2 is 2131034218. A loop that computes an ID
			/// from a number would pick the wrong constant.
			/// </summary>
			public const int icp_1 = 2131034214;
			
			public const int icp_10 = 2131034215;
			
			public const int icp_11 = 2131034216;
			
			public const int icp_12 = 2131034217;
			
			public const int icp_2 = 2131034218;
			
			public const int icp_3 = 2131034219;
			
			public const int icp_4 = 2131034220;
			
			public const int icp_5 = 2131034221;
			
			public const int icp_6 = 2131034222;
			
			public const int icp_7 = 2131034223;
			
			public const int icp_8 = 2131034224;
			
			public const int icp_9 = 2131034225;
			
			public const int icp_list_item = 2131034226;
			
			public const int impairment_bg_color = 2131034227;
			
			public const int indianred3 = 2131034228;
			
			/// <summary>
			/// InputError is entry 4 (2131034116), one of the low-range names placed by spelling
			/// among the lower-case entries.
			/// </summary>
			public const int InputError = 2131034116;
			
			public const int limegreen = 2131034229;
			
			public const int list_item_selected = 2131034230;
			
			public const int login_button_color_default = 2131034231;
			
			public const int login_button_color_disabled = 2131034232;
			
			public const int login_button_color_pressed = 2131034233;
			
			public const int login_error_bg_color = 2131034234;
			
			public const int login_less_transparent_color = 2131034235;
			
			public const int login_semi_transparent_color = 2131034236;
			
			public const int mirage_black = 2131034237;
			
			public const int myactionbar_background = 2131034238;
			
			public const int myactionbar_btn_bg = 2131034239;
			
			public const int myactionbar_title_color = 2131034240;
			
			public const int MyWorkHeaderBkg = 2131034117;
			
			public const int notification_action_color_filter = 2131034241;
			
			public const int notification_icon_bg_color = 2131034242;
			
			public const int notification_material_background_media_default_color = 2131034243;
			
			public const int pager_black = 2131034244;
			
			public const int pager_blue = 2131034245;
			
			public const int pager_darkgray = 2131034246;
			
			public const int pager_lightgray = 2131034247;
			
			public const int PMDetailHeaderBkg = 2131034118;
			
			public const int PMFailColor = 2131034119;
			
			public const int PMPassColor = 2131034120;
			
			public const int pm_wo_list_item_text_color = 2131034248;
			
			public const int pm_wo_priority_cell_bg = 2131034249;
			
			public const int primary_text_default_material_dark = 2131034250;
			
			public const int rcflag_colour_selector = 2131034251;
			
			/// <summary>
			/// red (2131034252, entry 140) and Red below (2131034121, entry 9) are separate
			/// constants, because C# names are case-sensitive. Using one in place of the other
			/// compiles without error but selects a different color resource.
			/// </summary>
			public const int red = 2131034252;
			
			public const int Red = 2131034121;
			
			public const int references_link_color = 2131034253;
			
			public const int scanner_mask_background = 2131034254;
			
			public const int secondary_text_default_material_dark = 2131034255;
			
			public const int skyblue = 2131034256;
			
			public const int statusGray = 2131034257;
			
			public const int steelblue = 2131034258;
			
			public const int tab_selected_text_color = 2131034259;
			
			public const int tab_selection_border = 2131034260;
			
			public const int tab_selection_false = 2131034261;
			
			public const int tab_selection_true = 2131034262;
			
			public const int tab_unselected_text_color = 2131034263;
			
			/// <summary>
			/// TRDetailHeaderBkg, at 2131034122, is entry 10, the last of the upper-case range. The
			/// next ID, 2131034123, is actionbar_accentcolor_black.
			/// </summary>
			public const int TRDetailHeaderBkg = 2131034122;
			
			public const int viewfinder_border = 2131034264;
			
			public const int viewfinder_laser = 2131034265;
			
			public const int viewfinder_mask = 2131034266;
			
			/// <summary>
			/// The vpi__ names keep their double underscore as written. They run from entry 155
			/// (2131034267) to entry 164 (2131034276).
			/// </summary>
			public const int vpi__background_holo_dark = 2131034267;
			
			public const int vpi__background_holo_light = 2131034268;
			
			public const int vpi__bright_foreground_disabled_holo_dark = 2131034269;
			
			public const int vpi__bright_foreground_disabled_holo_light = 2131034270;
			
			public const int vpi__bright_foreground_holo_dark = 2131034271;
			
			public const int vpi__bright_foreground_holo_light = 2131034272;
			
			public const int vpi__bright_foreground_inverse_holo_dark = 2131034273;
			
			public const int vpi__bright_foreground_inverse_holo_light = 2131034274;
			
			public const int vpi__dark_theme = 2131034275;
			
			public const int vpi__light_theme = 2131034276;
			
			public const int white = 2131034277;
			
			/// <summary>
			/// yellow is the highest color ID, 2131034278, which is 0x7F0500A6, entry 166. The
			/// class declares 167 color constants in all.
			/// </summary>
			public const int yellow = 2131034278;
			
			/// <summary>
			/// Same static constructor pattern. Color is the largest class here, but its constants
			/// are all compile-time values, so reading them does not depend on this constructor
			/// running.
			/// </summary>
			static Color() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			/// <summary>
			/// Private constructor, so Color only serves as a group of IDs.
			/// </summary>
			private Color() {
			}
		}
		
		public partial class Dimension {
			
			/// <summary>
			/// Dimension IDs use type byte 0x06, starting at 2131099648 (0x7F060000). Unlike
			/// Attribute and Color, every name here starts lower-case, and the numbers rise by one
			/// in listing order.
			/// </summary>
			public const int actionbar_accentheight = 2131099648;
			
			public const int actionbar_height = 2131099649;
			
			public const int actionbar_home_item_width = 2131099650;
			
			public const int actionbar_item_height = 2131099651;
			
			public const int actionbar_item_height_over = 2131099652;
			
			public const int actionbar_item_height_overflow = 2131099653;
			
			public const int actionbar_item_width = 2131099654;
			
			public const int asset_scanner_screen_general_margin = 2131099655;
			
			public const int asset_scanner_view_horizontal_margin = 2131099656;
			
			public const int asset_scanner_view_vertical_margin = 2131099657;
			
			public const int asset_top_description_font_size = 2131099658;
			
			public const int assign_get_list_button_height = 2131099659;
			
			public const int assign_get_list_button_width = 2131099660;
			
			public const int bi_tab_font_size = 2131099661;
			
			public const int compat_button_inset_horizontal_material = 2131099662;
			
			public const int compat_button_inset_vertical_material = 2131099663;
			
			public const int compat_button_padding_horizontal_material = 2131099664;
			
			public const int compat_button_padding_vertical_material = 2131099665;
			
			public const int compat_control_corner_material = 2131099666;
			
			public const int compat_notification_large_icon_max_height = 2131099667;
			
			public const int compat_notification_large_icon_max_width = 2131099668;
			
			public const int copyright_text_size = 2131099669;
			
			/// <summary>
			/// def_drawer_elevation is 2131099670, entry 22, which is 2131099670 minus the type
			/// base 2131099648.
			/// </summary>
			public const int def_drawer_elevation = 2131099670;
			
			public const int default_circle_indicator_radius = 2131099671;
			
			public const int default_circle_indicator_stroke_width = 2131099672;
			
			public const int default_line_indicator_gap_width = 2131099673;
			
			public const int default_line_indicator_line_width = 2131099674;
			
			public const int default_line_indicator_stroke_width = 2131099675;
			
			public const int default_title_indicator_clip_padding = 2131099676;
			
			public const int default_title_indicator_footer_indicator_height = 2131099677;
			
			public const int default_title_indicator_footer_indicator_underline_padding = 2131099678;
			
			public const int default_title_indicator_footer_line_height = 2131099679;
			
			public const int default_title_indicator_footer_padding = 2131099680;
			
			public const int default_title_indicator_text_size = 2131099681;
			
			public const int default_title_indicator_title_padding = 2131099682;
			
			public const int default_title_indicator_top_padding = 2131099683;
			
			public const int equip_detail_lable_right_margin = 2131099684;
			
			public const int equip_detail_value_left_margin = 2131099685;
			
			public const int filter_label_width = 2131099686;
			
			public const int geo_location_no_internet_title_font_size = 2131099687;
			
			public const int geo_location_settings_title_font_size = 2131099688;
			
			public const int geo_location_statusbar_font_size = 2131099689;
			
			public const int large_font_size = 2131099690;
			
			public const int large_margin = 2131099691;
			
			public const int list_item_font_size = 2131099692;
			
			public const int list_item_medium_font_size = 2131099693;
			
			public const int list_item_small_font_size = 2131099694;
			
			public const int login_button_corner_radius = 2131099695;
			
			public const int login_content_view_height = 2131099696;
			
			public const int login_edit_text_corner_radius = 2131099697;
			
			public const int login_footer_image_bottom_margin = 2131099698;
			
			public const int login_general_margin_large = 2131099699;
			
			public const int login_general_margin_medium = 2131099700;
			
			public const int login_general_margin_small = 2131099701;
			
			public const int login_header_height = 2131099702;
			
			public const int login_large_font_size = 2131099703;
			
			public const int login_regular_font_size = 2131099704;
			
			public const int login_small_font_size = 2131099705;
			
			public const int medium_margin = 2131099706;
			
			/// <summary>
			/// The notification_* dimensions take entries 59 to 73 in a contiguous run, from
			/// 2131099707 to 2131099721.
			/// </summary>
			public const int notification_action_icon_size = 2131099707;
			
			public const int notification_action_text_size = 2131099708;
			
			public const int notification_big_circle_margin = 2131099709;
			
			public const int notification_content_margin_start = 2131099710;
			
			public const int notification_large_icon_height = 2131099711;
			
			public const int notification_large_icon_width = 2131099712;
			
			public const int notification_main_column_padding_top = 2131099713;
			
			public const int notification_media_narrow_margin = 2131099714;
			
			public const int notification_right_icon_size = 2131099715;
			
			public const int notification_right_side_padding_top = 2131099716;
			
			public const int notification_small_icon_background_padding = 2131099717;
			
			public const int notification_small_icon_size_as_large = 2131099718;
			
			public const int notification_subtext_size = 2131099719;
			
			public const int notification_top_pad = 2131099720;
			
			public const int notification_top_pad_large_text = 2131099721;
			
			public const int primary_button_text_size = 2131099722;
			
			public const int priority_cell_width = 2131099723;
			
			public const int regular_font_size = 2131099724;
			
			public const int small_font_size = 2131099725;
			
			public const int small_margin = 2131099726;
			
			/// <summary>
			/// title_font_size is the highest dimension ID, 2131099727, which is 0x7F06004F, entry
			/// 79. That gives 80 dimension constants, entries 0 to 79.
			/// </summary>
			public const int title_font_size = 2131099727;
			
			/// <summary>
			/// Same static constructor as the other nested classes: UpdateIdValues runs once, when
			/// Dimension is first initialized, and not on const reads.
			/// </summary>
			static Dimension() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			/// <summary>
			/// Private constructor, so Dimension cannot be instantiated; like every nested class
			/// here, it only holds constants.
			/// </summary>
			private Dimension() {
			}
		}
	}
}
#pragma warning restore 1591
