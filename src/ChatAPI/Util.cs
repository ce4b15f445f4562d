namespace ChatAPI
{
    using System;
    using System.Threading;

    public static class Util
    {
        public static readonly byte[] EmptyBytes = new byte[0];
        public static readonly char[] EmptyChars = new char[0];

        /// <summary>
        /// Separates the fields of a POS request or reply. No field holds it: trains nest chars 6,
        /// 7 and 8, and schedules use '|' inside one field.
        /// </summary>
        private const char COMMON_SEPARATOR = (char)5;

        private static long m_lastId;

        public static string GuardValue(string value)
        {
            return value ?? string.Empty;
        }

        public static byte[] GuardValue(byte[] value)
        {
            return value ?? EmptyBytes;
        }

        /// <summary>
        /// A new string of the given length for StringEncoder to fill in place.
        /// </summary>
        public static string FastAllocateString(int length)
        {
            return new string('\0', length);
        }

        public static void StartThread(ThreadStart start)
        {
            new Thread(start) { IsBackground = true }.Start();
        }

        public static string CommonJoin(string[] fields)
        {
            return string.Join(COMMON_SEPARATOR.ToString(), fields);
        }

        public static string[] CommonSplit(string value)
        {
            return value.Split(COMMON_SEPARATOR);
        }

        /// <summary>
        /// Identifies this machine and user; stored beside the key.
        /// </summary>
        public static int HwUniqueId
        {
            get { return Crypto.hash(StringEncoder.UTF16.GetBytes(Environment.MachineName + "\\" + Environment.UserName)); }
        }

        /// <summary>
        /// Strictly increasing over the process, from the clock's ticks.
        /// </summary>
        public static long UniqueId
        {
            get
            {
                while (true)
                {
                    long last = Interlocked.Read(ref m_lastId);
                    long next = Math.Max(last + 1, DateTime.Now.Ticks);
                    if (Interlocked.CompareExchange(ref m_lastId, next, last) == last)
                        return next;
                }
            }
        }

        public static string LocalFormatDate(DateTime time)
        {
            return time.Date == DateTime.Today ? time.ToString("HH:mm") : time.ToString("dd/MM/yy HH:mm");
        }

        public static string LocalFormatDate(DateTime time, bool failed)
        {
            return failed ? "Gagal dikirim " + LocalFormatDate(time) : LocalFormatDate(time);
        }

        /// <summary>
        /// The status line under a contact's name: online within two minutes, else last seen.
        /// </summary>
        public static string LocalFormatDateStatus(DateTime lastActivity)
        {
            if (lastActivity == default(DateTime))
                return string.Empty;

            long min = (DateTime.Now.Ticks - lastActivity.Ticks) / TimeSpan.TicksPerMinute;
            if (min >= 0 && min < 2)
                return "Online";

            if (lastActivity.Date == DateTime.Today)
                return "Terakhir dilihat hari ini " + lastActivity.ToString("HH:mm");
            if (lastActivity.Date == DateTime.Today.AddDays(-1))
                return "Terakhir dilihat kemarin " + lastActivity.ToString("HH:mm");
            return "Terakhir dilihat " + lastActivity.ToString("dd/MM/yyyy HH:mm");
        }
    }
}
