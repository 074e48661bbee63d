/*
 * Defines the status, mode, priority and response codes shared across the order system.
 * TransactionStatus is a bit-flag set, so one order can carry several states at once, and XMITTED
 * bundles the dealer, admin and gateway-acknowledged bits into one mask. The other enums hold
 * single values, and each one's zero value is what an unassigned field reads as.
 * MESSAGERESPONSESTATUS puts general outcome codes from 0 upward and alert codes from 20001 upward
 * in one short-backed type.
 */
using System ;

namespace FIX.Common
{
	/// <summary>
	/// Each member except XMITTED is a distinct power of two from 0x0001 to 0x10000, so states are
	/// combined with | and tested with &amp;; for example DEALER_ENTRY | PENDING is 0x0041 and
	/// ToString gives "DEALER_ENTRY, PENDING". No member is zero, so an empty set prints as "0".
	/// The top bit 0x10000 needs more than 16 bits, so narrowing a status to short or ushort drops
	/// it.
	/// </summary>
	[ Flags ]
	public enum TransactionStatus 
	{
		/// <summary>
		/// The five request bits 0x0001 through 0x0010 all belong to XMITTED; ADMIN_PENDING at
		/// 0x0020, the next bit up, does not.
		/// </summary>
		DEALER_ENTRY =0x0001,
		DEALER_MODIFY =0x0002,
		DEALER_CANCEL=0x0004,
		ADMIN_MODIFY =0x0008,
		ADMIN_CANCEL=0x0010,
		ADMIN_PENDING=0x0020,
		/// <summary>waiting for reject or accepted</summary>
		PENDING=0x0040,
		/// <summary>
		/// EXECUTED, CANCELLED, both rejection bits and FROZEN lie outside XMITTED, so a mask test
		/// against XMITTED says nothing about them and each needs its own &amp; test.
		/// </summary>
		EXECUTED=0x0080,
		CANCELLED=0x0100,
		EXCHANGE_REJECTED=0x0200,
		ADMIN_REJECTED=0x0400,
		FROZEN=0x0800,
		/// <summary>transaction has not been sent for execution</summary>
		NON_XMITTED=0x1000,
		/// <summary>transaction entry is acknowledged by server</summary>    
		GW_ENTRY_ACKNOWLEDGED =0x2000,
		/// <summary>transaction modification is acknowledged by server</summary>
		GW_MODIFY_ACKNOWLEDGED =0x4000,
		/// <summary>transaction cancellation is acknowledged by server</summary>   
		GW_CANCEL_ACKNOWLEDGED =0x8000,
		/// <summary>system has sent transaction cancellation request to SXE</summary>
		SYSTEM_CANCEL_INITIATED =0x10000,
		/// <summary>
		/// XMITTED equals 0x001F | 0xE000 = 0xE01F (57375) and is a mask, not one state: status ==
		/// XMITTED and status.HasFlag(XMITTED) hold only when all eight bits are set, while (status
		/// &amp; XMITTED) != 0 holds when any one is, so a status of just GW_ENTRY_ACKNOWLEDGED
		/// (0x2000) passes only the last test. PENDING, ADMIN_PENDING, NON_XMITTED and
		/// SYSTEM_CANCEL_INITIATED are not in it. A value of exactly 0xE01F prints as XMITTED
		/// rather than as its eight parts.
		/// </summary>
		XMITTED=
			DEALER_ENTRY |
			DEALER_MODIFY |
			DEALER_CANCEL |
			ADMIN_MODIFY |
			ADMIN_CANCEL |
			GW_ENTRY_ACKNOWLEDGED |
			GW_MODIFY_ACKNOWLEDGED |
			GW_CANCEL_ACKNOWLEDGED
	}

	/// <summary>
	/// Stored in one byte with LOGGED_ON as 0, so the default value, and therefore an unset status,
	/// reads as logged on.
	/// </summary>
	public enum LOGONSTATUS : byte
	{
		LOGGED_ON,
		LOGGED_OFF
	}

	/// <summary>
	/// Values run from ADD at 0 to NONE at 4, so the default of this type is ADD, not NONE; a field
	/// meant to say no operation must be set to NONE explicitly.
	/// </summary>
	public enum OperationMode 
	{
		ADD,
		UPDATE,
		DELETE,
		VIEW,
		NONE
	}

	/// <summary>
	/// Only 1 and 2 are named, so the default value 0 has no member: Enum.IsDefined returns false
	/// for it and it prints as 0.
	/// </summary>
	public enum OperationState : byte 
	{
		FAILED =1,
		DELETED =2
	}

		
	/// <summary>
	/// A lower number means a higher priority, HIGH 1 to LOW 3, so an ascending sort puts HIGH
	/// first; 0, the default, has no name.
	/// </summary>
	public enum PRIORITY
	{
		HIGH=1 ,
		NORMAL =2,
		LOW =3
	}

	/// <summary>
	/// Backed by short, so every member must fit in -32768 to 32767; the largest here, 21999, fits,
	/// while a code such as 40000 would fail to compile.
	/// </summary>
	public enum MESSAGERESPONSESTATUS :  short 
	{
		/// <summary>
		/// SUCCESS is 0 and also the default of this type, so a status never assigned reads as
		/// success.
		/// </summary>
		SUCCESS = 0,
		FAILED = 1,
		COMPONENT_ERROR = 2,
		COMPONENT_NOTREADY = 3,
		SUBCOMPONENT_NOTFOUND = 4,
		SUBCOMPONENT_ERROR = 5,
		MSG_INVALID = 6,
		MSG_INVALID_TIMESTAMP = 7,
		DATA_ERROR = 8,
		ENTITY_NOT_FOUND = 9,
		ENTITY_ALREADYEXIST = 10,
		ENTITY_ORIGINATOR_NOT_FOUND = 11,
		ENTITY_CLIENT_NOT_FOUND = 12,
		ENTITY_RMSSTATUS_CHANGED = 13,
		ENTITY_ALERT_LEVEL_CROSSED = 14,
		ASSET_CONTRACT_NOT_FOUND = 15,
		ASSET_UNDERLYING_NOT_FOUND = 16,
		ASSET_SEGMENT_NOT_FOUND = 17,
		REMOTEAPP_UNAVAILABLE = 18,
		REMOTEAPP_UNINITIALIZED = 19,
		ENTITY_ID_NULL = 20,
		ENTITY_ID_NON_NUMERIC = 21,
		ENTITY_ID_LENGTH_EXCEEDS = 22,
		ENTITY_PARENT_SHOULD_BE_TM_OR_TCM = 23,
		ENTITY_PARENT_SHOULD_BE_PCM_OR_ITCM = 24,
		ENTITY_PARENT_SHOULD_BE_NULL_FOR_CM = 25,
		ENTITY_PARENT_SHOULD_BE_NULL_IF_TCM_PCM_ITCM = 26,
		ENTITY_PARENT_SHOULD_BE_NULL_OR_PCM_ITCM = 27,
		ENTITY_NAME_IS_NULL = 28,
		ENTITY_TELEPHONE_INVALID_FORMAT = 29,
		ENTITY_MOBILE_INVALID_FORMAT = 30,
		ENTITY_FAX_INVALID_FORMAT = 31,
		ENTITY_DEPOSIT_INVALID_FORMAT = 32,
		ENTITY_MAX_SINGLE_TRANSACTION_QTY_INVALID_FORMAT = 33,
		ENTITY_MAX_SINGLE_TRANSACTION_VALUE_INVALID_FORMAT = 34,
		ENTITY_MAX_NO_OF_ORDERS_PER_SECOND_INVALID_FORMAT = 35,
		ENTITY_OPERATION_ALLOWED_ONLY_ON_CM = 36,
		ENTITY_CTCL_ALLOWED_INVALID_FORMAT = 37,
		ENTITY_IP_1_INVALID_FORMAT = 38,
		ENTITY_IP_2_INVALID_FORMAT = 39,
		ENTITY_REMARKS_IS_NULL = 40,
		ENTITY_PARENT_SHOULD_NOT_BE_NULL_FOR_USER_TM = 41,
		ENITIY_SQUARE_OFF_ORDER_REJECT = 42,
		ENITIY_SQUARE_OFF_ORDER_RESPONSE_QTY_EXCEEDS_ORDERPOSITION_QTY = 43,
		ENITIY_TRADE_MODIFICATION_REJECT_SQOFF_ORDERS_EXISTS = 44,
		INSTITUTIONAL_TRADE_APPROVE_REQUEST_REJECT = 45,
		ASSET_ITRS_ALREADY_DEFINED_AT_UNDERLYING = 46,
		/// <summary>
		/// Every code from 47 through 196 carries the UNUSED_ prefix, yet each still holds its
		/// number, so a new member given one of these numbers would compare equal to the existing
		/// one and share its value.
		/// </summary>
		UNUSED_ALL_REQUIRED_SERVERS_NOT_UP = 47,
		UNUSED_MARKET_NOT_OPEN_FOR_TRADING = 48,
		UNUSED_BUYORSELLPARAM_INVALID = 49,
		UNUSED_INVALSTATUS_DISCLOSED_QTY = 50,
		UNUSED_INVALSTATUS_DISCLOSED_QTY_REMAINING = 51,
		UNUSED_INVALSTATUS_TOTAL_QTY_REMAINING = 52,
		UNUSED_INVALSTATUS_TOTAL_QTY = 53,
		UNUSED_INVALSTATUS_TOTAL_QTY_TRADED_TODAY = 54,
		UNUSED_INVALSTATUS_PRICE = 55,
		UNUSED_INVALSTATUS_TRIGGER_PRICE = 56,
		UNUSED_INVALSTATUS_GOODTILLDAYS = 57,
		UNUSED_INVALSTATUS_GOODTILLDAYS_EXPIRY_COMBINATION = 58,
		UNUSED_INVALSTATUS_MINFILL_QTY = 59,
		UNUSED_INVALSTATUS_PRO_CLI = 60,
		UNUSED_INVALSTATUS_ORDER_TYPE = 61,
		UNUSED_PRICE_BAND_INFO_NOT_AVAILABLE = 62,
		UNUSED_PRICE_BEYOND_HIGH_PRICE_RANGE = 63,
		UNUSED_PRICE_BELOW_LOW_PRICE_RANGE = 64,
		UNUSED_SECURITY_NOT_FOUND = 65,
		UNUSED_SECURITY_DELETED = 66,
		UNUSED_SECURITY_NOT_PERMITTED = 67,
		UNUSED_SECURITY_ALREADY_MATURED = 68,
		UNUSED_SECURITY_SINGLE_TRANSACTION_QTY_ALLOWED_EXCEEDED = 69,
		UNUSED_SECURITY_SINGLE_TRANSACTION_VAL_ALLOWED_EXCEEDED = 70,
		UNUSED_SECURITY_RMS_PARAMETER_NOT_AVAILABLE = 71,
		UNUSED_ORDER_WITH_STATUS_NOT_FOUND = 72,
		UNUSED_ORDER_WITH_STATUS_HAS_CHANGED = 73,
		UNUSED_ORDER_WITH_STATUS_NOT_PENDING = 74,
		UNUSED_ORDER_WITH_STATUS_LOCKED_FOR_PREVIOUS_OPERATION = 75,
		UNUSED_CATEGORY_NOT_DEFINED_FOR_USER = 76,
		UNUSED_USER_PRIVELEGE_ERROR = 77,
		UNUSED_COMMODITY_SECURITY_NOT_PERMITTED_TO_TRADE = 78,
		UNUSED_NOT_ALLOWED_FOR_CATEGORY = 79,
		UNUSED_MSG_INVALSTATUS_TIMESTAMP1 = 80,
		UNUSED_MSG_INVALSTATUS_ALPHA = 81,
		UNUSED_MSG_ORDER_CODE = 82,
		UNUSED_MSG_ERRORCODE = 83,
		UNUSED_MSG_LENGTH = 84,
		UNUSED_MSG_INVALSTATUS_MARKET_SEGMENT = 85,
		UNUSED_INVALSTATUS_PART_TYPE = 86,
		UNUSED_INVALSTATUS_RESERVED1 = 87,
		UNUSED_INVALSTATUS_COMPETITOR_PERIOD = 88,
		UNUSED_INVALSTATUS_SOLICITOR_PERIOD = 89,
		UNUSED_INVALSTATUS_MOD_CANCEL_BY = 90,
		UNUSED_INVALSTATUS_RESERVED2 = 91,
		UNUSED_MSG_REASON_CODE = 92,
		UNUSED_INVALSTATUS_RESERVED3 = 93,
		UNUSED_INVALSTATUS_TOKEN = 94,
		UNUSED_INVALSTATUS_INSTRUMENT_NAME = 95,
		UNUSED_INVALSTATUS_SERIES = 96,
		UNUSED_EXPIRY_DATE = 97,
		UNUSED_FUTCOM_STRIKE_PRICE = 98,
		UNUSED_FUTCOM_OPTION_TYPE = 99,
		UNUSED_INVALSTATUS_CALEVEL = 100,
		UNUSED_INVALSTATUS_AUCTION_NUM = 101,
		UNUSED_INVALSTATUS_CPBROKER = 102,
		UNUSED_SECURITY_SUSPEND_INDICATOR = 103,
		UNUSED_INVALSTATUS_RESERVED4 = 104,
		UNUSED_INVALSTATUS_ORDER_NUM = 105,
		UNUSED_INVALSTATUS_ACCOUNT_CODE = 106,
		UNUSED_INVALSTATUS_BOOK_TYPE = 107,
		UNUSED_INVALSTATUS_OER_ENTRY_TIME = 108,
		UNUSED_INVALSTATUS_OMR_ENTRY_TIME = 109,
		UNUSED_INVALSTATUS_OCR_ENTRY_TIME = 110,
		UNUSED_INVALSTATUS_OER_ORDER_TIME = 111,
		UNUSED_INVALSTATUS_OMR_ORDER_TIME = 112,
		UNUSED_INVALSTATUS_OCR_ORDER_TIME = 113,
		UNUSED_INVALSTATUS_AON = 114,
		UNUSED_INVALSTATUS_MIT = 115,
		UNUSED_INVALSTATUS_ATO = 116,
		UNUSED_INVALSTATUS_TERMS_RESERVED1 = 117,
		UNUSED_INVALSTATUS_FROZEN = 118,
		UNUSED_INVALSTATUS_TERMS_MODIFIED = 119,
		UNUSED_INVALSTATUS_TERMS_TRADED = 120,
		UNUSED_INVALSTATUS_TERMS_MATCHED = 121,
		UNUSED_INVALSTATUS_TERMS_MF = 122,
		UNUSED_INVALSTATUS_MARKET_ORDER = 123,
		UNUSED_INVALSTATUS_IOC_COMBINATION = 124,
		UNUSED_INVALSTATUS_GTC_COMBINATION = 125,
		UNUSED_INVALSTATUS_DAY_COMBINATION = 126,
		UNUSED_INVALSTATUS_BRANCHID = 127,
		UNUSED_INVALSTATUS_OER_USERID = 128,
		UNUSED_INVALSTATUS_USERID = 129,
		UNUSED_INVALSTATUS_BROKER_ID = 130,
		UNUSED_INVALSTATUS_OPEN_OR_CLOSE = 131,
		UNUSED_INVALSTATUS_PARTICIPANT = 132,
		UNUSED_INVALSTATUS_CLIENT_CODE = 133,
		UNUSED_INVALSTATUS_PRO = 134,
		UNUSED_SETTLEMENT_DAYS = 135,
		UNUSED_INVALSTATUS_COVER_OR_UNCOVER = 136,
		UNUSED_INVALSTATUS_GIVEUP_FLAG = 137,
		UNUSED_INVALSTATUS_TRANSACTION_REPLY_TEXT = 138,
		UNUSED_INVALSTATUS_TERMID = 139,
		UNUSED_INVALSTATUS_CLIENT_ORDER_NUM = 140,
		UNUSED_ORDER_TRIG_PRICE_INVALID = 141,
		UNUSED_INVALSTATUS_PRICE_TICK_SIZE = 142,
		UNUSED_INVALSTATUS_TRIG_PRICE_TICK_SIZE = 143,
		UNUSED_CANNOT_UPDATE_INTENDED_PARAMETER = 144,
		UNUSED_SPTCOM_STRIKE_PRICE = 145,
		UNUSED_SPTCOM_OPTION_TYPE = 146,
		UNUSED_INVALSTATUS_C_OR_P_OPTION_TYPE = 147,
		UNUSED_INVALSTATUS_A_OR_E_OPTION_TYPE = 148,
		UNUSED_TOKEN_NOT_FOUND = 149,
		UNUSED_SPREAD_TOKEN_NOT_CORRECT = 150,
		UNUSED_INVALSTATUS_INSTRUMENT_CLASS = 151,
		UNUSED_TOKEN_OF_SPREAD_TOKEN_NOT_FOUND = 152,
		UNUSED_INVALSTATUS_NEAR_TOKEN = 153,
		UNUSED_COMMODITY_NOT_PERMITTED_TO_TRADE_IN_SESSION = 154,
		UNUSED_SEGMENT_NOT_ALLOWED_FOR_USER = 155,
		UNUSED_INTEGRITY_CHECK_FAILURE = 156,
		UNUSED_INVALSTATUS_FUNCTION_PARAMETER = 157,
		UNUSED_INVALSTATUS_TM_ID = 158,
		UNUSED_INVALSTATUS_CM_ID = 159,
		UNUSED_ENTITY_NOT_PERMITTED_FOR_PARTICULAR_OPERATION = 160,
		UNUSED_CRITICAL_OPERATION_FAILURE = 161,
		UNUSED_MSG_INVALSTATUS_TXN_CODE = 162,
		UNUSED_INVALSTATUS_ORDER_ID = 163,
		UNUSED_INVALSTATUS_TRADE_ID = 164,
		UNUSED_INVALSTATUS_TRADE_TIME = 165,
		UNUSED_INITIATOR_STATUS_INVALID = 166,
		UNUSED_REQUESTED_TIME_INVALID = 167,
		UNUSED_TRADE_MODIFICATION_NOT_ALLOWED_CURRENTLY = 168,
		UNUSED_TRADE_INFORMATION_TOKEN_MISMATCH = 169,
		UNUSED_TRADE_INFORMATION_BUYSELL_MISMATCH = 170,
		UNUSED_TRADE_INFORMATION_CLIENT_INFO_MISMATCH = 171,
		UNUSED_TRADE_INFORMATION_UPDATE_NOT_INTENDED = 172,
		UNUSED_TRADE_INFORMATION_PREV_CLIENT_INFO_MISMATCH = 173,
		UNUSED_SYSTEM_INITITATED_REJECTION = 174,
		UNUSED_GTC_GTD_NOT_ALLOWED_IN_SQ_OFF = 175,
		UNUSED_SPREAD_NOT_ALLOWED_IN_SQ_OFF = 176,
		UNUSED_SEND_TO_RMS_FOR_VERIFY_FAILED = 177,
		UNUSED_SQUARE_OFF_ORDER_REJECT = 178,
		UNUSED_EXDI_NOT_ALLOWED_CURRENTLY = 179,
		UNUSED_OPTCOM_STRIKE_PRICE = 180,
		UNUSED_INVALSTATUS_EXDI_ENTRY_REQ_TIME = 181,
		UNUSED_INVALSTATUS_EXDI_MOD_REQ_TIME = 182,
		UNUSED_INVALSTATUS_EXDI_CAN_REQ_TIME = 183,
		UNUSED_INVALSTATUS_EXDI_FLAG = 184,
		UNUSED_INVALSTATUS_EXDI_NUMBER = 185,
		UNUSED_INVALSTATUS_MARKET_TYPE = 186,
		UNUSED_INVALSTATUS_EXDI_LAST_UPDATED_TIME = 187,
		UNUSED_ORIGINATING_DEALER_NOT_FOUND = 188,
		UNUSED_USER_STATUS_INVALID = 189,
		UNUSED_USER_NOT_ALLOWED_TO_TRADE_IN_LISTED_ITEM = 190,
		UNUSED_USER_SINGLE_TRANSACTION_QTY_ALLOWED_EXCEEDED = 191,
		UNUSED_USER_SINGLE_TRANSACTION_VAL_ALLOWED_EXCEEDED = 192,
		UNUSED_USER_NOT_ALLOWED_TO_TRADE_IN_DERIVATIVES_SEGMENT = 193,
		UNUSED_USER_NOT_ALLOWED_TO_TRADE_IN_SPOT_COMMODITIES_SEGMENT = 194,
		UNUSED_USER_SURVEILLANCE_NOT_DEFINED = 195,
		UNUSED_DEALER_DOES_NOT_HAVE_TRADING_PRIV = 196,
		UNUSED_CLEARINGSTATUS_INVALID = 197,

		#region Alert.Codes
		//******Error Codes Starts From 20001 Onwards

		Invalid_Field_Name = 20001,
		/// <summary>
		/// Alert codes fall into ranges, as the names show: 20011 to 20015 for message-level
		/// fields, 21001 to 21034 for order fields, 21101 to 21107 for trade fields, and 21998 and
		/// 21999 at the end.
		/// </summary>
		Invalid_Message_Code = 20011,
		Invalid_Message_Size = 20012,
		Invalid_Error_Code = 20013,
		Invalid_Exchange_Time_Stamp=20014,
		Invalid_Product_ID = 20015,
		Invalid_Order_Quantity = 21001,
		Invalid_Disclosed_Quantity = 21002,
		Invalid_Trigger_Price = 21003,
		/// <summary>
		/// The numbering has gaps, for example 21004, 21006 and 21016 have no member; casting one
		/// of them to this type still works, but Enum.IsDefined returns false and ToString gives
		/// only the digits.
		/// </summary>
		Invalid_Type_of_Order = 21005,
		Invalid_Exchange_Order_Number = 21007,
		Invalid_Buy_Or_Sell = 21008,
		Invalid_Order_Entry_Time = 21009,
		Invalid_Order_Time = 21010,
		Invalid_Order_Attributes = 21011,
		Invalid_Logon_ID = 21012,
		Invalid_Trading_Member_ID = 21013,
		Invalid_Account = 21014,
		Invalid_Reason_Code = 21015,
		Invalid_Clearing_Member_ID = 21017,
		Invalid_Good_Till_Date = 21018,
		Invalid_Instrument_Identifier = 21019,
		Invalid_Instrument_Code = 21020,
		Invalid_Expiry_Date = 21021,
		Invalid_Disclosed_Quantity_Remaining = 21022,
		Invalid_Pending_Order_Quantity = 21023,
		Invalid_Quantity_Traded_Today = 21024,
		Invalid_Order_Price = 21025,
		Invalid_Client_ID = 21026,
		Invalid_User_Reference_Text = 21027,
		Invalid_Rejection_Reason = 21028,
		Invalid_Time = 21029,
		Invalid_Last_Updated_Time = 21030,
		Invalid_Last_EXDExDI_Time = 21031,
		Invalid_Entry_Time = 21032,
		Invalid_EXDExDIFlag = 21033,
		Invalid_EXDExDINumber = 21034,
		/// <summary>
		/// Trade-field codes restart at 21101, leaving 21035 to 21100 unassigned.
		/// </summary>
		Invalid_Trade_Number = 21101,
		Invalid_Traded_Time = 21102,
		Invalid_Original_Account = 21103,
		Invalid_Old_Account = 21104,
		Invalid_New_Account = 21105,
		Invalid_Initiated_By = 21106,
		Invalid_Initiated_Time = 21107,
		Order_does_not_exist = 21998,
		/// <summary>
		/// Invalid_Field_Name_ differs from Invalid_Field_Name only by its trailing underscore but
		/// holds 21999, not 20001, so parsing a name with Enum.Parse must use the exact spelling to
		/// get the intended code.
		/// </summary>
		Invalid_Field_Name_	= 21999, 

		#endregion
	}
}
