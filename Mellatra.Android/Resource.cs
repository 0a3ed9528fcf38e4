#pragma warning disable 1591

namespace Mellatra.Android
{
	public partial class Resource
	{
		public partial class Id
		{
			
			/// <summary>
			/// This is the first lowercase-initial name by value. 2131230855 is one past
			/// TotalRecipientsLabel (2131230854) because every uppercase ASCII letter sorts before
			/// every lowercase one. Lines in this file are arranged alphabetically without regard
			/// to case, so a neighbouring line says little about a constant's value.
			/// </summary>
			public const int acceptRejectTextView = 2131230855;
			
			/// <summary>
			/// This sorts after acceptRejectTextView because the fifth characters differ: 'p' (112)
			/// in "accep" comes before 's' (115) in "acces". That gives 2131230856, one above it.
			/// </summary>
			public const int accessibility_action_clickable_span = 2131230856;
			
			/// <summary>
			/// The numbered suffixes sort as text, not as numbers. _0 is 2131230857, _1 is
			/// 2131230858, and _10 through _19 follow at 2131230859 to 2131230868 before _2
			/// appears. An action index therefore cannot be turned into an id by adding it to _0's
			/// value.
			/// </summary>
			public const int accessibility_custom_action_0 = 2131230857;
			
			public const int accessibility_custom_action_1 = 2131230858;
			
			/// <summary>
			/// _10 follows _1 directly because "1" is a prefix of "10", and a prefix sorts before
			/// any longer string that starts with it. That is why _10 takes 2131230859 while _2 is
			/// still ten slots away.
			/// </summary>
			public const int accessibility_custom_action_10 = 2131230859;
			
			public const int accessibility_custom_action_11 = 2131230860;
			
			public const int accessibility_custom_action_12 = 2131230861;
			
			public const int accessibility_custom_action_13 = 2131230862;
			
			public const int accessibility_custom_action_14 = 2131230863;
			
			public const int accessibility_custom_action_15 = 2131230864;
			
			public const int accessibility_custom_action_16 = 2131230865;
			
			public const int accessibility_custom_action_17 = 2131230866;
			
			public const int accessibility_custom_action_18 = 2131230867;
			
			public const int accessibility_custom_action_19 = 2131230868;
			
			/// <summary>
			/// _2 lands at 2131230869, right after _19 (2131230868). Adding the index 2 to _0's
			/// value (2131230857) would give 2131230859, which is _10's value, so arithmetic on
			/// these ids selects the wrong action.
			/// </summary>
			public const int accessibility_custom_action_2 = 2131230869;
			
			public const int accessibility_custom_action_20 = 2131230870;
			
			public const int accessibility_custom_action_21 = 2131230871;
			
			public const int accessibility_custom_action_22 = 2131230872;
			
			public const int accessibility_custom_action_23 = 2131230873;
			
			public const int accessibility_custom_action_24 = 2131230874;
			
			public const int accessibility_custom_action_25 = 2131230875;
			
			public const int accessibility_custom_action_26 = 2131230876;
			
			public const int accessibility_custom_action_27 = 2131230877;
			
			public const int accessibility_custom_action_28 = 2131230878;
			
			public const int accessibility_custom_action_29 = 2131230879;
			
			public const int accessibility_custom_action_3 = 2131230880;
			
			/// <summary>
			/// _30 and _31 (2131230881, 2131230882) sit between _3 (2131230880) and _4
			/// (2131230883). This follows the same text ordering, so the thirty-two entries are
			/// contiguous but are not in numeric order of their suffixes.
			/// </summary>
			public const int accessibility_custom_action_30 = 2131230881;
			
			public const int accessibility_custom_action_31 = 2131230882;
			
			public const int accessibility_custom_action_4 = 2131230883;
			
			public const int accessibility_custom_action_5 = 2131230884;
			
			public const int accessibility_custom_action_6 = 2131230885;
			
			public const int accessibility_custom_action_7 = 2131230886;
			
			public const int accessibility_custom_action_8 = 2131230887;
			
			/// <summary>
			/// _9 is the last of the block at 2131230888. '9' is the highest digit, so it sorts
			/// after every other suffix, including the two-digit ones starting with '1', '2' and
			/// '3'.
			/// </summary>
			public const int accessibility_custom_action_9 = 2131230888;
			
			/// <summary>
			/// 2131230889 comes before actionAttachBtn (2131230890) because the digit '0' (48)
			/// sorts before the uppercase 'A' (65) at the seventh character.
			/// </summary>
			public const int action0 = 2131230889;
			
			/// <summary>
			/// After "action", uppercase continuations come first (actionAttachBtn 2131230890
			/// through actionSubmitBtn 2131230894), then the underscore group (2131230895 to
			/// 2131230902), then lowercase ones such as actionbar. This is because 'A'–'Z' (65–90)
			/// &lt; '_' (95) &lt; 'a'–'z' (97–122).
			/// </summary>
			public const int actionAttachBtn = 2131230890;
			
			public const int actionAttachBtnText = 2131230891;
			
			/// <summary>
			/// This line sits above actionCancelBtn, yet its value, 2131230903, is eleven higher
			/// than that constant's 2131230892. In ordinal order, 'b' (98) follows both 'C' (67)
			/// and '_' (95). Its own prefix group, actionbar_actions to actionbar_title_layout,
			/// fills 2131230904 to 2131230914.
			/// </summary>
			public const int actionbar = 2131230903;
			
			public const int actionbar_actions = 2131230904;
			
			public const int actionbar_home = 2131230905;
			
			public const int actionbar_home_bg = 2131230906;
			
			public const int actionbar_home_btn = 2131230907;
			
			public const int actionbar_home_is_back = 2131230908;
			
			public const int actionbar_home_logo = 2131230909;
			
			public const int actionbar_item = 2131230910;
			
			public const int actionbar_progress = 2131230911;
			
			public const int actionbar_spinner = 2131230912;
			
			public const int actionbar_title = 2131230913;
			
			public const int actionbar_title_layout = 2131230914;
			
			/// <summary>
			/// This takes 2131230892 even though it is listed after the whole actionbar group. The
			/// value comes from ordinal order, where uppercase 'C' precedes lowercase 'b'; the line
			/// order is case-insensitive.
			/// </summary>
			public const int actionCancelBtn = 2131230892;
			
			public const int actionOkBtn = 2131230893;
			
			/// <summary>
			/// "actions" follows every actionbar_ name because 's' (115) &gt; 'b' (98). That puts
			/// it at 2131230915, one past actionbar_title_layout.
			/// </summary>
			public const int actions = 2131230915;
			
			public const int actionSubmitBtn = 2131230894;
			
			/// <summary>
			/// This is 2131230896, one above action_assignee_container (2131230895), even though it
			/// is listed first. At the first differing character, '_' (95) in "assignee_" sorts
			/// before 'e' (101) in "assigneee".
			/// </summary>
			public const int action_assigneee_name_tv = 2131230896;
			
			public const int action_assignee_container = 2131230895;
			
			public const int action_container = 2131230897;
			
			public const int action_date_tv = 2131230898;
			
			public const int action_divider = 2131230899;
			
			public const int action_image = 2131230900;
			
			public const int action_label = 2131230901;
			
			public const int action_text = 2131230902;
			
			/// <summary>
			/// This has the smallest value in the class, 2131230720, and starts the uppercase
			/// block. add_service, four lines down, is 2131230916, which shows how far apart
			/// neighbours in this file can be.
			/// </summary>
			public const int AddressLabel = 2131230720;
			
			public const int AddressText = 2131230721;
			
			public const int add_service = 2131230916;
			
			public const int adjust_height = 2131230917;
			
			public const int adjust_width = 2131230918;
			
			/// <summary>
			/// These are compile-time constants, so C# copies each value into any code that
			/// references it. If a value here changes, code compiled earlier against the old value
			/// keeps using that old value until it is rebuilt.
			/// </summary>
			public const int admin = 2131230919;
			
			/// <summary>
			/// A name sorts immediately after any name that is its prefix. admin (2131230919) is
			/// followed by admin_error (2131230920), admin_label (2131230921) and then admin_tax
			/// (2131230922).
			/// </summary>
			public const int admin_error = 2131230920;
			
			public const int admin_label = 2131230921;
			
			public const int admin_tax = 2131230922;
			
			public const int admin_tax_error = 2131230923;
			
			public const int admin_tax_label = 2131230924;
			
			public const int peltatix_anywhere_text = 2131230925;
			
			public const int peltatix_copyright = 2131230926;
			
			/// <summary>
			/// This sits in the uppercase block at 2131230722, right after AddressText
			/// (2131230721). The lowercase apply_all_bar on the next line is 2131230927, more than
			/// two hundred higher.
			/// </summary>
			public const int ApplyButton = 2131230722;
			
			public const int apply_all_bar = 2131230927;
			
			public const int apply_all_button = 2131230928;
			
			public const int apply_task_sequence = 2131230929;
			
			public const int arrowUp = 2131230930;
			
			public const int arrow_image = 2131230931;
			
			public const int assessment_comments_label = 2131230932;
			
			public const int assessment_comments_partition = 2131230933;
			
			public const int assessment_comments_value = 2131230934;
			
			public const int assessment_comments_view = 2131230935;
			
			/// <summary>
			/// Each asset_barcode_ and asset_code_ constant is a separate element with its own
			/// value. asset_barcode_border through asset_barcode_tv run 2131230936 to 2131230939,
			/// and the asset_code_ family continues at 2131230940.
			/// </summary>
			public const int asset_barcode_border = 2131230936;
			
			public const int asset_barcode_label_tv = 2131230937;
			
			public const int asset_barcode_ll = 2131230938;
			
			public const int asset_barcode_tv = 2131230939;
			
			public const int asset_code_border = 2131230940;
			
			public const int asset_code_label = 2131230941;
			
			public const int asset_code_label_tv = 2131230942;
			
			public const int asset_code_ll = 2131230943;
			
			public const int asset_code_partition = 2131230944;
			
			public const int asset_code_tv = 2131230945;
			
			public const int asset_code_value = 2131230946;
			
			public const int asset_code_view = 2131230947;
			
			public const int asset_scan_btn = 2131230948;
			
			/// <summary>
			/// This is 2131230952, after assign_ll (2131230951), because '_' (95) in "assign_"
			/// sorts before 'e' (101) in "assigne". In the file, this line is listed above all
			/// three assign_ entries.
			/// </summary>
			public const int assigned_to_tv = 2131230952;
			
			/// <summary>
			/// 'B' (66) in "assigneeBox" sorts before '_' in "assignee_", so this takes 2131230953.
			/// The underscore-separated assignee_label to assignee_text_view follow at 2131230954
			/// to 2131230956.
			/// </summary>
			public const int assigneeBox = 2131230953;
			
			/// <summary>
			/// This is in the uppercase block at 2131230723, between ApplyButton (2131230722) and
			/// BottomTitle (2131230724), even though the file lists it among the lowercase assign
			/// names.
			/// </summary>
			public const int AssigneeDispatchInfo = 2131230723;
			
			public const int assignee_label = 2131230954;
			
			public const int assignee_layout = 2131230955;
			
			public const int assignee_text_view = 2131230956;
			
			public const int assign_btn = 2131230949;
			
			public const int assign_label_tv = 2131230950;
			
			public const int assign_ll = 2131230951;
			
			public const int async = 2131230957;
			
			/// <summary>
			/// Under the prefix "attach", the order is attachPhotoImg (2131230958), attach_file
			/// (2131230959) and then attachedImgDisplay (2131230960), because 'P' (80) &lt; '_'
			/// (95) &lt; 'e' (101).
			/// </summary>
			public const int attachedImgDisplay = 2131230960;
			
			public const int attachedImgListContainer = 2131230961;
			
			public const int attachmentContainer = 2131230962;
			
			public const int attachment_filename = 2131230963;
			
			public const int attachment_icon = 2131230964;
			
			public const int attachment_item_ll = 2131230965;
			
			public const int attachment_label = 2131230966;
			
			/// <summary>
			/// This is 2131230968, one above attachment_list_ll (2131230967) on the next line. The
			/// two share "attachment_list", and then '_' (95) sorts before 'v' (118).
			/// </summary>
			public const int attachment_listview_container = 2131230968;
			
			public const int attachment_list_ll = 2131230967;
			
			public const int attachment_name = 2131230969;
			
			public const int attachment_row = 2131230970;
			
			public const int attachment_selection = 2131230971;
			
			public const int attachPhotoImg = 2131230958;
			
			public const int attach_file = 2131230959;
			
			/// <summary>
			/// This name is used exactly as spelled. After "att", 't' (116) follows 'a' (97), so it
			/// comes after every attachment_ constant, at 2131230972.
			/// </summary>
			public const int attatchment_selection = 2131230972;
			
			/// <summary>
			/// "attch" sorts after "attat" because 'c' (99) &gt; 'a' (97) at the fourth character.
			/// attchDateAdded, attchFileName and attchImgThumb therefore take 2131230973 to
			/// 2131230975.
			/// </summary>
			public const int attchDateAdded = 2131230973;
			
			public const int attchFileName = 2131230974;
			
			public const int attchImgThumb = 2131230975;
			
			public const int auto = 2131230976;
			
			public const int autofocus_btn = 2131230977;
			
			public const int backBtnTop = 2131230978;
			
			public const int base_layout = 2131230979;
			
			public const int basic_info = 2131230980;
			
			public const int billable = 2131230981;
			
			public const int blocking = 2131230982;
			
			/// <summary>
			/// bottom (2131230983) is a prefix of bottom_section, so it comes first. bottom_section
			/// (2131230984) then precedes bottomePadding (2131230985) because '_' (95) &lt; 'e'
			/// (101). In the file, bottomePadding is listed above bottom_section.
			/// </summary>
			public const int bottom = 2131230983;
			
			public const int bottomePadding = 2131230985;
			
			/// <summary>
			/// This takes 2131230724 in the uppercase block, right after AssigneeDispatchInfo, well
			/// away from the lowercase bottom names around it in the file.
			/// </summary>
			public const int BottomTitle = 2131230724;
			
			public const int bottom_section = 2131230984;
			
			public const int btn_flash = 2131230986;
			
			public const int btn_remind_later = 2131230987;
			
			public const int btn_verify = 2131230988;
			
			public const int bubble_pointer = 2131230989;
			
			public const int buildingInput = 2131230990;
			
			/// <summary>
			/// BuildingLabel (2131230725) and BuildingSelector (2131230726) are uppercase and come
			/// before ButtonsTable (2131230727). The lowercase buildingInput one line up is
			/// 2131230990.
			/// </summary>
			public const int BuildingLabel = 2131230725;
			
			public const int BuildingSelector = 2131230726;
			
			public const int building_dropdown_ll = 2131230991;
			
			public const int building_info = 2131230992;
			
			public const int building_label = 2131230993;
			
			public const int building_layout = 2131230994;
			
			public const int building_name = 2131230995;
			
			public const int building_text = 2131230996;
			
			public const int building_text_field = 2131230997;
			
			public const int ButtonsTable = 2131230727;
			
			public const int button_bar = 2131230998;
			
			public const int button_parent = 2131230999;
			
			public const int button_row = 2131231000;
			
			public const int button_toolbar = 2131231001;
			
			public const int by_tv = 2131231002;
			
			public const int call_list = 2131231003;
			
			public const int cancel = 2131231004;
			
			/// <summary>
			/// This uppercase name (2131230728) and the lowercase cancel (2131231004) are separate
			/// members. C# compares member names case-sensitively, and the two values are 276
			/// apart.
			/// </summary>
			public const int CancelButton = 2131230728;
			
			public const int cancel_action = 2131231005;
			
			public const int cancel_btn = 2131231006;
			
			public const int cancel_button = 2131231007;
			
			public const int capital_planning_view = 2131231008;
			
			public const int celBkgImage = 2131231009;
			
			public const int cf_data = 2131231010;
			
			public const int cf_label = 2131231011;
			
			public const int change_lease = 2131231012;
			
			public const int checkBtn = 2131231013;
			
			public const int chronometer = 2131231014;
			
			public const int clear_form_btn = 2131231015;
			
			public const int close_wo_checkbox = 2131231016;
			
			public const int comment = 2131231017;
			
			public const int comment_label = 2131231018;
			
			public const int CommunicationList = 2131230729;
			
			public const int complete = 2131231019;
			
			public const int completed_by_desc = 2131231021;
			
			public const int complete_warning_view = 2131231020;
			
			public const int completion_progress_indicator = 2131231022;
			
			public const int completion_summary = 2131231023;
			
			public const int condition_label = 2131231024;
			
			public const int condition_partition = 2131231025;
			
			public const int condition_value = 2131231026;
			
			public const int condition_view = 2131231027;
			
			public const int confirmation = 2131231028;
			
			public const int ConfirmationTable = 2131230730;
			
			public const int contactInput = 2131231029;
			
			public const int ContactName = 2131230731;
			
			public const int contact_label = 2131231030;
			
			public const int contact_layout = 2131231031;
			
			public const int contact_phone_text = 2131231032;
			
			public const int contact_phone_view = 2131231033;
			
			public const int contact_support_button = 2131231034;
			
			public const int contact_text = 2131231035;
			
			public const int contact_text_field = 2131231036;
			
			public const int content = 2131231037;
			
			/// <summary>
			/// These lowercase c names continue in ordinal order. correction_info_section
			/// (2131231038) precedes corrective_work_order_text (2131231039) because '_' (95) &lt;
			/// 'v' (118) after "correcti".
			/// </summary>
			public const int correction_info_section = 2131231038;
			
			public const int corrective_work_order_text = 2131231039;
			
			public const int corrective_work_order_view = 2131231040;
			
			/// <summary>
			/// createBtn is 2131231041, before create_btn (2131231042) and create_button
			/// (2131231043), because 'B' (66) &lt; '_' (95). The file lists them in the same
			/// relative order here.
			/// </summary>
			public const int createBtn = 2131231041;
			
			public const int create_btn = 2131231042;
			
			public const int create_button = 2131231043;
			
			public const int create_listView = 2131231044;
			
			public const int create_scroll_view = 2131231045;
			
			/// <summary>
			/// This is 2131231047, after create_wo_button (2131231046), although it is listed
			/// first. After "create_w", 'o' (111) sorts before 'o' followed by 'r' only when the
			/// strings are compared further, and "wo_" (with '_' at 95) precedes "wor" ('r' at
			/// 114).
			/// </summary>
			public const int create_work_order = 2131231047;
			
			public const int create_work_order_item_1 = 2131231048;
			
			public const int create_wo_button = 2131231046;
			
			public const int custom = 2131231049;
			
			public const int customSpinnerLayout = 2131231050;
			
			public const int customSpinnerText = 2131231051;
			
			public const int custom_fields_list = 2131231053;
			
			public const int custom_field_view = 2131231052;
			
			public const int dark = 2131231054;
			
			public const int DateCompletedLabel = 2131230732;
			
			public const int DateCompletedText = 2131230733;
			
			public const int DateSentLabel = 2131230734;
			
			public const int DateSentText = 2131230735;
			
			public const int dateText = 2131231055;
			
			public const int date_completed = 2131231056;
			
			public const int date_completed_label = 2131231057;
			
			public const int date_ll = 2131231058;
			
			public const int date_picker = 2131231059;
			
			public const int date_tv = 2131231060;
			
			public const int delete_service = 2131231061;
			
			public const int description = 2131231062;
			
			public const int DetailLayout = 2131230736;
			
			public const int detailNote = 2131231063;
			
			/// <summary>
			/// "details" (2131231072) comes after the whole detail_ group, which ends with
			/// detail_presentation at 2131231071, because '_' (95) &lt; 's' (115). The file,
			/// however, lists details before the detail_ lines.
			/// </summary>
			public const int details = 2131231072;
			
			public const int details_item_1 = 2131231073;
			
			public const int details_item_2 = 2131231074;
			
			/// <summary>
			/// details_item_2 (2131231074) is a prefix of details_item_2_1, so it comes first.
			/// details_item_2_1 and details_item_2_2 follow at 2131231075 and 2131231076, before
			/// details_item_3 (2131231077).
			/// </summary>
			public const int details_item_2_1 = 2131231075;
			
			public const int details_item_2_2 = 2131231076;
			
			public const int details_item_3 = 2131231077;
			
			public const int details_item_4 = 2131231078;
			
			public const int details_item_4_2 = 2131231079;
			
			public const int details_item_5 = 2131231080;
			
			public const int details_item_6 = 2131231081;
			
			public const int details_item_7 = 2131231082;
			
			public const int details_item_8 = 2131231083;
			
			public const int details_ll = 2131231084;
			
			public const int details_name_1 = 2131231085;
			
			public const int details_name_2 = 2131231086;
			
			public const int details_name_2_1 = 2131231087;
			
			public const int details_name_2_2 = 2131231088;
			
			public const int details_name_3 = 2131231089;
			
			public const int details_name_4 = 2131231090;
			
			public const int details_name_4_2 = 2131231091;
			
			public const int details_name_5 = 2131231092;
			
			public const int details_name_6 = 2131231093;
			
			public const int details_name_7 = 2131231094;
			
			public const int details_name_8 = 2131231095;
			
			public const int details_reference_label = 2131231096;
			
			public const int details_reference_list = 2131231097;
			
			public const int details_text = 2131231098;
			
			public const int details_text_1 = 2131231099;
			
			public const int details_text_2 = 2131231100;
			
			/// <summary>
			/// Listed after details_text_2, this takes 2131231101. The next two entries,
			/// details_text_2_1 (2131231102) and details_text_2_2 (2131231103), come later because
			/// '2' (50) sorts before '_' (95) at the fourteenth character.
			/// </summary>
			public const int details_text_22 = 2131231101;
			
			public const int details_text_2_1 = 2131231102;
			
			public const int details_text_2_2 = 2131231103;
			
			public const int details_text_3 = 2131231104;
			
			/// <summary>
			/// This is 2131231105, right after details_text_3 (2131231104), because "3" is a prefix
			/// of "333". details_text_4 then follows at 2131231106.
			/// </summary>
			public const int details_text_333 = 2131231105;
			
			public const int details_text_4 = 2131231106;
			
			public const int details_text_4_2 = 2131231107;
			
			public const int details_text_5 = 2131231108;
			
			public const int details_text_6 = 2131231109;
			
			public const int details_text_7 = 2131231110;
			
			public const int details_text_8 = 2131231111;
			
			public const int details_tv = 2131231112;
			
			/// <summary>
			/// Its value, 2131231065, is lower than details (2131231072), although the file lists
			/// it after details_tv. The underscore of "detail_" sorts before the 's' of "details".
			/// </summary>
			public const int detail_border = 2131231065;
			
			/// <summary>
			/// This takes 2131231064, one below detail_border (2131231065), because the uppercase
			/// 'E' (69) sorts before the lowercase 'b' (98) after "detail_".
			/// </summary>
			public const int detail_Equipment_Text = 2131231064;
			
			public const int detail_intstructions_text = 2131231066;
			
			public const int detail_intstructions_title = 2131231067;
			
			public const int detail_label_tv = 2131231068;
			
			public const int detail_msg_layout = 2131231069;
			
			public const int detail_msg_view = 2131231070;
			
			public const int detail_presentation = 2131231071;
			
			public const int devices_item_1 = 2131231113;
			
			public const int DeviceType = 2131230737;
			
			public const int dialog_button = 2131231114;
			
			public const int directoryList = 2131231115;
			
			public const int display_id = 2131231116;
			
			public const int DistributeEmail = 2131230738;
			
			public const int DistributeLabel = 2131230739;
			
			public const int DistributeSms = 2131230740;
			
			public const int DistributeVoice = 2131230741;
			
			public const int DistributionChannelLabel = 2131230742;
			
			public const int DistributionChannelText = 2131230743;
			
			public const int divider = 2131231117;
			
			public const int dropBar = 2131231118;
			
			public const int DueDateButton = 2131230744;
			
			public const int DueDateTitle = 2131230745;
			
			public const int due_date = 2131231119;
			
			public const int due_date_container = 2131231120;
			
			public const int due_text = 2131231121;
			
			public const int eeSelector = 2131231122;
			
			public const int emergency_contact_info = 2131231123;
			
			/// <summary>
			/// This sorts after empName (2131231124) and empTab (2131231125), taking 2131231126. At
			/// the fourth character, 'N' (78) and 'T' (84) both come before 'l' (108).
			/// </summary>
			public const int employeeCaption = 2131231126;
			
			public const int EmployeeName = 2131230746;
			
			public const int employeeNameInput = 2131231127;
			
			public const int EmployeeRole = 2131230747;
			
			public const int EmployeeRoleLabel = 2131230748;
			
			public const int EmployeeRolesList = 2131230749;
			
			public const int employeeSel = 2131231128;
			
			public const int EmployeeSentText = 2131230750;
			
			/// <summary>
			/// employee_button (2131231129) comes after employeeNameInput (2131231127) and
			/// employeeSel (2131231128) because '_' (95) sorts after uppercase letters. In the
			/// file, it is listed below those two.
			/// </summary>
			public const int employee_button = 2131231129;
			
			public const int empName = 2131231124;
			
			public const int empTab = 2131231125;
			
			public const int end_padder = 2131231130;
			
			public const int enterTimeBtn = 2131231131;
			
			public const int EquipmentInfo = 2131230751;
			
			/// <summary>
			/// This is 2131231141, after all the equip_ names (2131231132 to 2131231140). After
			/// "equip", 'm' (109) sorts after '_' (95), even though the file lists equipmentInput
			/// first.
			/// </summary>
			public const int equipmentInput = 2131231141;
			
			public const int equipment_address = 2131231142;
			
			public const int equipment_id = 2131231143;
			
			public const int equipment_item_base = 2131231144;
			
			public const int equipment_label = 2131231145;
			
			public const int equip_address = 2131231132;
			
			public const int equip_detail_layout = 2131231133;
			
			public const int equip_gauge_reading_listview = 2131231134;
			
			public const int equip_list_layout = 2131231135;
			
			public const int equip_list_view = 2131231136;
			
			public const int equip_name = 2131231137;
			
			public const int equip_title_layout = 2131231138;
			
			public const int equip_wo_history_listview = 2131231139;
			
			public const int equip_wo_list = 2131231140;
			
			/// <summary>
			/// estimatedTime (2131231150) follows est_useful_life_view (2131231149). After "est",
			/// 'i' (105) is greater than '_' (95).
			/// </summary>
			public const int estimatedTime = 2131231150;
			
			public const int est_useful_life_label = 2131231146;
			
			public const int est_useful_life_partition = 2131231147;
			
			public const int est_useful_life_value = 2131231148;
			
			public const int est_useful_life_view = 2131231149;
			
			public const int et_primary_email = 2131231151;
			
			public const int expected_completion_date_label = 2131231152;
			
			public const int expected_completion_date_value = 2131231153;
			
			public const int external = 2131231154;
			
			public const int fail_Image = 2131231155;
			
			public const int falseBtn = 2131231156;
			
			public const int FilterTitle = 2131230752;
			
			public const int filter_layout = 2131231157;
			
			public const int first_half = 2131231158;
			
			public const int flash_btn = 2131231159;
			
			public const int floorInput = 2131231160;
			
			public const int FloorLabel = 2131230753;
			
			public const int FloorSelector = 2131230754;
			
			public const int floor_dropdown_ll = 2131231161;
			
			public const int floor_info = 2131231162;
			
			public const int floor_label = 2131231163;
			
			public const int floor_layout = 2131231164;
			
			public const int floor_name = 2131231165;
			
			public const int floor_text = 2131231166;
			
			public const int floor_text_field = 2131231167;
			
			public const int focus_thief = 2131231168;
			
			public const int footer_logo = 2131231169;
			
			public const int footer_presentation = 2131231170;
			
			public const int forever = 2131231171;
			
			public const int fragment_container = 2131231172;
			
			public const int fragment_container_view_tag = 2131231173;
			
			public const int fullscreen = 2131231174;
			
			/// <summary>
			/// gaugeReadingHistoryDateTaken through gaugeReadingHistory_linearLayout1 take
			/// 2131231175 to 2131231178. This places them ahead of gauge_history_basicinfo_view
			/// (2131231179) because 'R' (82) &lt; '_' (95).
			/// </summary>
			public const int gaugeReadingHistoryDateTaken = 2131231175;
			
			public const int gaugeReadingHistoryValue = 2131231176;
			
			public const int gaugeReadingHistoryWorkOrderId = 2131231177;
			
			public const int gaugeReadingHistory_linearLayout1 = 2131231178;
			
			/// <summary>
			/// gaugesTextLayout (2131231184) and gauges_view (2131231185) come after every gauge_
			/// name. 's' (115) follows '_' (95), and within the gauges group, 'T' (84) precedes '_'
			/// (95).
			/// </summary>
			public const int gaugesTextLayout = 2131231184;
			
			public const int gauges_view = 2131231185;
			
			public const int gauge_history_basicinfo_view = 2131231179;
			
			public const int gauge_reading_selection = 2131231180;
			
			public const int gauge_reading_tv = 2131231181;
			
			public const int gauge_spinner = 2131231182;
			
			public const int gauge_value_text = 2131231183;
			
			public const int GeneralInspectionNote = 2131230755;
			
			public const int GeneralInspectionNoteLabel = 2131230756;
			
			public const int geoDispatchGPSBatterySaving = 2131231186;
			
			public const int geoDispatchGPSHighAccuracy = 2131231187;
			
			public const int geoDispatchGPSOptionsGroup = 2131231188;
			
			public const int geoDispatchHeader = 2131231189;
			
			public const int geoDispatchStatusAvailable = 2131231190;
			
			public const int geoDispatchStatusBreak = 2131231191;
			
			public const int geoDispatchStatusGroup = 2131231192;
			
			public const int geoDispatchStatusText = 2131231193;
			
			public const int geoDispatchStatusUnAvailable = 2131231194;
			
			public const int geo_away = 2131231195;
			
			public const int geo_away_end_date = 2131231196;
			
			public const int geo_away_end_label = 2131231197;
			
			public const int geo_away_end_layout = 2131231198;
			
			public const int geo_away_footnote_label = 2131231199;
			
			public const int geo_away_label = 2131231200;
			
			public const int geo_away_start_date = 2131231201;
			
			public const int geo_away_start_label = 2131231202;
			
			public const int geo_away_start_layout = 2131231203;
			
			public const int geo_config = 2131231204;
			
			public const int geo_config_away_switch = 2131231205;
			
			public const int geo_config_desc = 2131231206;
			
			public const int geo_config_label = 2131231207;
			
			public const int geo_config_switch = 2131231208;
			
			public const int geo_dispatch_header_layout = 2131231209;
			
			/// <summary>
			/// The day groups are in alphabetical order, not weekday order. geo_friday is
			/// 2131231210, geo_monday is 2131231216, then saturday, sunday, thursday and tuesday,
			/// with geo_wednesday at 2131231231. Each day's base, _label and _times entries are
			/// consecutive.
			/// </summary>
			public const int geo_friday = 2131231210;
			
			public const int geo_friday_label = 2131231211;
			
			public const int geo_friday_times = 2131231212;
			
			/// <summary>
			/// This takes 2131231215, after geo_gps_optimization_label (2131231214), because '_'
			/// (95) &lt; 'w' (119) after "geo_gps". The three geo_gps entries sit between
			/// geo_friday_times (2131231212) and geo_monday (2131231216).
			/// </summary>
			public const int geo_gpswifi_footnote = 2131231215;
			
			public const int geo_gps_optimization = 2131231213;
			
			public const int geo_gps_optimization_label = 2131231214;
			
			/// <summary>
			/// geo_monday is 2131231216, four above geo_friday (2131231210) rather than three,
			/// because the geo_gps entries occupy 2131231213 to 2131231215. From monday onward,
			/// each day's base value is three above the previous day's base (saturday 2131231219,
			/// sunday 2131231222).
			/// </summary>
			public const int geo_monday = 2131231216;
			
			public const int geo_monday_label = 2131231217;
			
			public const int geo_monday_times = 2131231218;
			
			public const int geo_saturday = 2131231219;
			
			public const int geo_saturday_label = 2131231220;
			
			public const int geo_saturday_times = 2131231221;
			
			public const int geo_sunday = 2131231222;
			
			public const int geo_sunday_label = 2131231223;
			
			public const int geo_sunday_times = 2131231224;
			
			public const int geo_thursday = 2131231225;
			
			public const int geo_thursday_label = 2131231226;
			
			public const int geo_thursday_times = 2131231227;
			
			public const int geo_tuesday = 2131231228;
			
			public const int geo_tuesday_label = 2131231229;
			
			public const int geo_tuesday_times = 2131231230;
			
			public const int geo_wednesday = 2131231231;
			
			public const int geo_wednesday_label = 2131231232;
			
			public const int geo_wednesday_times = 2131231233;
			
			/// <summary>
			/// Under "geo_work", the order is geo_work_hours (2131231234 to 2131231236), then
			/// geo_workhours_ (from 2131231237), then geo_workinghours_ (from 2131231243), because
			/// '_' (95) &lt; 'h' (104) &lt; 'i' (105).
			/// </summary>
			public const int geo_workhours_cancelbutton = 2131231237;
			
			public const int geo_workhours_end_label = 2131231238;
			
			public const int geo_workhours_end_picker = 2131231239;
			
			public const int geo_workhours_okbutton = 2131231240;
			
			public const int geo_workhours_start_label = 2131231241;
			
			public const int geo_workhours_start_picker = 2131231242;
			
			/// <summary>
			/// The switch entries follow day-name order too. friday is 2131231243, monday
			/// 2131231244, saturday 2131231245, sunday 2131231246, thursday 2131231247, tuesday
			/// 2131231248 and wednesday 2131231249, so Monday-first index arithmetic would not
			/// reach the right switch.
			/// </summary>
			public const int geo_workinghours_switch_friday = 2131231243;
			
			public const int geo_workinghours_switch_monday = 2131231244;
			
			public const int geo_workinghours_switch_saturday = 2131231245;
			
			public const int geo_workinghours_switch_sunday = 2131231246;
			
			public const int geo_workinghours_switch_thursday = 2131231247;
			
			public const int geo_workinghours_switch_tuesday = 2131231248;
			
			public const int geo_workinghours_switch_wednesday = 2131231249;
			
			public const int geo_work_hours = 2131231234;
			
			public const int geo_work_hours_footnote = 2131231235;
			
			public const int geo_work_hours_label = 2131231236;
			
			public const int get_list_btn = 2131231250;
			
			public const int gif_view = 2131231251;
			
			public const int grand_total = 2131231252;
			
			public const int grand_total_label = 2131231253;
			
			public const int headerBarTop = 2131231254;
			
			public const int headerLayout = 2131231255;
			
			public const int headerNoInternet = 2131231256;
			
			public const int headerTitle = 2131231257;
			
			public const int historyNotes = 2131231258;
			
			public const int history_list = 2131231259;
			
			public const int history_tv = 2131231260;
			
			public const int holo_black = 2131231261;
			
			public const int holo_blue = 2131231262;
			
			public const int holo_gray = 2131231263;
			
			public const int holo_light = 2131231264;
			
			public const int homeBtn = 2131231265;
			
			public const int home_btn_bg_image = 2131231266;
			
			public const int home_btn_number_bg = 2131231267;
			
			public const int home_btn_number_text = 2131231268;
			
			public const int home_btn_title_text = 2131231269;
			
			public const int home_page1 = 2131231270;
			
			public const int home_page2 = 2131231271;
			
			public const int home_page3 = 2131231272;
			
			public const int horizontal_view_item = 2131231273;
			
			public const int hourList = 2131231274;
			
			public const int icon = 2131231275;
			
			public const int icon_group = 2131231276;
			
			public const int icon_only = 2131231277;
			
			public const int id_date = 2131231278;
			
			public const int id_text = 2131231279;
			
			public const int imageIcon = 2131231280;
			
			public const int imageView1 = 2131231281;
			
			public const int imageView2 = 2131231282;
			
			public const int imageView3 = 2131231283;
			
			public const int image_bg = 2131231284;
			
			public const int image_container_ll = 2131231285;
			
			public const int image_displayer = 2131231286;
			
			public const int image_layout = 2131231287;
			
			public const int img_triState = 2131231288;
			
			public const int immediateDispatch = 2131231289;
			
			public const int immediateDispatchText = 2131231290;
			
			public const int impairment_button = 2131231291;
			
			public const int impairment_completion_date = 2131231292;
			
			public const int impairment_desc = 2131231293;
			
			public const int impairment_label = 2131231294;
			
			public const int impairment_reason = 2131231295;
			
			public const int impairment_view = 2131231296;
			
			public const int inactive_equip_container = 2131231297;
			
			public const int inactive_equip_layout = 2131231298;
			
			public const int inactive_text = 2131231299;
			
			public const int include1 = 2131231300;
			
			public const int include2 = 2131231301;
			
			public const int include_closed_chk = 2131231302;
			
			public const int indicator = 2131231303;
			
			public const int info = 2131231304;
			
			public const int InfoTable = 2131230757;
			
			public const int inspection_detail_row = 2131231305;
			
			public const int inspection_list = 2131231306;
			
			public const int install_cost_label = 2131231307;
			
			public const int install_cost_partition = 2131231308;
			
			public const int install_cost_value = 2131231309;
			
			public const int install_cost_view = 2131231310;
			
			public const int install_date_label = 2131231311;
			
			public const int install_date_partition = 2131231312;
			
			public const int install_date_value = 2131231313;
			
			public const int install_date_view = 2131231314;
			
			public const int instructionInput = 2131231315;
			
			public const int instructions = 2131231318;
			
			public const int instruction_label = 2131231316;
			
			public const int instruction_title = 2131231317;
			
			public const int isAssign = 2131231319;
			
			public const int isAttch = 2131231320;
			
			public const int isImpairment = 2131231321;
			
			public const int italic = 2131231322;
			
			public const int itemColorCode = 2131231323;
			
			public const int itemContent = 2131231324;
			
			public const int itemCount = 2131231325;
			
			public const int itemTile = 2131231326;
			
			public const int item_Header = 2131231327;
			
			public const int item_types_container = 2131231328;
			
			public const int itemsListItemLayout = 2131231329;
			
			public const int items_rootView = 2131231330;
			
			public const int labelSubject = 2131231331;
			
			public const int labor = 2131231332;
			
			public const int labor_error = 2131231333;
			
			public const int labor_label = 2131231334;
			
			public const int labor_tax = 2131231335;
			
			public const int labor_tax_error = 2131231336;
			
			public const int labor_tax_label = 2131231337;
			
			public const int last_assessment_label = 2131231338;
			
			public const int last_assessment_partition = 2131231339;
			
			public const int last_assessment_value = 2131231340;
			
			public const int last_assessment_view = 2131231341;
			
			public const int last_inspection_label = 2131231342;
			
			public const int last_inspection_row = 2131231343;
			
			public const int layout = 2131231344;
			
			public const int lease_code = 2131231345;
			
			public const int lease_code_list = 2131231346;
			
			public const int lease_description = 2131231347;
			
			public const int lease_list = 2131231348;
			
			public const int left = 2131231349;
			
			public const int light = 2131231350;
			
			public const int line1 = 2131231351;
			
			public const int line3 = 2131231352;
			
			/// <summary>
			/// This all-lowercase name and linearLayout1 on the next line are separate members. C#
			/// names are case-sensitive, so both can exist. This one is 2131231366, after
			/// linear_layout_container (2131231365), because lowercase 'l' (108) sorts after '_'
			/// (95).
			/// </summary>
			public const int linearlayout1 = 2131231366;
			
			/// <summary>
			/// linearLayout1 is 2131231353, thirteen below linearlayout1. Uppercase 'L' (76) sorts
			/// before '_' and before every lowercase letter, so the whole linearLayout series comes
			/// first.
			/// </summary>
			public const int linearLayout1 = 2131231353;
			
			/// <summary>
			/// linearLayout10 through linearLayout12 (2131231354 to 2131231356) sit between
			/// linearLayout1 and linearLayout2 (2131231357). This is because "1" is a prefix of
			/// "10", the same text ordering used by the numbered accessibility entries.
			/// </summary>
			public const int linearLayout10 = 2131231354;
			
			public const int linearLayout11 = 2131231355;
			
			public const int linearLayout12 = 2131231356;
			
			public const int linearLayout2 = 2131231357;
			
			public const int linearLayout3 = 2131231358;
			
			public const int linearLayout4 = 2131231359;
			
			public const int linearLayout5 = 2131231360;
			
			public const int linearLayout6 = 2131231361;
			
			public const int linearLayout7 = 2131231362;
			
			public const int linearLayout8 = 2131231363;
			
			/// <summary>
			/// linearLayout9 closes the numbered series at 2131231364. It is eleven above
			/// linearLayout1, not eight, because the three two-digit names were placed inside the
			/// sequence.
			/// </summary>
			public const int linearLayout9 = 2131231364;
			
			public const int linear_layout_container = 2131231365;
			
			/// <summary>
			/// This is 2131231368, one above list_item_divider (2131231367), which is listed after
			/// it. After "list", '_' (95) sorts before 'v' (118).
			/// </summary>
			public const int listview_parent = 2131231368;
			
			public const int list_item_divider = 2131231367;
			
			public const int loadingImage = 2131231369;
			
			public const int loadingProgressBar = 2131231370;
			
			public const int loadingProgressWheel = 2131231371;
			
			public const int loading_text = 2131231372;
			
			public const int LocationDetail = 2131230758;
			
			public const int LocationDetailLabel = 2131230759;
			
			public const int location_name = 2131231373;
			
			public const int login_btn = 2131231374;
			
			public const int login_content_bg = 2131231375;
			
			public const int login_content_body = 2131231376;
			
			public const int login_content_footer = 2131231377;
			
			public const int login_content_layout = 2131231378;
			
			public const int login_error_tv = 2131231379;
			
			public const int login_image = 2131231380;
			
			public const int login_image_layout = 2131231381;
			
			/// <summary>
			/// The login_okta_ entries take 2131231382 to 2131231388 and sit between
			/// login_image_layout (2131231381) and login_part (2131231389). The letter 'o' in
			/// "okta" falls between 'i' and 'p'.
			/// </summary>
			public const int login_okta_btn = 2131231382;
			
			public const int login_okta_content_bg = 2131231383;
			
			public const int login_okta_content_body = 2131231384;
			
			public const int login_okta_error_tv = 2131231385;
			
			public const int login_okta_image = 2131231386;
			
			public const int login_okta_image_layout = 2131231387;
			
			public const int login_okta_sso_content_layout = 2131231388;
			
			public const int login_part = 2131231389;
			
			public const int login_text = 2131231390;
			
			public const int login_view = 2131231391;
			
			public const int mainView = 2131231392;
			
			public const int main_content = 2131231393;
			
			public const int main_content_top = 2131231394;
			
			public const int main_header = 2131231395;
			
			public const int make_border = 2131231396;
			
			public const int make_label_tv = 2131231397;
			
			public const int make_ll = 2131231398;
			
			public const int make_tv = 2131231399;
			
			public const int margin = 2131231400;
			
			public const int markup = 2131231401;
			
			public const int markup_error = 2131231402;
			
			public const int markup_label = 2131231403;
			
			public const int markup_tax = 2131231404;
			
			public const int markup_tax_error = 2131231405;
			
			public const int markup_tax_label = 2131231406;
			
			public const int mask = 2131231407;
			
			public const int maskLayer = 2131231408;
			
			public const int material = 2131231409;
			
			public const int material_error = 2131231410;
			
			public const int material_label = 2131231411;
			
			public const int material_tax = 2131231412;
			
			public const int material_tax_error = 2131231413;
			
			public const int material_tax_label = 2131231414;
			
			public const int media_actions = 2131231415;
			
			public const int media_controller_compat_view_tag = 2131231416;
			
			public const int menuContent = 2131231417;
			
			public const int menuCountText = 2131231418;
			
			public const int menuIcon = 2131231419;
			
			public const int MenuList = 2131230760;
			
			public const int menuText = 2131231420;
			
			public const int menu_frame = 2131231421;
			
			public const int Message = 2131230761;
			
			public const int MessageLabel = 2131230762;
			
			public const int MessageText = 2131230763;
			
			public const int minList = 2131231422;
			
			public const int model_border = 2131231423;
			
			public const int model_label_tv = 2131231424;
			
			public const int model_ll = 2131231425;
			
			public const int model_tv = 2131231426;
			
			public const int msgBody = 2131231427;
			
			public const int msgCancelBtn = 2131231428;
			
			public const int msgDateLayout = 2131231429;
			
			public const int msgSendBtn = 2131231430;
			
			public const int msgSubject = 2131231431;
			
			public const int MvxBindingTagUnique = 2131230764;
			
			public const int my_work_btn = 2131231432;
			
			public const int nameText = 2131231433;
			
			public const int newAttachmentBtn = 2131231434;
			
			public const int newAttachmentBtnView = 2131231435;
			
			public const int newBtn = 2131231436;
			
			public const int newMessagePanel = 2131231437;
			
			public const int newTaskDetailBtnView = 2131231438;
			
			public const int NextButton = 2131230765;
			
			public const int noInternetText = 2131231439;
			
			/// <summary>
			/// none (2131231449) follows no_wo_history_tv (2131231448). After "no", '_' (95) sorts
			/// before 'n' (110), so all the no_ entries (2131231440 to 2131231448) come first.
			/// </summary>
			public const int none = 2131231449;
			
			public const int normal = 2131231450;
			
			public const int notes = 2131231455;
			
			public const int notes_title = 2131231456;
			
			public const int note_edittext = 2131231452;
			
			public const int note_textview = 2131231453;
			
			public const int note_view = 2131231454;
			
			public const int NotificationLabel = 2131230766;
			
			public const int NotificationStatusText = 2131230767;
			
			public const int NotificationTypeLabel = 2131230768;
			
			public const int NotificationTypeSelector = 2131230769;
			
			public const int NotificationTypeText = 2131230770;
			
			public const int notification_background = 2131231457;
			
			public const int notification_main_column = 2131231458;
			
			public const int notification_main_column_container = 2131231459;
			
			public const int notify_chkbox = 2131231460;
			
			/// <summary>
			/// not_applicable is 2131231451, between normal (2131231450) and note_edittext
			/// (2131231452). In "not_" against "note", '_' (95) comes before 'e' (101). The file
			/// lists it far lower, after notify_chkbox.
			/// </summary>
			public const int not_applicable = 2131231451;
			
			public const int no_attachment_tv = 2131231440;
			
			public const int no_attachment_view = 2131231441;
			
			public const int no_connection_header = 2131231442;
			
			public const int no_connection_image = 2131231443;
			
			public const int no_data_item = 2131231444;
			
			public const int no_data_tv = 2131231445;
			
			public const int no_equip_found_tv = 2131231446;
			
			public const int no_readings_tv = 2131231447;
			
			public const int no_wo_history_tv = 2131231448;
			
			public const int offline_image = 2131231461;
			
			public const int ok = 2131231462;
			
			public const int okta_sign_in_text = 2131231463;
			
			public const int or_layout = 2131231464;
			
			public const int or_text = 2131231465;
			
			public const int other_services_indicator = 2131231466;
			
			public const int other_services_tab = 2131231467;
			
			public const int overflow_spinner = 2131231468;
			
			public const int overview_btn = 2131231469;
			
			public const int overview_listView = 2131231470;
			
			public const int page1Btn = 2131231471;
			
			public const int page2Btn = 2131231472;
			
			public const int page_container = 2131231473;
			
			public const int pager = 2131231474;
			
			public const int pagingBar = 2131231475;
			
			public const int parent_layout = 2131231476;
			
			public const int passFailGroup = 2131231477;
			
			public const int pass_Image = 2131231478;
			
			public const int person_text = 2131231479;
			
			/// <summary>
			/// pickerLable (2131231497) comes after every pi_detail_ entry, which ends at
			/// 2131231496, because '_' (95) &lt; 'c' (99) after "pi". The file lists the pi_detail_
			/// lines after the picker ones.
			/// </summary>
			public const int pickerLable = 2131231497;
			
			public const int pickerMinus = 2131231498;
			
			public const int pickerPlus = 2131231499;
			
			public const int pickerTextInput = 2131231500;
			
			public const int picker_filter_layout = 2131231501;
			
			/// <summary>
			/// The pi_detail_ entries occupy 2131231480 to 2131231496 in paired _label and _value
			/// order. For example, pi_detail_assigned_to_label is 2131231480 and its value partner
			/// is 2131231481.
			/// </summary>
			public const int pi_detail_assigned_to_label = 2131231480;
			
			public const int pi_detail_assigned_to_value = 2131231481;
			
			public const int pi_detail_auto_cancel_date_label = 2131231482;
			
			public const int pi_detail_auto_cancel_date_value = 2131231483;
			
			public const int pi_detail_button = 2131231484;
			
			public const int pi_detail_floors_completed_label = 2131231485;
			
			public const int pi_detail_floors_completed_value = 2131231486;
			
			public const int pi_detail_inspection_notes_label = 2131231487;
			
			public const int pi_detail_inspection_notes_value = 2131231488;
			
			public const int pi_detail_inspection_status_label = 2131231489;
			
			public const int pi_detail_inspection_status_value = 2131231490;
			
			public const int pi_detail_location_details_label = 2131231491;
			
			public const int pi_detail_location_details_value = 2131231492;
			
			public const int pi_detail_requires_correction_label = 2131231493;
			
			public const int pi_detail_requires_correction_value = 2131231494;
			
			public const int pi_detail_tasks_completed_label = 2131231495;
			
			public const int pi_detail_tasks_completed_value = 2131231496;
			
			/// <summary>
			/// This uppercase name takes 2131230771, with PMGaugesList, PMItemsList and PMTasksList
			/// following through 2131230774. 'M' (77) sorts before 'r' (114), so they come before
			/// ProgressBar (2131230775).
			/// </summary>
			public const int PMGaugeReadingHistoryList = 2131230771;
			
			public const int PMGaugesList = 2131230772;
			
			/// <summary>
			/// pmhistory_listview (2131231507) comes after pm_views (2131231506) because 'h' (104)
			/// &gt; '_' (95) after "pm".
			/// </summary>
			public const int pmhistory_listview = 2131231507;
			
			public const int PMItemsList = 2131230773;
			
			public const int PMTasksList = 2131230774;
			
			public const int pm_attach_listview = 2131231502;
			
			public const int pm_attach_view = 2131231503;
			
			public const int pm_detail_layout = 2131231504;
			
			public const int pm_history_view = 2131231505;
			
			public const int pm_views = 2131231506;
			
			public const int pointer_pad = 2131231508;
			
			public const int poolsTab = 2131231509;
			
			public const int pos_num = 2131231510;
			
			public const int presentation_header = 2131231511;
			
			public const int preventive_cell = 2131231512;
			
			public const int preventive_cell_gauges = 2131231513;
			
			public const int previous_note = 2131231514;
			
			public const int previous_note_text = 2131231515;
			
			public const int previous_rating = 2131231516;
			
			public const int priority = 2131231517;
			
			public const int priority_number = 2131231518;
			
			public const int priority_tv = 2131231519;
			
			public const int priority_view = 2131231520;
			
			public const int ProgressBar = 2131230775;
			
			/// <summary>
			/// After "prop", uppercase letters sort first. propNum is 2131231521, propTypeDropDown
			/// 2131231522, and this lowercase 'e' name 2131231523, although the file lists it above
			/// the other two.
			/// </summary>
			public const int propertyDropDown = 2131231523;
			
			public const int propertyInput = 2131231524;
			
			public const int PropertyLabel = 2131230776;
			
			public const int PropertyName = 2131230777;
			
			public const int PropertyNameLabel = 2131230778;
			
			public const int PropertyNameText = 2131230779;
			
			public const int propertyPickerLayout = 2131231525;
			
			public const int PropertySelector = 2131230780;
			
			public const int property_dropdown_ll = 2131231526;
			
			public const int property_label = 2131231527;
			
			public const int property_layout = 2131231528;
			
			public const int property_name = 2131231529;
			
			public const int property_text = 2131231530;
			
			public const int property_text_field = 2131231531;
			
			public const int propNum = 2131231521;
			
			public const int propTypeDropDown = 2131231522;
			
			public const int quantity = 2131231532;
			
			public const int quantity_label = 2131231533;
			
			public const int range_num_txt = 2131231534;
			
			public const int range_txt = 2131231535;
			
			public const int rating = 2131231536;
			
			/// <summary>
			/// Here each suffix is a single digit, so text order matches numeric order. rating0 is
			/// 2131231537, and ratingN equals 2131231537 plus N for N from 0 to 4; for example,
			/// rating3 is 2131231540.
			/// </summary>
			public const int rating0 = 2131231537;
			
			public const int rating1 = 2131231538;
			
			public const int rating2 = 2131231539;
			
			public const int rating3 = 2131231540;
			
			public const int rating4 = 2131231541;
			
			/// <summary>
			/// ratingContainer (2131231542) comes after rating4 (2131231541) because 'C' (67) sorts
			/// after every digit (48 to 57). The bare rating name (2131231536) sorts ahead of all
			/// of them as the shared prefix.
			/// </summary>
			public const int ratingContainer = 2131231542;
			
			public const int reading_indicator_icon = 2131231543;
			
			public const int reading_ll = 2131231544;
			
			public const int reading_tv = 2131231545;
			
			public const int RecipientList = 2131230781;
			
			public const int references_label_tv = 2131231547;
			
			public const int references_ll = 2131231548;
			
			public const int references_view = 2131231549;
			
			public const int reference_parent_ll = 2131231546;
			
			public const int RefreshButton = 2131230782;
			
			public const int RefreshButtonLayout = 2131230783;
			
			public const int relativeLayout1 = 2131231550;
			
			public const int relativeLayout2 = 2131231551;
			
			public const int removeBtn = 2131231552;
			
			public const int removeBtnText = 2131231553;
			
			public const int replacement_cost_label = 2131231554;
			
			public const int replacement_cost_partition = 2131231555;
			
			public const int replacement_cost_value = 2131231556;
			
			public const int replacement_cost_view = 2131231557;
			
			public const int requestTypeInput = 2131231559;
			
			public const int RequestTypeSelector = 2131230784;
			
			public const int request_type_info = 2131231560;
			
			public const int request_type_label = 2131231561;
			
			public const int request_type_layout = 2131231562;
			
			public const int request_type_services_indicator = 2131231563;
			
			public const int request_type_services_tab = 2131231564;
			
			public const int request_type_text = 2131231565;
			
			public const int request_type_text_field = 2131231566;
			
			public const int requires_correction_check = 2131231567;
			
			public const int requires_correction_indicator = 2131231568;
			
			public const int req_correction = 2131231558;
			
			public const int ResetButton = 2131230785;
			
			public const int reset_lease = 2131231569;
			
			/// <summary>
			/// Each ResponseN has four entries: the base, Label, ResponsesText and Text. The base
			/// value is therefore 2131230786 + 4 × (N − 1). For Response5, that gives 2131230786 +
			/// 16 = 2131230802.
			/// </summary>
			public const int Response1 = 2131230786;
			
			public const int Response1Label = 2131230787;
			
			public const int Response1ResponsesText = 2131230788;
			
			public const int Response1Text = 2131230789;
			
			public const int Response2 = 2131230790;
			
			public const int Response2Label = 2131230791;
			
			public const int Response2ResponsesText = 2131230792;
			
			public const int Response2Text = 2131230793;
			
			public const int Response3 = 2131230794;
			
			public const int Response3Label = 2131230795;
			
			public const int Response3ResponsesText = 2131230796;
			
			public const int Response3Text = 2131230797;
			
			public const int Response4 = 2131230798;
			
			public const int Response4Label = 2131230799;
			
			public const int Response4ResponsesText = 2131230800;
			
			public const int Response4Text = 2131230801;
			
			public const int Response5 = 2131230802;
			
			public const int Response5Label = 2131230803;
			
			public const int Response5ResponsesText = 2131230804;
			
			public const int Response5Text = 2131230805;
			
			/// <summary>
			/// ResponseLabel (2131230806), ResponseTable (2131230807) and ResponseText (2131230808)
			/// come after Response5Text (2131230805) because the digits sort before 'L' and 'T'.
			/// ResponsesLabel (2131230809) is last because lowercase 's' follows 'T'.
			/// </summary>
			public const int ResponseLabel = 2131230806;
			
			public const int ResponsesLabel = 2131230809;
			
			public const int ResponseTable = 2131230807;
			
			public const int ResponseText = 2131230808;
			
			public const int response_text = 2131231570;
			
			public const int right = 2131231571;
			
			public const int rightCaretImage = 2131231572;
			
			public const int right_icon = 2131231573;
			
			public const int right_side = 2131231574;
			
			public const int RoleCheckbox = 2131230810;
			
			public const int root_layout = 2131231575;
			
			public const int root_view = 2131231576;
			
			public const int rvTable = 2131231577;
			
			public const int saved_image = 2131231578;
			
			public const int scanner_fragment_container = 2131231579;
			
			public const int scanner_instruction = 2131231580;
			
			public const int scanner_mask = 2131231581;
			
			public const int scanner_mask_text = 2131231582;
			
			public const int screen = 2131231583;
			
			public const int ScreenLayout = 2131230811;
			
			public const int ScreenScrollView = 2131230812;
			
			public const int scrollView = 2131231584;
			
			public const int scrollView1 = 2131231585;
			
			public const int searchBtn = 2131231586;
			
			public const int SearchButton = 2131230813;
			
			public const int search_bar = 2131231587;
			
			public const int search_big_btn = 2131231588;
			
			public const int search_btn = 2131231589;
			
			public const int search_button = 2131231590;
			
			public const int search_detail = 2131231591;
			
			public const int search_devices = 2131231592;
			
			public const int search_info_layout = 2131231593;
			
			public const int search_item_layout = 2131231594;
			
			public const int search_listView = 2131231595;
			
			public const int search_text = 2131231596;
			
			public const int search_text_layout = 2131231597;
			
			public const int second_half = 2131231598;
			
			public const int section_header = 2131231599;
			
			public const int section_layout = 2131231600;
			
			public const int section_list = 2131231601;
			
			public const int section_name = 2131231602;
			
			public const int section_sequence = 2131231603;
			
			public const int section_status = 2131231604;
			
			public const int section_title = 2131231605;
			
			public const int selected_view = 2131231607;
			
			public const int select_lease = 2131231606;
			
			/// <summary>
			/// SenderEmail is 2131230816, above SendToContactsLabel (2131230814) and
			/// SendToEmployeesLabel (2131230815), although it is listed before them. After "Send",
			/// uppercase 'T' (84) sorts before lowercase 'e' (101).
			/// </summary>
			public const int SenderEmail = 2131230816;
			
			public const int SenderEmailLabel = 2131230817;
			
			public const int SenderEmailText = 2131230818;
			
			public const int SenderLabel = 2131230819;
			
			public const int SenderName = 2131230820;
			
			public const int SenderNameLabel = 2131230821;
			
			public const int SenderNameText = 2131230822;
			
			public const int SenderPhoneLabel = 2131230823;
			
			public const int SenderPhoneText = 2131230824;
			
			public const int SendToContactsLabel = 2131230814;
			
			public const int SendToEmployeesLabel = 2131230815;
			
			/// <summary>
			/// This name is used as spelled and takes 2131230825, after SenderPhoneText
			/// (2131230824). "Sene" sorts after "Send" because 'e' (101) &gt; 'd' (100).
			/// </summary>
			public const int SenerPhone = 2131230825;
			
			public const int seperator = 2131231608;
			
			public const int serial_border = 2131231609;
			
			public const int serial_label_tv = 2131231610;
			
			public const int serial_ll = 2131231611;
			
			public const int serial_tv = 2131231612;
			
			public const int services = 2131231615;
			
			public const int services_total = 2131231616;
			
			public const int services_total_label = 2131231617;
			
			public const int service_picker = 2131231613;
			
			public const int service_picker_label = 2131231614;
			
			public const int shadowImage = 2131231618;
			
			public const int shadow_view = 2131231619;
			
			public const int sideBar = 2131231620;
			
			public const int sign_in_text = 2131231621;
			
			public const int slidingmenumain = 2131231622;
			
			public const int sortByDropdown = 2131231623;
			
			public const int SortByLabel = 2131230826;
			
			public const int sortPickerLayout = 2131231624;
			
			public const int sort_order = 2131231625;
			
			public const int spacer_three = 2131231626;
			
			public const int special_effects_controller_view_tag = 2131231627;
			
			public const int spinner_image = 2131231628;
			
			public const int spinner_name_text = 2131231629;
			
			public const int sso_email = 2131231630;
			
			public const int sso_email_et = 2131231631;
			
			public const int sso_email_title1 = 2131231632;
			
			public const int sso_email_title2 = 2131231633;
			
			public const int sso_login = 2131231634;
			
			public const int sso_verification_status = 2131231635;
			
			public const int sso_webview = 2131231636;
			
			public const int standard = 2131231637;
			
			public const int StatisticsLabel = 2131230827;
			
			public const int StatusLabel = 2131230828;
			
			/// <summary>
			/// This uppercase StatusText (2131230829) and the lowercase statusText on the next line
			/// (2131231638) are separate constants 809 apart. Choosing the wrong case silently
			/// refers to a different element.
			/// </summary>
			public const int StatusText = 2131230829;
			
			public const int statusText = 2131231638;
			
			public const int StatusTextLayout = 2131230830;
			
			/// <summary>
			/// Like the StatusText pair, StatusTextLayout (2131230830) and statusTextLayout
			/// (2131231639) differ only in the case of the first letter. Both are valid and
			/// distinct members of this class.
			/// </summary>
			public const int statusTextLayout = 2131231639;
			
			public const int status_bar_latest_event_content = 2131231640;
			
			public const int Subject = 2131230831;
			
			public const int SubjectLabel = 2131230832;
			
			public const int SubjectText = 2131230833;
			
			public const int submenuSelectedMaker = 2131231641;
			
			public const int submenuTitle = 2131231642;
			
			public const int submenu_devider = 2131231643;
			
			public const int submenu_home_devider = 2131231644;
			
			public const int submit = 2131231645;
			
			/// <summary>
			/// Submit (2131230834) and submit (2131231645), two lines up, are different constants.
			/// SubmitButton follows at 2131230835 because Submit is its prefix.
			/// </summary>
			public const int Submit = 2131230834;
			
			public const int SubmitButton = 2131230835;
			
			public const int submit_btn = 2131231646;
			
			public const int submit_button = 2131231647;
			
			public const int submit_email_btn = 2131231648;
			
			public const int success_msg = 2131231649;
			
			public const int suiteInput = 2131231650;
			
			public const int suite_label = 2131231651;
			
			public const int suite_layout = 2131231652;
			
			public const int suite_text = 2131231653;
			
			public const int suite_text_field = 2131231654;
			
			public const int support_header = 2131231655;
			
			public const int support_tv = 2131231656;
			
			public const int system_border = 2131231657;
			
			public const int system_label_tv = 2131231658;
			
			public const int system_ll = 2131231659;
			
			public const int system_tv = 2131231660;
			
			public const int tabMarker = 2131231661;
			
			public const int tabView = 2131231662;
			
			public const int tabWraper = 2131231663;
			
			public const int tab_button_bar = 2131231664;
			
			public const int tab_selector_layout = 2131231665;
			
			public const int tag_accessibility_actions = 2131231666;
			
			public const int tag_accessibility_clickable_spans = 2131231667;
			
			public const int tag_accessibility_heading = 2131231668;
			
			public const int tag_accessibility_pane_title = 2131231669;
			
			public const int tag_on_apply_window_listener = 2131231670;
			
			public const int tag_on_receive_content_listener = 2131231671;
			
			public const int tag_on_receive_content_mime_types = 2131231672;
			
			public const int tag_screen_reader_focusable = 2131231673;
			
			public const int tag_state_description = 2131231674;
			
			public const int tag_transition_group = 2131231675;
			
			public const int tag_unhandled_key_event_manager = 2131231676;
			
			public const int tag_unhandled_key_listeners = 2131231677;
			
			public const int tag_window_insets_animation_callback = 2131231678;
			
			public const int taskContent = 2131231679;
			
			public const int taskDescriptionText = 2131231680;
			
			/// <summary>
			/// tasks_cell takes 2131231696, after task_title (2131231695), even though it is listed
			/// before taskTimeSpentText. After "task", 's' (115) sorts after both uppercase letters
			/// and '_'.
			/// </summary>
			public const int tasks_cell = 2131231696;
			
			/// <summary>
			/// taskContent, taskDescriptionText and this entry take 2131231679 to 2131231681, ahead
			/// of every task_ name (2131231682 onward), because uppercase letters sort before '_'.
			/// </summary>
			public const int taskTimeSpentText = 2131231681;
			
			public const int task_bullet = 2131231682;
			
			public const int task_description = 2131231683;
			
			public const int task_info = 2131231684;
			
			public const int task_line_asterik = 2131231685;
			
			public const int task_line_checkbox = 2131231686;
			
			public const int task_line_edittext = 2131231687;
			
			public const int task_line_id = 2131231688;
			
			public const int task_line_readingtextview = 2131231689;
			
			public const int task_line_spinner = 2131231690;
			
			public const int task_line_textview = 2131231691;
			
			public const int task_name = 2131231692;
			
			public const int task_rootView = 2131231693;
			
			public const int task_sequence = 2131231694;
			
			public const int task_title = 2131231695;
			
			public const int tax_total = 2131231697;
			
			public const int TemplateLabel = 2131230837;
			
			public const int TemplateName = 2131230838;
			
			public const int TemplateSelector = 2131230839;
			
			public const int template_name = 2131231698;
			
			public const int tenantInput = 2131231699;
			
			public const int TenantLabel = 2131230840;
			
			public const int tenantListHeader = 2131231700;
			
			public const int tenantListItemLayout = 2131231701;
			
			public const int TenantName = 2131230841;
			
			public const int TenantSelector = 2131230842;
			
			public const int tenant_label = 2131231702;
			
			public const int tenant_layout = 2131231703;
			
			public const int tenant_phone_text = 2131231704;
			
			public const int tenant_phone_view = 2131231705;
			
			public const int tenant_text = 2131231706;
			
			public const int tenant_text_field = 2131231707;
			
			/// <summary>
			/// text (2131231708) is the prefix of every following text name, so it comes first.
			/// text2 and text3 follow at 2131231709 and 2131231710, because digits sort before
			/// uppercase letters such as the 'B' in textBoxText (2131231711).
			/// </summary>
			public const int text = 2131231708;
			
			public const int text2 = 2131231709;
			
			public const int text3 = 2131231710;
			
			public const int textBoxText = 2131231711;
			
			public const int textBoxTitle = 2131231712;
			
			public const int textExitText = 2131231713;
			
			public const int textMsg = 2131231714;
			
			public const int textMsgDate = 2131231715;
			
			public const int textMsgTime = 2131231716;
			
			public const int textNoData = 2131231717;
			
			public const int textNote = 2131231718;
			
			/// <summary>
			/// This uppercase name sits at 2131230843 in the uppercase block, between
			/// TenantSelector (2131230842) and TopTitle (2131230844), not beside the lowercase
			/// textView entries.
			/// </summary>
			public const int TextView01 = 2131230843;
			
			public const int textView1 = 2131231719;
			
			public const int textView2 = 2131231720;
			
			/// <summary>
			/// textView20 (2131231721) falls between textView2 (2131231720) and textView3
			/// (2131231722) because "2" is a prefix of "20". textViewStatus (2131231723) follows
			/// all of them, since 'S' sorts after the digits.
			/// </summary>
			public const int textView20 = 2131231721;
			
			public const int textView3 = 2131231722;
			
			public const int textViewStatus = 2131231723;
			
			public const int text_cells_layout = 2131231724;
			
			public const int time = 2131231725;
			
			/// <summary>
			/// timePickerCancel, timePickerSave and the timeTaken family take 2131231726 to
			/// 2131231731 before time_picker (2131231732). After "time", uppercase letters sort
			/// before '_'.
			/// </summary>
			public const int timePickerCancel = 2131231726;
			
			public const int timePickerSave = 2131231727;
			
			public const int timeTaken = 2131231728;
			
			public const int timeTakenCaption = 2131231729;
			
			public const int timeTakenLayout = 2131231730;
			
			public const int timeTakenText = 2131231731;
			
			public const int time_picker = 2131231732;
			
			public const int time_taken_button = 2131231733;
			
			public const int time_taken_desc = 2131231734;
			
			public const int time_taken_title = 2131231735;
			
			public const int time_text = 2131231736;
			
			public const int title = 2131231737;
			
			public const int top = 2131231738;
			
			public const int TopTitle = 2131230844;
			
			public const int top_section = 2131231739;
			
			public const int top_section_info = 2131231740;
			
			public const int total = 2131231741;
			
			public const int TotalCallsLabel = 2131230845;
			
			public const int TotalCallsText = 2131230846;
			
			public const int TotalCompletedLabel = 2131230847;
			
			public const int TotalCompletedText = 2131230848;
			
			public const int TotalFailedLabel = 2131230849;
			
			public const int TotalFailedText = 2131230850;
			
			public const int TotalPendingLabel = 2131230851;
			
			public const int TotalPendingText = 2131230852;
			
			/// <summary>
			/// TotalRecipientText (2131230853) comes before TotalRecipientsLabel (2131230854)
			/// because 'T' (84) &lt; 's' (115). The latter is the last uppercase entry, and
			/// lowercase values begin right after it.
			/// </summary>
			public const int TotalRecipientText = 2131230853;
			
			public const int TotalRecipientsLabel = 2131230854;
			
			/// <summary>
			/// totalTimeTaken (2131231742) and totalTimeText (2131231743) precede total_label
			/// (2131231744). After "total", uppercase 'T' sorts before '_'. In the file, these two
			/// lines come after TotalRecipientsLabel and its uppercase neighbours.
			/// </summary>
			public const int totalTimeTaken = 2131231742;
			
			public const int totalTimeText = 2131231743;
			
			public const int total_label = 2131231744;
			
			public const int total_services_bar = 2131231745;
			
			public const int total_tax_label = 2131231746;
			
			public const int total_time_banner = 2131231747;
			
			public const int tradeInput = 2131231748;
			
			public const int trade_label = 2131231749;
			
			public const int trdetail_addtionaldetails = 2131231750;
			
			public const int trdetail_childlist = 2131231751;
			
			public const int trdetail_maindetails = 2131231752;
			
			public const int triangle = 2131231753;
			
			/// <summary>
			/// TRListView takes 2131230836, right after SubmitButton (2131230835) and before
			/// TemplateLabel (2131230837), because 'R' (82) sorts before 'e' (101). The file lists
			/// it among the lowercase tr names.
			/// </summary>
			public const int TRListView = 2131230836;
			
			public const int trueBtn = 2131231754;
			
			public const int tv_description = 2131231755;
			
			public const int txtDropImg = 2131231756;
			
			public const int txt_error = 2131231757;
			
			public const int txt_primary_email_address = 2131231758;
			
			public const int type_txt = 2131231759;
			
			public const int underline = 2131231760;
			
			public const int vendorTab = 2131231761;
			
			public const int viewContent = 2131231762;
			
			public const int viewTitle = 2131231763;
			
			public const int view_header = 2131231764;
			
			public const int view_history_txt = 2131231765;
			
			public const int view_tree_lifecycle_owner = 2131231766;
			
			public const int view_tree_on_back_pressed_dispatcher_owner = 2131231767;
			
			public const int view_tree_saved_state_registry_owner = 2131231768;
			
			public const int view_tree_view_model_store_owner = 2131231769;
			
			public const int visible_removing_fragment_view_tag = 2131231770;
			
			public const int warningText = 2131231771;
			
			public const int warranty_label = 2131231772;
			
			public const int warranty_partition = 2131231773;
			
			public const int warranty_value = 2131231774;
			
			public const int warranty_view = 2131231775;
			
			public const int wide = 2131231776;
			
			public const int wo_created_flag_image = 2131231777;
			
			public const int wo_due_label = 2131231778;
			
			public const int wo_due_tv = 2131231779;
			
			public const int wo_freq = 2131231780;
			
			public const int wo_history_selection = 2131231781;
			
			public const int wo_id_container = 2131231782;
			
			public const int wo_id_separator_tv = 2131231783;
			
			public const int wo_id_tv = 2131231784;
			
			public const int wo_info_view = 2131231785;
			
			public const int wo_list_layout = 2131231786;
			
			public const int wo_ll = 2131231787;
			
			public const int wo_service_comment = 2131231788;
			
			public const int wo_service_description = 2131231789;
			
			public const int wo_service_detail = 2131231790;
			
			public const int wo_services_list = 2131231791;
			
			public const int wo_task_tv = 2131231792;
			
			public const int wo_title = 2131231793;
			
			public const int wo_tv = 2131231794;
			
			/// <summary>
			/// wolist_btnnext, wolist_btnprevious and wolist_lblpage (2131231795 to 2131231797)
			/// come after every wo_ entry (ending 2131231794), because 'l' (108) &gt; '_' (95).
			/// work_order_num_layout follows at 2131231798.
			/// </summary>
			public const int wolist_btnnext = 2131231795;
			
			public const int wolist_btnprevious = 2131231796;
			
			public const int wolist_lblpage = 2131231797;
			
			public const int work_order_num_layout = 2131231798;
			
			public const int work_order_num_text = 2131231799;
			
			public const int work_order_num_text_field = 2131231800;
			
			public const int work_order_search_btns = 2131231801;
			
			public const int work_started_date_picker = 2131231802;
			
			public const int work_started_picker = 2131231803;
			
			public const int work_started_time_picker = 2131231804;
			
			public const int work_started_title = 2131231805;
			
			public const int work_title = 2131231806;
			
			public const int work_types_list = 2131231807;
			
			/// <summary>
			/// This is the highest value in the class at 2131231808, which leaves 2147483647 −
			/// 2131231808 = 15251839 before int would overflow.
			/// </summary>
			public const int writeNewMsg = 2131231808;
		}
	}
}
