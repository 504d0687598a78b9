// Stand-in for the Facebook C# SDK, written for ITraveller's FacebookCommunicator: FQL queries
// answered from the account's tables in ./FacebookStandIn/account.json, and photo uploads into it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace Facebook
{
    public class FacebookClient
    {
        /// <summary>
        /// Only select, one table and a where clause built from =, &lt; or &gt; comparisons, in
        /// (subquery) terms and and/or are read; FQL's order by, limit and functions other than
        /// me() throw FacebookApiException here.
        /// </summary>
        private static readonly Regex Select = new Regex(@"^\s*select\s+(?<columns>.+?)\s+from\s+(?<table>\w+)\s+where\s+(?<condition>.+?)\s*$",
            RegexOptions.IgnoreCase | RegexOptions.Singleline);
        private static readonly Regex InSelect = new Regex(@"^(?<column>\w+)\s+in\s*\((?<query>.+)\)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        private static readonly Regex Compare = new Regex(@"^(?<column>\w+)\s*(?<operator>[=<>])\s*(?<value>\S+)$");
        private static readonly Regex AlbumPhotos = new Regex(@"^/(?<album>[^/]+)/photos$");

        private readonly string _accessToken;

        public FacebookClient(string accessToken)
        {
            _accessToken = accessToken;
        }

        public dynamic Query(string fql)
        {
            return Run(SignedInAccount(), fql);
        }

        /// <summary>Posting a photo to "/{album object_id}/photos" stores it in that album.</summary>
        public dynamic Api(string path, object parameters, HttpMethod method)
        {
            // The method argument is never checked, so a GET on an album's photos path also stores
            // a photo, where the Graph API would list that album's photos.
            var account = SignedInAccount();
            var match = AlbumPhotos.Match(path);
            if (!match.Success)
            {
                throw new FacebookApiException("Unsupported call: " + method + " " + path);
            }
            var album = account.Table("album").FirstOrDefault(a => a.GetValueOrDefault("object_id") == match.Groups["album"].Value);
            if (album == null)
            {
                throw new FacebookApiException("Unknown album: " + match.Groups["album"].Value);
            }
            var values = (IDictionary<string, object>)parameters;
            var media = (FacebookMediaObject)values["source"];
            var objectId = account.NewId();
            var file = Path.Combine("photos", objectId + Path.GetExtension(media.FileName));
            Directory.CreateDirectory(Path.Combine(Account.Folder, "photos"));
            File.WriteAllBytes(Path.Combine(Account.Folder, file), media.GetValue());
            account.Table("photo").Add(new Dictionary<string, string>
            {
                { "object_id", objectId },
                { "pid", album.GetValueOrDefault("aid") + "_" + objectId },
                { "aid", album.GetValueOrDefault("aid") },
                { "message", values.ContainsKey("message") ? (string)values["message"] : null },
                { "file", file }
            });
            account.Save();
            return new JsonObject { { "id", objectId } };
        }

        private Account SignedInAccount()
        {
            var account = Account.Load();
            if (string.IsNullOrEmpty(_accessToken) || !account.Tokens.Contains(_accessToken))
            {
                throw new FacebookApiException("Invalid OAuth access token.");
            }
            return account;
        }

        private static JsonArray Run(Account account, string fql)
        {
            var match = Select.Match(fql);
            if (!match.Success)
            {
                throw new FacebookApiException("Cannot read the query: " + fql);
            }
            var table = match.Groups["table"].Value.ToLowerInvariant();
            var columns = match.Groups["columns"].Value.Split(',').Select(c => c.Trim()).ToList();
            var result = new JsonArray();
            foreach (var row in account.Table(table).Where(r => Matches(account, table, r, match.Groups["condition"].Value)))
            {
                var item = new JsonObject();
                foreach (var column in columns)
                {
                    item[column] = Value(table, row, column);
                }
                result.Add(item);
            }
            return result;
        }

        private static bool Matches(Account account, string table, Dictionary<string, string> row, string condition)
        {
            return SplitOutsideParentheses(condition, "or")
                .Any(alternative => SplitOutsideParentheses(alternative, "and").All(term => Holds(account, table, row, term.Trim())));
        }

        private static bool Holds(Account account, string table, Dictionary<string, string> row, string term)
        {
            var inSelect = InSelect.Match(term);
            if (inSelect.Success)
            {
                var value = Value(table, row, inSelect.Groups["column"].Value);
                return Run(account, inSelect.Groups["query"].Value).Cast<JsonObject>().Any(o => (string)o.Values.First() == value);
            }
            var compare = Compare.Match(term);
            if (!compare.Success)
            {
                throw new FacebookApiException("Cannot read the condition: " + term);
            }
            var actual = Value(table, row, compare.Groups["column"].Value);
            var expected = compare.Groups["value"].Value;
            // The term holds whatever the column, so uid = me() on the user table also matches
            // every row, whereas FQL compares it with the signed-in user's id.
            if (expected.Equals("me()", StringComparison.OrdinalIgnoreCase))
            {
                // Every album in the data file belongs to the signed-in user.
                return true;
            }
            if (compare.Groups["operator"].Value == "=")
            {
                return actual == expected;
            }
            double left, right;
            if (!double.TryParse(actual, NumberStyles.Float, CultureInfo.InvariantCulture, out left)
                || !double.TryParse(expected, NumberStyles.Float, CultureInfo.InvariantCulture, out right))
            {
                return false;
            }
            return compare.Groups["operator"].Value == ">" ? left > right : left < right;
        }

        private static string Value(string table, Dictionary<string, string> row, string column)
        {
            if (!Account.Columns[table].Contains(column.ToLowerInvariant()))
            {
                throw new FacebookApiException("Unknown column " + column + " in " + table);
            }
            return row.GetValueOrDefault(column.ToLowerInvariant());
        }

        private static List<string> SplitOutsideParentheses(string text, string word)
        {
            var parts = new List<string>();
            var start = 0;
            foreach (Match separator in Regex.Matches(text, @"\s+" + word + @"\s+", RegexOptions.IgnoreCase))
            {
                var before = text.Substring(0, separator.Index);
                if (separator.Index >= start && before.Count(c => c == '(') == before.Count(c => c == ')'))
                {
                    parts.Add(text.Substring(start, separator.Index - start));
                    start = separator.Index + separator.Length;
                }
            }
            parts.Add(text.Substring(start));
            return parts;
        }
    }
}
