/*
 * Dictionary of start parameter names to values, filled from either a URL query string or
 * command-line arguments. Each factory also stores the new object in the static Instance, which
 * therefore holds the most recently created one.
 */
namespace DaldaLor.ConfigEncryption.General.Helper
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Web;
    public class StartParameters : Dictionary<string, string>, IStartParameter
    {
        public static IStartParameter Instance { get; private set; }
        public static TStartParameters CreateFromQuery<TStartParameters>(string query) where TStartParameters : StartParameters, new()
        {
            TStartParameters sps = new TStartParameters();
            Instance = sps;
            if (query == null || query.Length == 0)
                return sps;

            // Example: "?-e&-p=x" gives -e with a null value and -p with the value x.
            query = query.Trim('?');
            if (query.Length == 0)
                return sps;

            // Names without '=' come back under a null key; a name repeated with values comes back
            // with those values joined by commas.
            NameValueCollection nvc = HttpUtility.ParseQueryString(query);
            foreach (string key in nvc.AllKeys)
                if (key == null) // bare flags, stored with a null value as in CreateFromArgs
                    foreach (string flag in nvc.GetValues(key))
                        sps.Add(flag, null);
                else
                    sps.Add(key, nvc[key]);

            return sps;
        }

        public static TStartParameters CreateFromArgs<TStartParameters>(string[] args) where TStartParameters : StartParameters, new()
        {
            TStartParameters sps = new TStartParameters();
            Instance = sps;
            if (args == null || args.Length == 0)
                return sps;

            foreach (string arg in args)
            {
                // "-p=C:\site" gives key -p and value C:\site; a bare -e, or an argument with more
                // than one '=', gives a null value. A repeated name makes Add throw.
                string[] sa = arg.Split(new char[] { '=' }, StringSplitOptions.RemoveEmptyEntries);
                sps.Add(sa[0], sa.Length == 2 ? sa[1] : null);
            }

            return sps;
        }

        public bool HasParameter(string parameterName)
        {
            return this.ContainsKey(parameterName);
        }
        public string GetParameter(string parameterName)
        {
            // Throws KeyNotFoundException for an absent name, so call HasParameter first.
            return this[parameterName];
        }
    }
}
