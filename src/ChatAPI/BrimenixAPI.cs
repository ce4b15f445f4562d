/*
 * Defines byte-backed enums for language, header type, login status and notification codes; a
 * member without an explicit value takes the previous member's value plus one.
 */
namespace ChatAPI
{
    public enum Language : byte
    {
        ID = 0,
        EN
    }

    public enum TypeHeader : byte
    {
        INVALID = 0,
        ACTIVATION = 3,
        /// <summary>
        /// Implicitly 4, one past ACTIVATION.
        /// </summary>
        LOGIN,
        PING = 7,
        NOTIFICATION,
        LAST_ACTIVITY = 10,
        CHAT,
        BROADCAST,
        CONTACT_SYNC = 14,
        /// <summary>
        /// Implicitly 16, one past CONTACT_SYNC.
        /// </summary>
        CONTACT_ADD,
        POS = 230,
        UPDATE_FMI = 235
    }
    public enum LoginStatus : byte
    {
        SUCCESS = 0,
        FAIL_ACCOUNT_HAS_BEEN_MOVED_TO_ANOTHER_DEVICE,
        SUCCESS_BUT_OBSOLETE = 3,
        /// <summary>
        /// Implicitly 4; no member here has the value 2.
        /// </summary>
        FAIL_UNSUPPORTED_PROTOCOL,
        FAIL_ACCOUNT_HAS_BEEN_BANNED = 254
    }

    public enum Notification : byte
    {
        USER_UPDATE_STATUS = 3,
        USER_UPDATE_DP = 4,
        USER_LIKE = 5,
        USER_UPDATE_EXTRAINFO = 6,
        USER_TYPING = 9,
        CHAT_PENDING = 11,
        CHAT_SENT = 12,
        CHAT_DELIVERED = 13,
        CHAT_READ = 14,
        CHAT_CANCEL = 15,
        CHAT_SEND_FAIL = 16
    }
}
