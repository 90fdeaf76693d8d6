// Stand-in for the check of the program against the server its profile names (host, address, user
// name). That check works like a licence check: it stays in force, its server is not rebuilt, and
// this stand-in always refuses.
using System.Collections.Generic;

namespace Holders
{
    public enum StatusCode
    {
        Success,
        NoConflicts,
        Refused
    }

    public class ConnectionSettings
    {
        public ConnectionSettings(string host, string address, string userName, string configDirectory)
        {
        }

        /// <summary>
        /// The server is not reached: the answer is always Refused, with no conflicts listed.
        /// </summary>
        public StatusCode Check(out List<string> conflicts)
        {
            conflicts = new List<string>();
            return StatusCode.Refused;
        }
    }
}
