/*
 * Declares a command identifier enum and four plain data structs. The enum groups its members into
 * numeric ranges by prefix: TAGS from 3000, BLOB from 4000, XFORM from 5000, L from 6500 and 6600,
 * and AUTH from 8000, each with an explicit value. The structs hold only public fields, with no
 * methods or constructors, so callers fill and read them directly. A default instance has zero,
 * false, null or DateTime.MinValue in every field.
 */
using System;

/// <summary>
/// Internal, so only code in the same assembly can use it, while the structs below are public.
/// Every member has an explicit value, so declaration order affects no number: the L block sits
/// after the AUTH block in the source yet holds lower values. Casting a member to int yields the
/// listed number. Casting any int back also compiles even when no member has that value, and
/// Enum.IsDefined reports whether such a value is declared.
/// </summary>
internal enum DBA_ID : int
{
    /// <summary>
    /// TAGS members run from 3000 to 3092 with no gaps, so the next free value after this block is
    /// 3093. C# accepts two members with the same value without error, so a new value has to be
    /// checked against every block.
    /// </summary>
    DbCS_A_TAGS_NUM_DOCUMENT_TYPES = 3000,
    DbCS_A_TAGS_GET_DOCUMENT_N = 3001,
    DbCS_A_TAGS_CREATE_SEARCH = 3002,
    DbCS_A_TAGS_END_SEARCH = 3003,
    DbCS_A_TAGS_NUM_SEARCH_ROWS = 3004,
    DbCS_A_TAGS_GET_SEARCH_ROWS = 3005,
    DbCS_A_TAGS_ADD_DOCUMENT = 3006,
    DbCS_A_TAGS_FIND_TABLE_NO = 3007,
    DbCS_A_TAGS_UPDATE_ACCESS_LEVELS = 3008,
    DbCS_A_TAGS_UNLOCK_ACCESS_LEVELS = 3009,
    DbCS_A_TAGS_OPEN_ACCESS_LEVELS = 3010,
    DbCS_A_TAGS_GET_DOCUMENT_POSITION = 3011,
    DbCS_A_TAGS_UPDATE_USER_TABLE = 3012,
    DbCS_A_TAGS_UNLOCK_USER_TABLE = 3013,
    DbCS_A_TAGS_OPEN_USER_TABLE = 3014,
    DbCS_A_TAGS_GET_DOC_PERMS = 3015,
    DbCS_A_TAGS_KICK_USERS = 3016,
    DbCS_A_TAGS_LOCK_DOCUMENT = 3017,
    DbCS_A_TAGS_UNLOCK_DOCUMENT = 3018,
    DbCS_A_TAGS_IS_DOCUMENT_LOCKED = 3019,
    DbCS_A_TAGS_CREATE_DOCUMENT = 3020,
    DbCS_A_TAGS_EMPTY_DOCUMENT = 3021,
    DbCS_A_TAGS_IS_DOCUMENT_EMPTY = 3022,
    DbCS_A_TAGS_DELETE_DOCUMENT = 3023,
    DbCS_A_TAGS_SET_DOC_DISPLAY_NAME = 3024,
    DbCS_A_TAGS_SET_FIELD_DISPLAY_NAME = 3025,
    DbCS_A_TAGS_UPDATE_DOCUMENT = 3026,
    DbCS_A_TAGS_LOCK_ARCHIVE = 3027,
    DbCS_A_TAGS_UNLOCK_ARCHIVE = 3028,
    DbCS_A_TAGS_INITIALISE_ARCHIVE = 3029,
    DbCS_A_TAGS_SET_DOCUMENT_FLAGS = 3030,
    DbCS_A_TAGS_SET_FIELD_FLAGS = 3031,
    DbCS_A_TAGS_CREATE_LINK = 3032,
    DbCS_A_TAGS_DELETE_LINK = 3033,
    DbCS_A_TAGS_GET_NUM_LINKS = 3034,
    DbCS_A_TAGS_GET_LINK = 3035,
    DbCS_A_TAGS_LOOKUP = 3036,
    DbCS_A_TAGS_DELETE_ROW = 3037,
    DbCS_A_TAGS_MODIFY_ROW = 3038,
    DbCS_A_TAGS_DELETE_SEARCH_ROW = 3039,
    DbCS_A_TAGS_IMPORT_DOCUMENT_CSV = 3040,
    DbCS_A_TAGS_EXPORT_DOCUMENT_CSV = 3041,
    DbCS_A_TAGS_ADD_ANNOTATION = 3042,
    DbCS_A_TAGS_FIND_ANNOTATIONS = 3043,
    DbCS_A_TAGS_PUT_TO_IE = 3044,
    DbCS_A_TAGS_GET_FROM_IE = 3045,
    DbCS_A_TAGS_LIST_IE = 3046,
    DbCS_A_TAGS_DELETE_IE = 3047,
    DbCS_A_TAGS_GET_LOG = 3048,
    DbCS_A_TAGS_GET_DOC_PROPERTIES = 3049,
    DbCS_A_TAGS_GET_DOC_EXTENSIONS = 3050,
    DbCS_A_TAGS_UPDATE_DOCUMENT_EX = 3051,
    DbCS_A_TAGS_VALIDATE = 3052,
    DbCS_A_TAGS_GET_DOC_EXTENSION_N = 3053,
    DbCS_A_TAGS_SET_FIELD_COMMENT = 3054,
    DbCS_A_TAGS_CREATE_HIVE = 3055,
    DbCS_A_TAGS_FREE_HIVE = 3056,
    DbCS_A_TAGS_ADD_SEARCH_TO_HIVE = 3057,
    DbCS_A_TAGS_GET_HIVE_DETAILS = 3058,
    DbCS_A_TAGS_PERFORM_HIVE = 3059,
    DbCS_A_TAGS_PERFORM_HIVE_TO = 3060,
    DbCS_A_TAGS_FAST_ADD_DOCUMENT = 3061,
    DbCS_A_TAGS_UNIVERSAL_ADD_DOCUMENT = 3062,
    DbCS_A_TAGS_CREATE_FTS_SEARCH = 3063,
    DbCS_A_TAGS_CREATE_UPDATE_SEARCH = 3064,
    DbCS_A_TAGS_CREATE_SEARCH2 = 3065,
    DbCS_A_TAGS_CREATE_COMPACT_SEARCH = 3066,
    DbCS_A_TAGS_CREATE_COMPACT_SEARCH2 = 3067,
    DbCS_A_TAGS_UPDATE_FTS = 3068,
    DbCS_A_TAGS_CREATE_COMPOUND_SEARCH = 3069,
    DbCS_A_TAGS_FIX_UNINDEXED_FTS = 3070,
    DbCS_A_TAGS_BUILD_MISSING_FTS = 3071,
    DbCS_A_TAGS_GET_FTS_FILE = 3072,
    DbCS_A_TAGS_BUILD_FTS_WC_FILE = 3073,
    DbCS_A_TAGS_DEFRAG_FTS_CHAIN = 3074,
    DbCS_A_TAGS_ADD_FTS_WORD = 3075,
    DbCS_A_TAGS_DELETE_FTS_WORD = 3076,
    DbCS_A_TAGS_UPDATE_PASSWORD = 3077,
    DbCS_A_TAGS_FE_LOG_MESSAGE = 3078,
    DbCS_A_TAGS_FE_GET_ENTRIES = 3079,
    DbCS_A_TAGS_FE_GET_MESSAGES = 3080,
    DbCS_A_TAGS_FE_PROCESS_ENTRY = 3081,
    DbCS_A_TAGS_FE_GET_FEUID_TAGS = 3082,
    DbCS_A_TAGS_FE_LOCK_ENTRY = 3083,
    DbCS_A_TAGS_FE_UNLOCK_ENTRY = 3084,
    DbCS_A_TAGS_FE_DELETE_ENTRY = 3085,
    DbCS_A_TAGS_FE_DELETE_MESSAGES = 3086,
    DbCS_A_TAGS_FE_TABLE_STATS = 3087,
    DbCS_A_TAGS_FE_COMPACT_TABLE = 3088,
    DbCS_A_TAGS_HAS_SERVER_DEF = 3089,
    DbCS_A_TAGS_LOG_AUDIT_MSG = 3090,
    DbCS_A_TAGS_WHO_AM_I = 3091,
    DbCS_A_TAGS_REORDER_DOCUMENTS = 3092,
    /// <summary>
    /// BLOB members run from 4000 to 4022 with no gaps.
    /// </summary>
    DbCS_A_BLOB_ADD_BLOB = 4000,
    DbCS_A_BLOB_GET_BLOB = 4001,
    DbCS_A_BLOB_GET_PAGE = 4002,
    DbCS_A_BLOB_CONVERT = 4003,
    DbCS_A_BLOB_FAX = 4004,
    DbCS_A_BLOB_EMAIL = 4005,
    DbCS_A_BLOB_CREATE_CONTAINER = 4006,
    DbCS_A_BLOB_UNPACK_DL_CONTAINER = 4007,
    DbCS_A_BLOB_GET_TYPE = 4008,
    DbCS_A_BLOB_GET_CONTAINER_ENTRY_HANDLE = 4009,
    DbCS_A_BLOB_GET_CONTAINER_ENTRY = 4010,
    DbCS_A_BLOB_GET_CONTAINER_ENTRY_COUNT = 4011,
    DbCS_A_BLOB_GET_CONVERTED_PAGE = 4012,
    DbCS_A_BLOB_ADV_FAX = 4013,
    DbCS_A_BLOB_REQUEST_SLOT = 4014,
    DbCS_A_BLOB_UPDATE_SLOT = 4015,
    DbCS_A_BLOB_MULTIPLE_EMAIL = 4016,
    DbCS_A_BLOB_MULTIPLE_FAX = 4017,
    DbCS_A_BLOB_ADD_MIME_TYPE = 4018,
    DbCS_A_BLOB_HIDE_MIME_TYPE = 4019,
    DbCS_A_BLOB_GET_TYPE_FROM_NAME = 4020,
    DbCS_A_BLOB_GET_MIME_ARRAY = 4021,
    DbCS_A_BLOB_UPDATE_MIME_TYPE = 4022,
    /// <summary>
    /// XFORM has only two members, 5000 and 5001.
    /// </summary>
    DbCS_A_XFORM_TRANSFORM = 5000,
    DbCS_A_XFORM_GET_CONVERTED_PAGE = 5001,
    /// <summary>
    /// AUTH members run from 8000 to 8058 with no gaps.
    /// </summary>
    DbCS_AUTH_ADD_ENTRY = 8000,
    DbCS_AUTH_GET_CURRENT_AUTHS = 8001,
    DbCS_AUTH_SET_ENTRY_STATE = 8002,
    DbCS_AUTH_PURGE_ENTRIES = 8003,
    DbCS_AUTH_REMINDER_ENTRY = 8004,
    DbCS_AUTH_SET_DEADLINE = 8005,
    DbCS_AUTH_READ_STATEMAP = 8006,
    DbCS_AUTH_WRITE_STATEMAP = 8007,
    DbCS_AUTH_GET_ENTRY_HISTORY = 8008,
    DbCS_AUTH_STORE_EMAIL = 8009,
    DbCS_AUTH_GET_HISTORY_DATED = 8010,
    DbCS_AUTH_SET_ENTRY_ROUTE = 8011,
    DbCS_AUTH_EXPORT_ROUTES = 8012,
    DbCS_AUTH_IMPORT_ROUTES = 8013,
    DbCS_AUTH_DELETE_ENTRY = 8014,
    DbCS_AUTH_SET_ENTRY_STATE_V = 8015,
    DbCS_AUTH_INITIALISE = 8016,
    DbCS_AUTH_GET_USERLIST = 8017,
    DbCS_AUTH_ADD_USER = 8018,
    DbCS_AUTH_DELETE_USER = 8019,
    DbCS_AUTH_UPDATE_USER = 8020,
    DbCS_AUTH_IS_ADMINISTRATOR = 8021,
    DbCS_AUTH_SET_USER_DATA = 8022,
    DbCS_AUTH_SET_COMMENT = 8023,
    DbCS_AUTH_EMAIL_ADMIN = 8024,
    DbCS_AUTH_CLEAR_COMPLETED = 8025,
    DbCS_AUTH_GET_LOG = 8026,
    DbCS_AUTH_GET_RECENT_LOG = 8027,
    DbCS_AUTH_GET_HOMEDIR_FILE = 8028,
    DbCS_AUTH_PUT_HOMEDIR_FILE = 8029,
    DbCS_AUTH_GET_SERVER_INFO = 8030,
    DbCS_AUTH_LOG_MESSAGE = 8031,
    DbCS_AUTH_GET_RULES_FILE = 8032,
    DbCS_AUTH_PUT_RULES_FILE = 8033,
    DbCS_AUTH_SET_PASSWORD = 8034,
    DbCS_AUTH_SET_OTHER = 8035,
    DbCS_AUTH_SET_USER_OTHER_DATA = 8036,
    DbCS_AUTH_GET_RULES_FILE_TIME = 8037,
    DbCS_AUTH_GET_COMPRESSED_CURRENT_AUTHS = 8038,
    DbCS_AUTH_GET_COMPRESSED_RULES_FILE = 8039,
    DbCS_AUTH_IS_ROUTE_ON_SERVER = 8040,
    DbCS_AUTH_GET_CURRENT_USER_LEVEL = 8041,
    DbCS_AUTH_GET_DEFAULT_USER_DATA_NAMES = 8042,
    DbCS_AUTH_GET_USER_PREFS = 8043,
    DbCS_AUTH_SET_USER_PREFS = 8044,
    DbCS_AUTH_GET_UPC_DATA = 8045,
    DbCS_AUTH_SET_MIN_USER_LOGON_LEVEL = 8046,
    DbCS_AUTH_SET_ALL_USER_DATA = 8047,
    DbCS_AUTH_SET_GRID_DATA = 8048,
    DbCS_AUTH_GET_GRID_DATA = 8049,
    DbCS_AUTH_WIN_LOGON = 8050,
    DbCS_AUTH_GET_ARCHIVE_LOGON_DETAILS = 8051,
    DbCS_AUTH_ACTION_VALIDATE_UD = 8052,
    DbCS_AUTH_GET_CONFIG_DATA = 8053,
    DbCS_AUTH_GET_LOGO = 8054,
    DbCS_AUTH_GET_COMBO_LOOKUP = 8055,
    DbCS_AUTH_GET_PW_SECURITY_LEVEL = 8056,
    DbCS_AUTH_INC_GREEN_VALUES = 8057,
    DbCS_AUTH_UPDATE_SEARCH_DATA = 8058,
    /// <summary>
    /// These L user members run from 6500 to 6506. The next member jumps to 6600, which leaves 6507
    /// to 6599 unused by this enum.
    /// </summary>
    DbCS_L_GET_USER_COUNT = 6500,
    DbCS_L_GET_USER_N = 6501,
    DbCS_L_GET_ALL_USERS = 6502,
    DbCS_L_GET_NAMED_USER = 6503,
    DbCS_L_ADD_USER = 6504,
    DbCS_L_UPDATE_USER = 6505,
    DbCS_L_DELETE_USER = 6506,
    /// <summary>
    /// From here the L members run from 6600 to 6680 with no gaps.
    /// </summary>
    DbCS_L_GET_APP_SETTINGS = 6600,
    DbCS_L_GET_APP_PERMS = 6601,
    DbCS_L_GET_SETTING = 6602,
    DbCS_L_GET_PERM = 6603,
    DbCS_L_SET_SETTING = 6604,
    DbCS_L_SET_PERM = 6605,
    DbCS_L_GET_NODE_ID = 6606,
    DbCS_L_GET_GROUP_COUNT = 6607,
    DbCS_L_GET_GROUP_N = 6608,
    DbCS_L_GET_ALL_GROUPS = 6609,
    DbCS_L_GET_NAMED_GROUP = 6610,
    DbCS_L_ADD_GROUP = 6611,
    DbCS_L_UPDATE_GROUP = 6612,
    DbCS_L_DELETE_GROUP = 6613,
    DbCS_L_GET_ENV_LIST = 6614,
    DbCS_L_ADD_ENV = 6615,
    DbCS_L_ADD_APP = 6616,
    DbCS_L_GET_APP = 6617,
    DbCS_L_GET_APP_NAMES_FOR_ENV = 6618,
    DbCS_L_SET_PARAM_VALUE_FROM_STRING = 6619,
    DbCS_L_GET_PARAM_NODE = 6620,
    DbCS_L_DELETE_SETTING = 6621,
    DbCS_L_GET_PARAM_TREE = 6622,
    DbCS_L_DELETE_APP = 6623,
    DbCS_L_DELETE_ENV = 6624,
    DbCS_L_SET_CUR_USER_FIELD = 6625,
    DbCS_L_GET_CUR_USER_FIELD = 6626,
    DbCS_L_GET_SERVER_INFO = 6627,
    DbCS_L_GET_SERVER_VER = 6628,
    DbCS_L_GET_CUR_USER_DETAILS = 6629,
    DbCS_L_SET_CUR_USER_PASSWORD = 6630,
    DbCS_L_INC_GREEN_VALUE = 6631,
    DbCS_L_SET_GREEN_VALUE = 6632,
    DbCS_L_GET_GREEN_DATA = 6633,
    DbCS_L_INIT_GREEN_DATA = 6634,
    DbCS_L_RESET_GREEN_ADHOC = 6635,
    DbCS_L_GET_USERNAME_FROM_SIDSTR = 6636,
    DbCS_L_GET_USER_APP_XML = 6637,
    DbCS_L_GET_USER_APP_SETTING = 6638,
    DbCS_L_SET_USER_APP_XML = 6639,
    DbCS_L_ADD_USER_ENV = 6640,
    DbCS_L_DELETE_USER_ENV = 6641,
    DbCS_L_SET_APP_SCHEMA = 6642,
    DbCS_L_GET_APP_SCHEMA = 6643,
    DbCS_L_GET_SCHEMA_LIST = 6644,
    DbCS_L_GET_MASTER_ENV_XML = 6645,
    DbCS_L_GET_APP_XML = 6646,
    DbCS_L_SET_APP_XML = 6647,
    DbCS_L_GET_USERS_XML = 6648,
    DbCS_L_GET_USER_XML = 6649,
    DbCS_L_SET_USER_DETAILS = 6650,
    DbCS_L_SET_USER_OPTIONS = 6651,
    DbCS_L_SET_USER_XML = 6652,
    DbCS_L_IMPORT_APP_SCHEMA = 6653,
    DbCS_L_SET_USER_PASSWORD = 6654,
    DbCS_L_SET_USERS_XML = 6655,
    DbCS_L_GET_ENV_DESC = 6656,
    DbCS_L_SET_ENV_DESC = 6657,
    DbCS_L_GET_CAL_XML = 6658,
    DbCS_L_SET_USER_CAL_COUNT = 6659,
    DbCS_L_GET_APP_USERS_XML = 6660,
    DbCS_L_SET_USER_APP_SETTING = 6661,
    DbCS_L_LOGOFF_OTHER = 6662,
    DbCS_L_GET_PW_RULES = 6663,
    DbCS_L_SET_USER_APP_BRANCH_XML = 6664,
    DbCS_L_SET_PW_RULES = 6665,
    DbCS_L_GET_CU_DEFAULT_ENV = 6666,
    DbCS_L_SET_CU_DEFAULT_ENV = 6667,
    DbCS_L_GET_CU_DEFAULT_LANG = 6668,
    DbCS_L_SET_CU_DEFAULT_LANG = 6669,
    DbCS_L_GET_CU_FIELD_EX = 6670,
    DbCS_L_GET_SID_ENV = 6671,
    DbCS_L_GET_CUR_ENV = 6672,
    DbCS_L_SET_CUR_ENV = 6673,
    DbCS_L_SET_CU_APP_BRANCH_XML = 6674,
    DbCS_L_GET_APP_SERVER_LIST_XML = 6675,
    DbCS_L_SET_APP_SERVER_LIST_XML = 6676,
    DbCS_L_GET_LUS_XML = 6677,
    DbCS_L_REBUILD_LUS_TOKENS = 6678,
    DbCS_L_CLEAR_OLD_CONNECTIONS = 6679,
    DbCS_L_KICK_USERS = 6680
}

/// <summary>
/// A mutable value type: assigning it or passing it by value copies every field, so changes to a
/// copy do not reach the original, and the two string fields copy only their references. A default
/// instance has zero numbers, null user and msg, and false msgEnd.
/// </summary>
public struct EEntry
{
    public int id;
    public int type;
    public int sysErr;
    /// <summary>
    /// ETime defaults to DateTime.MinValue, not the current time, when a struct is created without
    /// setting it.
    /// </summary>
    public DateTime ETime;
    public string user;
    /// <summary>
    /// ip and port are plain ints, and the struct applies no range check, so a port outside 0 to
    /// 65535 is accepted as stored.
    /// </summary>
    public int ip;
    public int port;
    public int linkID;
    public int linkFile;
    public int BLOB;
    public string msg;
    public int msgID;
    public bool msgEnd;
    public int timeTaken;
}

/// <summary>
/// Plain header record. Fields such as maxSlots, nextPos and nextID are not checked against each
/// other here, so any consistency between them depends entirely on the code that fills them.
/// </summary>
public struct EHeader
{
    public int version;
    public int type;
    public int fileID;
    public int maxSlots;
    public int nextPos;
    public int nextID;
    /// <summary>
    /// byteSwap is only a flag; nothing in this struct swaps any bytes.
    /// </summary>
    public bool byteSwap;
}

/// <summary>
/// fdate is held as a string rather than a DateTime, so setting it involves no parsing or
/// validation. size is an int, which caps it at int.MaxValue (2,147,483,647).
/// </summary>
public struct IEEntry
{
    public string name;
    public int size;
    public string fdate;
}

/// <summary>
/// Although this is a struct, documents is an array reference, so copying the struct copies only
/// the reference and both copies share one array. Writing documents[0] through either copy is seen
/// by the other, but assigning a new array to one copy is not. In a default instance documents is
/// null, so reading its Length throws NullReferenceException until an array is assigned.
/// </summary>
public struct accessLevelStruct
{
    public bool administrator;
    public int[] documents;
    public string description;
    public int oldIndex;
}
