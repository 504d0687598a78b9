using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using ITraveller.ApplicationLogic;
using ITraveller.Domain;
using ITraveller.InternetCommunicator;
using Xunit;

namespace ITraveller.Tests
{
    public class FlickrJobTests : JobTest
    {
        /// <summary>
        /// Signs in as FlickrService.FinishAuthentication does, with a frob that the stand-in
        /// issued; StartAuthentication would open a browser, which this machine lacks.
        /// </summary>
        private static FlickrConfig SignIn()
        {
            var config = new FlickrConfig { APIKey = "key", SharedSecret = "secret" };
            config.Frob = new FlickrNet.Flickr(config.APIKey, config.SharedSecret).AuthGetFrob();
            config = new FlickrCommunicator().AuthenticateComplete(config);
            Repository.Add(config);
            return config;
        }

        [Fact]
        public async Task SignInMarksTheServiceAuthenticatedAndSyncNeedsIt()
        {
            var service = new FlickrService();
            Assert.False(service.IsAuthenticatedWithFlickr());
            Assert.Equal(0, await service.SyncWithFlickr());

            SignIn();

            Assert.True(new FlickrService().IsAuthenticatedWithFlickr());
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
            Repository.Add(new FlickrPhoto { FlickredPhoto = first, FlickrSetId = pendingSet.FlickrSetId, FlickrTitle = "First" });
            Repository.Add(new FlickrPhoto { FlickredPhoto = second, FlickrSetId = pendingSet.FlickrSetId });

            Assert.Equal(1, await service.SyncWithFlickr());

            var set = Assert.Single(Repository.GetAll<FlickrSet>());
            Assert.Equal("Alps", set.FlickrSetTitle);
            Assert.False(set.IsPendingToCreate);
            Assert.NotEqual(localSetId, set.FlickrSetId);
            var queued = Repository.Find<FlickrPhoto>(p => p.FlickredPhoto != commented);
            Assert.Equal(2, queued.Count);
            Assert.All(queued, p => Assert.True(p.IsUploadedToFlickr && p.FlickrPhotoId != null && p.FlickrSetId == set.FlickrSetId));
            Assert.Empty(await service.GetAllPhotoMarkedForFlickrUpload(set));
            var comment = Assert.Single(Repository.GetAll<UserPhotoComment>());
            Assert.Equal("Lovely", comment.Comment);
            Assert.Equal("ann", comment.CommentedUserName);
            Assert.Same(commented, comment.LocalPhoto);
            Assert.NotNull(Repository.GetAll<FlickrConfig>().Single().LastSynced);
        }
    }
}
