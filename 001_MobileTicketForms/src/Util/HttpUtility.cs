/*
 * Parses a URL query string into a name-to-value dictionary. The public overloads reject null
 * arguments, strip one leading '?', and hand the rest to the internal overload. That overload
 * HTML-decodes the text, walks it segment by segment between '&' characters and URL-decodes each
 * name and value. The returned object is a dictionary subclass whose ToString joins the entries
 * back as name=value pairs.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace MobileTicket.Forms.Util
{
    sealed public class HttpUtility
    {

        /// <summary>Specialized Dictionary to represent query string collection.</summary>
        sealed class HttpQSCollection : Dictionary<string, string>
        {
            /// <summary>Builds query string for page submission.</summary>
            /// <returns>URL encoded query string for HTTP POST/GET.</returns>
            public override string ToString()
            {
                if (Count == 0)
                    return "";
                StringBuilder sb = new StringBuilder();
                // Each pair is followed by '&', and the last one is removed below, so two entries
                // give "a=1&b=2".
                foreach (string key in Keys)
                    sb.AppendFormat("{0}={1}&", key, this[key]);
                if (sb.Length > 0)
                    sb.Length--;
                return sb.ToString();
            }
        }

        public static Dictionary<string, string> ParseQueryString(string query)
        {
            return ParseQueryString(query, Encoding.UTF8);
        }

        public static Dictionary<string, string> ParseQueryString(string query, Encoding encoding)
        {
            if (query == null)
                throw new ArgumentNullException("query");
            if (encoding == null)
                throw new ArgumentNullException("encoding");
            if (query.Length == 0 || (query.Length == 1 && query[0] == '?'))
                return new HttpQSCollection();
            if (query[0] == '?')
                query = query.Substring(1);

            HttpQSCollection result = new HttpQSCollection();
            ParseQueryString(query, encoding, result);
            return result;
        }

        internal static void ParseQueryString(string query, Encoding encoding, Dictionary<string, string> result)
        {
            if (query.Length == 0)
                return;

            var name = "";
            var value = "";

            // HTML entities are decoded first, so "&amp;" inside the query acts as a separator.
            string decoded = System.Net.WebUtility.HtmlDecode(query);
            int decodedLength = decoded.Length;
            int namePos = 0;
            bool first = true;
            while (namePos <= decodedLength)
            {
                int valuePos = -1, valueEnd = -1;
                // Scans the current segment: only the first '=' marks where the value starts, so
                // "a=b=c" gives name "a" and value "b=c"; the first '&' ends the segment.
                for (int q = namePos; q < decodedLength; q++)
                {
                    if (valuePos == -1 && decoded[q] == '=')
                    {
                        valuePos = q + 1;
                    }
                    else if (decoded[q] == '&')
                    {
                        valueEnd = q;
                        break;
                    }
                }

                if (first)
                {
                    first = false;
                    // A '?' still at the very start of the decoded text is skipped, on the first
                    // segment only.
                    if (decoded[namePos] == '?')
                        namePos++;
                }

                if (valuePos == -1)
                {
                    // A segment without "=" becomes a value with a null name, which is not added
                    // to the result.
                    name = null;
                    valuePos = namePos;
                }
                else
                {
                    name = System.Net.WebUtility.UrlDecode(decoded.Substring(namePos, valuePos - namePos - 1));
                }
                // No '&' was found, so this is the last segment: the value runs to the end of the
                // text, and namePos -1 ends the loop after this pass. A trailing '&' leads to one
                // more pass over an empty segment, which has no name and adds nothing.
                if (valueEnd < 0)
                {
                    namePos = -1;
                    valueEnd = decoded.Length;
                }
                else
                {
                    namePos = valueEnd + 1;
                }
                // Trace for "a=1&b=x%20y": the first pass reads name "a" and value "1" and moves
                // namePos to 4; the second reads "b", finds no '&', and decodes "x%20y" to "x y".
                value = System.Net.WebUtility.UrlDecode(decoded.Substring(valuePos, valueEnd - valuePos));

                if (name != null)
                    result.Add(name, value);
                if (namePos == -1)
                    break;
            }
        }
    }
}
