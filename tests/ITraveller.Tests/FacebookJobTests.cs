using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Caliburn.Micro;
using ITraveller.ApplicationLogic;
using ITraveller.Domain;
using ITraveller.InternetCommunicator;
using ITraveller.Windows.Messages;
using Xunit;

namespace ITraveller.Tests
{
    public class FacebookJobTests : JobTest
    {
        /// <summary>The address behind one of the links on the stand-in's sign-in page.</summary>
        private static Uri Link(Uri loginPage, string text)
        {
            // The regex captures the href of the anchor whose text matches; when nothing matches,
            // the group is empty and new Uri("") throws UriFormatException. The Deny link's
            // "&amp;" is turned back into "&", so its error_description becomes a separate query
            // pair.
            var page = File.ReadAllText(loginPage.LocalPath);
            return new Uri(Regex.Match(page, "<a href=\"([^\"]*)\">" + text + "</a>").Groups[1].Value.Replace("&amp;", "&"));
        }

        /// <summary>An account holding one album, with its picture, one user and the given rows.</summary>
        private static void WriteAccount(string photos, string comments)
        {
            var account = JsonNode.Parse(File.ReadAllText("FacebookStandIn/account.json"));
            // Only the Tables node is replaced; the rest of the parsed file is written back as
            // read. Album 1 ("Trip") has object_id 100, and its picture file is written below as
            // 100.jpg.
            account["Tables"] = JsonNode.Parse("{\"album\":[{\"aid\":\"1\",\"name\":\"Trip\",\"object_id\":\"100\",\"link\":\"x\"},"
                + "{\"aid\":\"2\",\"name\":\"Profile Pictures\",\"object_id\":\"101\",\"link\":\"x\"}],"
                + "\"user\":[{\"uid\":\"5\",\"name\":\"Ann\"}],\"photo\":[" + photos + "],\"comment\":[" + comments + "]}");
            File.WriteAllText("FacebookStandIn/account.json", account.ToJsonString());
            File.WriteAllBytes("FacebookStandIn/100.jpg", new byte[] { 0xFF, 0xD8, 0xFF, 0xD9 });
        }

        /// <summary>Records how many albums are stored when a sign-in's completion message comes.</summary>
        private class SignInRecorder : IHandle<FacebookAuthenticationCompleted>
        {
            public readonly List<int> AlbumCounts = new List<int>();

            public void Handle(FacebookAuthenticationCompleted message)
            {
                // Reads the repository at the moment the message is handled. A count of 1
                // therefore shows that the albums were stored before completion was reported: two
                // album rows are seeded, but only one is kept.
                AlbumCounts.Add(Repository.GetAll<FacebookAlbum>().Count);
            }
        }

        /// <summary>Waits for the message that the sync a sign-in starts has finished.</summary>
        private static FacebookConfig WaitForSync(SignInRecorder recorder, int messages)
        {
            // Polls at most 100 times at 100 ms, about ten seconds, then goes on either way;
            // Single throws if there is not exactly one config, which also shows that sign-ins
            // never pile up configs.
            for (int i = 0; i < 100 && recorder.AlbumCounts.Count < messages; i++)
            {
                Thread.Sleep(100);
            }
            return Repository.GetAll<FacebookConfig>().Single();
        }

        [Fact]
        public void SignInStoresOneConfigAndReportsDenial()
        {
            var service = new FacebookService();
            var recorder = new SignInRecorder();
            EventAggregatorContainer.EventAggregator.Subscribe(recorder);
            var loginPage = service.GetAuthenticationUri();
            WriteAccount("", "");

            // An address that is not the redirect page yields false rather than an exception.
            Assert.False(service.IsAuthenticationCompleted(new Uri("http://localhost/elsewhere")));
            // The denial surfaces as an Exception carrying the page's error_description text.
            var denied = Assert.Throws<Exception>(() => service.IsAuthenticationCompleted(Link(loginPage, "Deny")));
            Assert.Equal("The user denied the request.", denied.Message);
            Assert.Empty(Repository.GetAll<FacebookConfig>());

            var approve = Link(loginPage, "Approve");
            Assert.True(service.IsAuthenticationCompleted(approve));
            // The approve link's query is "?access_token=<token>", so the stored token must appear
            // in it.
            Assert.Contains(WaitForSync(recorder, 1).AccessToken, approve.Query);

            var secondApprove = Link(service.GetAuthenticationUri(), "Approve");
            Assert.True(service.IsAuthenticationCompleted(secondApprove));
            Assert.Contains(WaitForSync(recorder, 2).AccessToken, secondApprove.Query);
            // Each sign-in stored exactly one album, so a second sync did not duplicate "Trip".
            Assert.Equal(new[] { 1, 1 }, recorder.AlbumCounts);
        }

        [Fact]
        public async Task SynchronizeListsAlbumsBringsCommentsAndUploadsTheQueue()
        {
            var approve = Link(new FacebookService().GetAuthenticationUri(), "Approve");
            // Splitting "?access_token=<token>" on '=' leaves the token at index 1.
            var config = new FacebookConfig { AccessToken = approve.Query.Split('=')[1] };
            Repository.Add(config);
            // One seeded photo, object 200 in album aid 1, has one comment from user 5 ("Ann") at
            // time 1765700000.
            WriteAccount("{\"object_id\":\"200\",\"pid\":\"1_200\",\"aid\":\"1\"}",
                "{\"id\":\"c1\",\"object_id\":\"200\",\"fromid\":\"5\",\"text\":\"Great\",\"time\":\"1765700000\"}");
            var uploaded = NewPhoto("uploaded.jpg");
            var queued = NewPhoto("queued.jpg", description: "At the beach");
            Import("Trip", uploaded, queued);
            // Linking this photo to object 200 is what lets the seeded comment resolve to it.
            Repository.Add(new FacebookPhoto { Id = uploaded.ImageID, FacebookedPhoto = uploaded, AlbumId = "100", FacebookObject_Id = "200", IsUploaded = true });
            // Not uploaded, so it sits in the queue for album object 100 until the sync uploads
            // it.
            Repository.Add(new FacebookPhoto { Id = queued.ImageID, FacebookedPhoto = queued, AlbumId = "100", Description = queued.Description });

            var service = new FacebookService();
            await service.Synchronize(config);

            var album = Assert.Single(Repository.GetAll<FacebookAlbum>());
            Assert.Equal("Trip", album.AlbumName);
            var comment = Assert.Single(Repository.GetAll<UserPhotoComment>());
            Assert.Equal("Ann", comment.CommentedUserName);
            Assert.Same(uploaded, comment.LocalPhoto);
            Assert.Equal(1765700000, config.LastCommentTime);
            // A fetch with no newer comment reports the stored time.
            new FacebookCommunicator().GetPhotoComments(config, new List<FacebookAlbum> { album }, out var lastCommentTime);
            Assert.Equal(1765700000, lastCommentTime);
            var photo = Repository.Single<FacebookPhoto>(p => p.Id == queued.ImageID);
            Assert.True(photo.IsUploaded);
            Assert.NotNull(photo.FacebookObject_Id);
            // Matches the "1_200" pid form of the seeded photo row.
            Assert.Equal("1_" + photo.FacebookObject_Id, photo.FacebookId);
            Assert.Empty(service.GetFacebookMarkedPhotos());
            Assert.Empty(service.GetFacebookMarkedPhotos(album));
            // The already uploaded photo is not queued, so the lookup gives null.
            Assert.Null(service.IsPhotoInUploadQueue(uploaded));
        }
    }
}
