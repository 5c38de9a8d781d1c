#pragma warning disable 1591
// aapt made this file from Resources/ (aapt-resource.sh)

namespace SyteNo
{
	public partial class Resource
	{

		public partial class Attribute
		{
		}

		public partial class Drawable
		{
			// aapt resource value: 0x7f020000
			public const int DownArrow = 2130837504;
			// aapt resource value: 0x7f020001
			public const int HeadOne3 = 2130837505;
			// aapt resource value: 0x7f020002
			public const int ic_edit_visit = 2130837506;
			// aapt resource value: 0x7f020003
			public const int ic_tick = 2130837507;
			// aapt resource value: 0x7f020004
			public const int light_gray = 2130837508;
			// aapt resource value: 0x7f020005
			public const int right = 2130837509;
			// aapt resource value: 0x7f020006
			public const int tab_left_select = 2130837510;
			// aapt resource value: 0x7f020007
			public const int UpArrow = 2130837511;
		}

		public partial class Id
		{
			// aapt resource value: 0x7f04001f
			public const int besucheView = 2130968607;
			// aapt resource value: 0x7f040035
			public const int btnAlle = 2130968629;
			// aapt resource value: 0x7f040000
			public const int btnBackCreateVisit = 2130968576;
			// aapt resource value: 0x7f040061
			public const int btnBackTasks = 2130968673;
			// aapt resource value: 0x7f040014
			public const int btnBesuche = 2130968596;
			// aapt resource value: 0x7f040031
			public const int btnCalEnd = 2130968625;
			// aapt resource value: 0x7f04002f
			public const int btnCalStart = 2130968623;
			// aapt resource value: 0x7f040033
			public const int btnClearSearch = 2130968627;
			// aapt resource value: 0x7f040005
			public const int btnCreateVisit = 2130968581;
			// aapt resource value: 0x7f040021
			public const int btnCreateVisitDetails = 2130968609;
			// aapt resource value: 0x7f040043
			public const int btnDatenCenter = 2130968643;
			// aapt resource value: 0x7f040007
			public const int btnDatenSenden = 2130968583;
			// aapt resource value: 0x7f040039
			public const int btnErledigt = 2130968633;
			// aapt resource value: 0x7f040064
			public const int btnFinishVisit = 2130968676;
			// aapt resource value: 0x7f040010
			public const int btnHome = 2130968592;
			// aapt resource value: 0x7f040037
			public const int btnInbear = 2130968631;
			// aapt resource value: 0x7f04003e
			public const int btnLogin = 2130968638;
			// aapt resource value: 0x7f040038
			public const int btnNb = 2130968632;
			// aapt resource value: 0x7f040036
			public const int btnOffen = 2130968630;
			// aapt resource value: 0x7f040042
			public const int btnRefresh = 2130968642;
			// aapt resource value: 0x7f040013
			public const int btnStammdaten = 2130968595;
			// aapt resource value: 0x7f04000f
			public const int btn_send_all_photos = 2130968591;
			// aapt resource value: 0x7f04000d
			public const int btn_send_photos = 2130968589;
			// aapt resource value: 0x7f04000e
			public const int btn_send_photos_independently = 2130968590;
			// aapt resource value: 0x7f04000c
			public const int btn_send_visitData = 2130968588;
			// aapt resource value: 0x7f04000a
			public const int chkDeletePhotoAfterSending = 2130968586;
			// aapt resource value: 0x7f040009
			public const int chkInsertFinishedVisits = 2130968585;
			// aapt resource value: 0x7f040008
			public const int chkInsertStandardValues = 2130968584;
			// aapt resource value: 0x7f040016
			public const int compShopperId = 2130968598;
			// aapt resource value: 0x7f040017
			public const int compShopperName = 2130968599;
			// aapt resource value: 0x7f040004
			public const int edtContactFunction = 2130968580;
			// aapt resource value: 0x7f040003
			public const int edtContactPerson = 2130968579;
			// aapt resource value: 0x7f04004d
			public const int edtDecimalAnswer = 2130968653;
			// aapt resource value: 0x7f040052
			public const int edtEndTime = 2130968658;
			// aapt resource value: 0x7f04004c
			public const int edtIntegerAnswer = 2130968652;
			// aapt resource value: 0x7f040051
			public const int edtStartTime = 2130968657;
			// aapt resource value: 0x7f04004e
			public const int edtTextAnswer = 2130968654;
			// aapt resource value: 0x7f04002d
			public const int edtxtmarkt = 2130968621;
			// aapt resource value: 0x7f040006
			public const int headerBackArrow_datenCenter = 2130968582;
			// aapt resource value: 0x7f04000b
			public const int headerBackArrow_sendData = 2130968587;
			// aapt resource value: 0x7f04002b
			public const int imgArrow = 2130968619;
			// aapt resource value: 0x7f04005c
			public const int imgEditVisit = 2130968668;
			// aapt resource value: 0x7f040012
			public const int imgInfo = 2130968594;
			// aapt resource value: 0x7f04002a
			public const int imgjobhead = 2130968618;
			// aapt resource value: 0x7f040054
			public const int imgqueshead = 2130968660;
			// aapt resource value: 0x7f040032
			public const int imgsearch = 2130968626;
			// aapt resource value: 0x7f04005a
			public const int lblClient = 2130968666;
			// aapt resource value: 0x7f04005b
			public const int lblComment = 2130968667;
			// aapt resource value: 0x7f040059
			public const int lblDateAndType = 2130968665;
			// aapt resource value: 0x7f040056
			public const int lblTaskDescription = 2130968662;
			// aapt resource value: 0x7f040055
			public const int lblTitle = 2130968661;
			// aapt resource value: 0x7f040050
			public const int linTimeSpan = 2130968656;
			// aapt resource value: 0x7f04002c
			public const int linearJobFragments = 2130968620;
			// aapt resource value: 0x7f040034
			public const int linearbtns = 2130968628;
			// aapt resource value: 0x7f040028
			public const int lstJobs = 2130968616;
			// aapt resource value: 0x7f04003a
			public const int lstJobsLayout = 2130968634;
			// aapt resource value: 0x7f040044
			public const int lstProjects = 2130968644;
			// aapt resource value: 0x7f040063
			public const int lstTasks = 2130968675;
			// aapt resource value: 0x7f040057
			public const int lstViewCategory = 2130968663;
			// aapt resource value: 0x7f04003b
			public const int pager = 2130968635;
			// aapt resource value: 0x7f040049
			public const int radGroupYesNo = 2130968649;
			// aapt resource value: 0x7f04004b
			public const int radNo = 2130968651;
			// aapt resource value: 0x7f04004a
			public const int radYes = 2130968650;
			// aapt resource value: 0x7f040029
			public const int relJobHead = 2130968617;
			// aapt resource value: 0x7f040022
			public const int relJobItem = 2130968610;
			// aapt resource value: 0x7f04003f
			public const int relProject = 2130968639;
			// aapt resource value: 0x7f04005d
			public const int relTask = 2130968669;
			// aapt resource value: 0x7f040058
			public const int relvisiew = 2130968664;
			// aapt resource value: 0x7f040053
			public const int spnListAnswer = 2130968659;
			// aapt resource value: 0x7f040002
			public const int spnVisitType = 2130968578;
			// aapt resource value: 0x7f040015
			public const int stammdatenView = 2130968597;
			// aapt resource value: 0x7f040047
			public const int txtCategoryDescription = 2130968647;
			// aapt resource value: 0x7f040045
			public const int txtCategoryName = 2130968645;
			// aapt resource value: 0x7f040046
			public const int txtCategoryState = 2130968646;
			// aapt resource value: 0x7f040001
			public const int txtCreateVisitHeader = 2130968577;
			// aapt resource value: 0x7f040041
			public const int txtCustomerName = 2130968641;
			// aapt resource value: 0x7f04004f
			public const int txtDateAnswer = 2130968655;
			// aapt resource value: 0x7f040030
			public const int txtEndDate = 2130968624;
			// aapt resource value: 0x7f040027
			public const int txtJobPeriod = 2130968615;
			// aapt resource value: 0x7f040024
			public const int txtJobStatus = 2130968612;
			// aapt resource value: 0x7f04003d
			public const int txtPassword = 2130968637;
			// aapt resource value: 0x7f040040
			public const int txtProjectName = 2130968640;
			// aapt resource value: 0x7f040048
			public const int txtQuestionText = 2130968648;
			// aapt resource value: 0x7f04002e
			public const int txtStartDate = 2130968622;
			// aapt resource value: 0x7f040025
			public const int txtStoreAddress = 2130968613;
			// aapt resource value: 0x7f040026
			public const int txtStoreCity = 2130968614;
			// aapt resource value: 0x7f040023
			public const int txtStoreName = 2130968611;
			// aapt resource value: 0x7f040060
			public const int txtTaskDescription = 2130968672;
			// aapt resource value: 0x7f04005e
			public const int txtTaskName = 2130968670;
			// aapt resource value: 0x7f04005f
			public const int txtTaskState = 2130968671;
			// aapt resource value: 0x7f040062
			public const int txtTasksHeader = 2130968674;
			// aapt resource value: 0x7f04003c
			public const int txtUserName = 2130968636;
			// aapt resource value: 0x7f040019
			public const int txtVisitLocation = 2130968601;
			// aapt resource value: 0x7f04001d
			public const int txt_description = 2130968605;
			// aapt resource value: 0x7f04001c
			public const int txt_period = 2130968604;
			// aapt resource value: 0x7f040018
			public const int txtaddress = 2130968600;
			// aapt resource value: 0x7f04001b
			public const int txtcntct = 2130968603;
			// aapt resource value: 0x7f040011
			public const int txtjbhdr = 2130968593;
			// aapt resource value: 0x7f04001e
			public const int txtplcInfo = 2130968606;
			// aapt resource value: 0x7f04001a
			public const int txttelephone_jbdtl = 2130968602;
			// aapt resource value: 0x7f040020
			public const int visits = 2130968608;
		}

		public partial class Layout
		{
			// aapt resource value: 0x7f030000
			public const int CreateVisit = 2130903040;
			// aapt resource value: 0x7f030001
			public const int DatenCenter = 2130903041;
			// aapt resource value: 0x7f030002
			public const int DatenSenden = 2130903042;
			// aapt resource value: 0x7f030003
			public const int jobdetails = 2130903043;
			// aapt resource value: 0x7f030004
			public const int jobitem = 2130903044;
			// aapt resource value: 0x7f030005
			public const int jobslist = 2130903045;
			// aapt resource value: 0x7f030006
			public const int JobsPagerLayout = 2130903046;
			// aapt resource value: 0x7f030007
			public const int Login = 2130903047;
			// aapt resource value: 0x7f030008
			public const int projectitem = 2130903048;
			// aapt resource value: 0x7f030009
			public const int Projects = 2130903049;
			// aapt resource value: 0x7f03000a
			public const int questiongroup = 2130903050;
			// aapt resource value: 0x7f03000b
			public const int questionitem = 2130903051;
			// aapt resource value: 0x7f03000c
			public const int QuestionsList = 2130903052;
			// aapt resource value: 0x7f03000d
			public const int tabjobvisitsitem = 2130903053;
			// aapt resource value: 0x7f03000e
			public const int taskitem = 2130903054;
			// aapt resource value: 0x7f03000f
			public const int Tasks = 2130903055;
		}
	}
}
#pragma warning restore 1591
