using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using ITraveller.ApplicationLogic;
using ITraveller.Domain;
using Xunit;

namespace ITraveller.Tests
{
    public class FlickrJobTests : JobTest
    {
        static FlickrJobTests()
        {
            // Sign-in opens the stand-in's page with the desktop's opener, which this machine
            // lacks; this one opens nothing.
            var folder = Path.Combine(Path.GetTempPath(), "itraveller-opener-" + Guid.NewGuid().ToString("N"));
            // A fresh folder per process keeps the opener apart from the other test folders.
            Directory.CreateDirectory(folder);
            var opener = Path.Combine(folder, "xdg-open");
            File.WriteAllText(opener, "#!/bin/sh\n");
            // Read and execute bits are needed so the shell can run the script.
            File.SetUnixFileMode(opener, UnixFileMode.UserRead | UnixFileMode.UserExecute);
            // Prepending puts this opener ahead of any other on PATH for the rest of the process;
            // the static constructor runs once, before the first test here.
            Environment.SetEnvironmentVariable("PATH", folder + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
        }

        /// <summary>Signs in as the authorization dialog does: Start, then End Authorization.</summary>
        private static FlickrConfig SignIn()
        {
            var service = new FlickrService();
            service.StartAuthentication();
            service.FinishAuthentication();
            // Single throws unless exactly one config is stored, so a repeated sign-in must
            // replace the old one.
            return Repository.GetAll<FlickrConfig>().Single();
        }

        [Fact]
        public async Task SignInMarksTheServiceAuthenticatedAndSyncNeedsIt()
        {
            var service = new FlickrService();
            Assert.False(service.IsAuthenticatedWithFlickr());
            // Without a stored sign-in, the sync does nothing and reports 0.
            Assert.Equal(0, await service.SyncWithFlickr());

            var first = SignIn();

            // A new instance sees the sign-in, so the state comes from the stored config, not from
            // the instance.
            Assert.True(new FlickrService().IsAuthenticatedWithFlickr());

            // Signing in again replaces the stored sign-in and keeps its last sync time.
            first.LastSynced = "1/12/2026";
            Repository.Update(first);
            var second = SignIn();
            Assert.NotEqual(first.AuthToken, second.AuthToken);
            Assert.Equal("1/12/2026", second.LastSynced);
        }

        [Fact]
        public async Task SyncCreatesPendingSetsUploadsTheQueueAndBringsComments()
        {
            SignIn();
            var commented = NewPhoto("commented.jpg");
            var first = NewPhoto("first.jpg");
            var second = NewPhoto("second.jpg");
            Import("Alps", commented, first, second);
            // A photo uploaded before, which a reader has commented on in the stand-in's data.
            Repository.Add(new FlickrPhoto { FlickredPhoto = commented, FlickrPhotoId = "900", IsUploadedToFlickr = true });
            var account = JsonNode.Parse(File.ReadAllText("FlickrStandIn/account.json"));
            account["Photos"].AsArray().Add(JsonNode.Parse(
                "{\"Id\":\"900\",\"File\":\"900.jpg\",\"Activity\":[{\"EventType\":\"Comment\",\"CommentId\":\"c1\",\"DateAdded\":\"2026-12-01T10:00:00\",\"Value\":\"Lovely\",\"UserName\":\"ann\"}]}"));
            File.WriteAllText("FlickrStandIn/account.json", account.ToJsonString());
            var localSetId = Guid.NewGuid().ToString();
            var pendingSet = new FlickrSet { FlickrSetId = localSetId, FlickrSetTitle = "Alps", Description = "Summer", IsPendingToCreate = true };
            var service = new FlickrService();
            service.CreateFlickrSet(pendingSet);
            // A set with nothing queued yet stays pending through the sync.
            service.CreateFlickrSet(new FlickrSet { FlickrSetId = Guid.NewGuid().ToString(), FlickrSetTitle = "Empty", IsPendingToCreate = true });
            // Both photos point at the local set id, so they can be uploaded only after the set
            // exists remotely.
            Repository.Add(new FlickrPhoto { FlickredPhoto = first, FlickrSetId = pendingSet.FlickrSetId, FlickrTitle = "First" });
            Repository.Add(new FlickrPhoto { FlickredPhoto = second, FlickrSetId = pendingSet.FlickrSetId });

            // Two photos are uploaded, yet the result is 1, so the count is not the number of
            // uploads.
            Assert.Equal(1, await service.SyncWithFlickr());

            Assert.True(Repository.Single<FlickrSet>(s => s.FlickrSetTitle == "Empty").IsPendingToCreate);
            var set = Assert.Single(Repository.GetAll<FlickrSet>(), s => s.FlickrSetTitle != "Empty");
            Assert.Equal("Alps", set.FlickrSetTitle);
            Assert.False(set.IsPendingToCreate);
            Assert.NotEqual(localSetId, set.FlickrSetId);
            // Everything but the commented photo: the two queued ones.
            var queued = Repository.Find<FlickrPhoto>(p => p.FlickredPhoto != commented);
            Assert.Equal(2, queued.Count);
            Assert.All(queued, p => Assert.True(p.IsUploadedToFlickr && p.FlickrPhotoId != null && p.FlickrSetId == set.FlickrSetId));
            // Nothing in the created set is left marked for upload.
            Assert.Empty(await service.GetAllPhotoMarkedForFlickrUpload(set));
            var comment = Assert.Single(Repository.GetAll<UserPhotoComment>());
            Assert.Equal("Lovely", comment.Comment);
            Assert.Equal("ann", comment.CommentedUserName);
            Assert.Same(commented, comment.LocalPhoto);
            // The sync records its time on the single stored config.
            Assert.NotNull(Repository.GetAll<FlickrConfig>().Single().LastSynced);
        }
    }
}
