using System;
using ACT10Addin;

namespace ScanManager
{
    /// <summary>
    /// Does the scan manager's part and no more: it calls the suite's COM libraries as the scan
    /// manager does, and prints what each call gives.
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length >= 4 && args[0] == "act")
                return Act(args[1], args[2], args[3]) ? 0 : 1;

            Console.Error.WriteLine("usage: ScanManager act <pad> <user> <password>");
            return 2;
        }

        /// <summary>
        /// Logs on to the contact manager's database, prepares it for business cards and logs off.
        /// </summary>
        private static bool Act(string pad, string user, string password)
        {
            WorldCard10 worldCard = new WorldCard10();
            if (!Report(worldCard, "LogOn", worldCard.LogOn(pad, user, password)))
                return false;

            string hash;
            int length = 0;
            Report(worldCard, "GetMD5Hash", worldCard.GetMD5Hash(out hash, ref length));
            Console.WriteLine("  database hash: " + hash);

            bool initialized = Report(worldCard, "Initialize", worldCard.Initialize(pad));

            worldCard.LogOff();
            Console.WriteLine("LogOff");
            return initialized;
        }

        /// <summary>
        /// Prints a call's result with the error code and message it left.
        /// </summary>
        private static bool Report(WorldCard10 worldCard, string call, bool result)
        {
            int code = 0;
            string message;
            worldCard.GetErrorCode(ref code);
            worldCard.GetErrorMessage(out message);
            Console.WriteLine("{0}: {1} (code {2} {3}{4})", call, result, code, (ACT9MSG_ErrorCode)code,
                string.IsNullOrEmpty(message) ? "" : ", " + message);
            return result;
        }
    }
}
