// Stand-in for the Facebook C# SDK, written for ITraveller: the account's data file,
// ./FacebookStandIn/account.json, with the tokens it issued and its tables (album, photo, comment,
// user), each a list of rows of text values.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace Facebook
{
    internal class Account
    {
        public const string Folder = "FacebookStandIn";

        public static readonly Dictionary<string, string[]> Columns = new Dictionary<string, string[]>
        {
            { "album", new[] { "aid", "name", "object_id", "link", "owner" } },
            { "photo", new[] { "object_id", "pid", "aid", "message", "file" } },
            { "comment", new[] { "post_id", "id", "text", "username", "fromid", "time", "object_id" } },
            { "user", new[] { "uid", "name" } }
        };

        private static readonly JsonSerializerOptions Options = new JsonSerializerOptions { WriteIndented = true };

        public int LastId { get; set; }
        public List<string> Tokens { get; set; } = new List<string>();
        public Dictionary<string, List<Dictionary<string, string>>> Tables { get; set; } = new Dictionary<string, List<Dictionary<string, string>>>();

        public static string RedirectPage
        {
            get { return Path.GetFullPath(Path.Combine(Folder, "redirect.html")); }
        }

        private static string FilePath
        {
            get { return Path.Combine(Folder, "account.json"); }
        }

        public static Account Load()
        {
            Directory.CreateDirectory(Folder);
            return File.Exists(FilePath) ? JsonSerializer.Deserialize<Account>(File.ReadAllText(FilePath), Options) : new Account();
        }

        public void Save()
        {
            File.WriteAllText(FilePath, JsonSerializer.Serialize(this, Options));
        }

        public List<Dictionary<string, string>> Table(string name)
        {
            if (!Columns.ContainsKey(name))
            {
                throw new FacebookApiException("Unknown table " + name);
            }
            if (!Tables.ContainsKey(name))
            {
                Tables[name] = new List<Dictionary<string, string>>();
            }
            return Tables[name];
        }

        public string NewId()
        {
            LastId++;
            return "9" + LastId.ToString("D6");
        }
    }
}
