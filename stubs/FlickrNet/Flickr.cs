// Stand-in for FlickrNet, written for ITraveller's FlickrCommunicator: the photo-sharing account
// lives in ./FlickrStandIn (account.json beside the uploaded files), and every call works on it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace FlickrNet
{
    public class Flickr
    {
        private const string Folder = "FlickrStandIn";
        private readonly string _authToken;

        /// <summary>
        /// The key and secret are ignored in this stub; FlickrNet keeps them to sign its calls.
        /// </summary>
        public Flickr(string apiKey, string sharedSecret)
        {
        }

        public Flickr(string apiKey, string sharedSecret, string authToken)
        {
            _authToken = authToken;
        }

        public string AuthGetFrob()
        {
            var account = Account.Load();
            var frob = Guid.NewGuid().ToString("N");
            account.Frobs.Add(frob);
            account.Save();
            return frob;
        }

        /// <summary>Writes the sign-in page, which grants access at once, and returns its address.</summary>
        public string AuthCalcUrl(string frob, AuthLevel authLevel)
        {
            // FlickrNet gives an address on Flickr's own site; here the frob is valid from
            // AuthGetFrob, so AuthGetToken succeeds whether or not this page is opened.
            var page = Path.GetFullPath(Path.Combine(Folder, "auth-" + frob + ".html"));
            File.WriteAllText(page, "<html><body><p>Access is granted (" + authLevel + "). Return to ITraveller and finish the authorization.</p></body></html>");
            return new Uri(page).AbsoluteUri;
        }

        public Auth AuthGetToken(string frob)
        {
            var account = Account.Load();
            if (frob == null || !account.Frobs.Contains(frob))
            {
                throw new FlickrException("Invalid frob");
            }
            var token = new AccountToken { Token = Guid.NewGuid().ToString("N"), UserName = Environment.UserName, UserId = "standin-" + Environment.UserName };
            account.Tokens.Add(token);
            account.Save();
            return new Auth { Token = token.Token, User = new User { UserName = token.UserName, UserId = token.UserId } };
        }

        public PhotosetCollection PhotosetsGetList()
        {
            var account = SignedInAccount();
            var sets = new PhotosetCollection();
            sets.AddRange(account.Sets.Select(set => ToPhotoset(account, set)));
            return sets;
        }

        /// <summary>Copies the file into the account and returns the new photo's id.</summary>
        public string UploadPicture(string filename, string title, string description, string tags, bool isPublic, bool isFamily, bool isFriend)
        {
            var account = SignedInAccount();
            // isFamily and isFriend are ignored in this stub, and the file is copied locally
            // instead of being sent to Flickr as FlickrNet does.
            var photo = new AccountPhoto { Id = account.NewId(), Title = title, Description = description, Tags = tags, IsPublic = isPublic };
            photo.File = photo.Id + Path.GetExtension(filename);
            File.Copy(filename, Path.Combine(Folder, photo.File));
            account.Photos.Add(photo);
            account.Save();
            return photo.Id;
        }

        public Photoset PhotosetsCreate(string title, string description, string primaryPhotoId)
        {
            var account = SignedInAccount();
            account.FindPhoto(primaryPhotoId);
            var set = new AccountSet { Id = account.NewId(), Title = title, Description = description, PrimaryPhotoId = primaryPhotoId };
            set.PhotoIds.Add(primaryPhotoId);
            account.Sets.Add(set);
            account.Save();
            return ToPhotoset(account, set);
        }

        public void PhotosetsAddPhoto(string photosetId, string photoId)
        {
            var account = SignedInAccount();
            var set = account.Sets.FirstOrDefault(s => s.Id == photosetId);
            if (set == null)
            {
                throw new FlickrException("Photoset not found: " + photosetId);
            }
            account.FindPhoto(photoId);
            // This stub adds a photo already in the set a second time.
            set.PhotoIds.Add(photoId);
            account.Save();
        }

        /// <summary>One item for each uploaded photo that has comments or favourites in the data file.</summary>
        public ActivityItemCollection ActivityUserPhotos()
        {
            var items = new ActivityItemCollection();
            foreach (var photo in SignedInAccount().Photos.Where(p => p.Activity.Count > 0))
            {
                var item = new ActivityItem { Id = photo.Id };
                item.Events.AddRange(photo.Activity);
                items.Add(item);
            }
            return items;
        }

        private Account SignedInAccount()
        {
            var account = Account.Load();
            if (string.IsNullOrEmpty(_authToken) || !account.Tokens.Any(t => t.Token == _authToken))
            {
                throw new FlickrException("Invalid auth token");
            }
            return account;
        }

        private static Photoset ToPhotoset(Account account, AccountSet set)
        {
            var primary = account.Photos.FirstOrDefault(p => p.Id == set.PrimaryPhotoId);
            return new Photoset
            {
                PhotosetId = set.Id,
                Title = set.Title,
                Description = set.Description,
                PhotosetThumbnailUrl = primary == null ? null : new Uri(Path.GetFullPath(Path.Combine(Folder, primary.File))).AbsoluteUri
            };
        }

        /// <summary>The account's data file, FlickrStandIn/account.json.</summary>
        private class Account
        {
            private static readonly JsonSerializerOptions Options = new JsonSerializerOptions { WriteIndented = true, Converters = { new JsonStringEnumConverter() } };

            public int LastId { get; set; }
            public List<string> Frobs { get; set; } = new List<string>();
            public List<AccountToken> Tokens { get; set; } = new List<AccountToken>();
            public List<AccountPhoto> Photos { get; set; } = new List<AccountPhoto>();
            public List<AccountSet> Sets { get; set; } = new List<AccountSet>();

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

            public string NewId()
            {
                LastId++;
                return LastId.ToString();
            }

            public AccountPhoto FindPhoto(string photoId)
            {
                var photo = Photos.FirstOrDefault(p => p.Id == photoId);
                if (photo == null)
                {
                    throw new FlickrException("Photo not found: " + photoId);
                }
                return photo;
            }
        }

        private class AccountToken
        {
            public string Token { get; set; }
            public string UserName { get; set; }
            public string UserId { get; set; }
        }

        private class AccountPhoto
        {
            public string Id { get; set; }
            public string File { get; set; }
            public string Title { get; set; }
            public string Description { get; set; }
            public string Tags { get; set; }
            public bool IsPublic { get; set; }
            public List<ActivityEvent> Activity { get; set; } = new List<ActivityEvent>();
        }

        private class AccountSet
        {
            public string Id { get; set; }
            public string Title { get; set; }
            public string Description { get; set; }
            public string PrimaryPhotoId { get; set; }
            public List<string> PhotoIds { get; set; } = new List<string>();
        }
    }
}
