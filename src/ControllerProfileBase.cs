/*
 * Keeps a controller's connection data, its input sources and a name-keyed action table behind
 * read-only properties. The constructor is protected and sets nothing, so only derived classes
 * fill the protected fields. Until they do, each string property and InputSources return null,
 * while Actions starts as an empty dictionary. AppConfig reads Host, Address, UserName and Path
 * from the profile it receives.
 */
using System.Collections.Generic;
using Core.Modelo;

namespace Holders
{
    public abstract class ControllerProfileBase
    {
        protected string host;
        protected string address;
        protected string userName;
        protected string password;
        protected string database;
        protected string path;
        protected List<InputSource> inputSources;
        public static int RetryCount;
        public static string DefaultHost;
        /// <summary>
        /// Created at construction, so Actions holds an empty table rather than null; keys use the
        /// default ordinal string comparison.
        /// </summary>
        protected Dictionary<string, Accion> actions = new Dictionary<string, Accion>();

        protected ControllerProfileBase()
        {
        }

        public string Host
        {
            get { return host; }
        }

        public string Address
        {
            get { return address; }
        }

        /// <summary>
        /// Splits the address and joins selected parts with separators. Two parts are appended only
        /// when they differ from a set text. A null address, or one with too few parts, throws.
        /// </summary>
        public string FormattedAddress
        {
            get
            {
                // The array's length and the one slot that is filled both come from KeyFactory,
                // and Split treats every character in the array as a separator.
                var separators = new char[KeyFactory.GetValue(5596)];
                separators[KeyFactory.GetValue(5600)] = (char)KeyFactory.GetValue(5604);
                var parts = address.Split(separators);
                var result = string.Concat(
                    parts[KeyFactory.GetValue(5608)],
                    Messages.GetString(7073),
                    parts[KeyFactory.GetValue(5612)]);
                if (parts[KeyFactory.GetValue(5616)] !=
                        Messages.GetString(1335))
                {
                    result = string.Concat(
                        result,
                        Messages.GetString(7073),
                        parts[KeyFactory.GetValue(5620)]);
                }

                // This last part is joined with a different separator text than the parts before
                // it.
                var value = parts[KeyFactory.GetValue(5624)];
                if (value != Messages.GetString(1335))
                {
                    result = string.Concat(result, Messages.GetString(14246), value);
                }

                return result;
            }
        }

        public string UserName
        {
            get { return userName; }
        }

        public string Password
        {
            get { return password; }
        }

        public string Database
        {
            get { return database; }
        }

        public string Path
        {
            get { return path; }
        }

        public List<InputSource> InputSources
        {
            get { return inputSources; }
        }

        public Dictionary<string, Accion> Actions
        {
            get { return actions; }
        }
    }
}
