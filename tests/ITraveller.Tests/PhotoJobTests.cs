/*
 * Tests drive photo import, search indexing, photo removal and comment saving through the
 * application services, using the Repository, IndexQueue, Import, NewPhoto and Search helpers
 * inherited from JobTest. Several tests call Repository.Dispose partway through, so later reads
 * must come from what was stored rather than from objects still held in memory. The search tests
 * rely on indexing happening in the background, and they observe it only through Search results or
 * through the index's commit files changing. Comment saving is also checked through the
 * NewCommentsAdded messages published on the shared event aggregator.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Caliburn.Micro;
using ITraveller.ApplicationLogic;
using ITraveller.Domain;
using ITraveller.Indexer;
using ITraveller.Utils.Exceptions;
using ITraveller.Windows.Messages;
using Xunit;

namespace ITraveller.Tests
{
    public class PhotoJobTests : JobTest
    {
        [Fact]
        public async Task ImportedPhotosAreListedByCategoryAfterReopening()
        {
            // Import returns the category it created, and its ID is used after the reopen to pick
            // the same category out of the reloaded list.
            var category = Import("Rome", NewPhoto("a.jpg"), NewPhoto("b.jpg"));
            Import("Paris", NewPhoto("c.jpg"));

            // After disposal, the services below have to load categories and photos back from
            // storage.
            Repository.Dispose();

            var categories = await new CategoryService().GetAllCategoriesAsync();
            // The expected order is the import order, Rome before Paris.
            Assert.Equal(new[] { "Rome", "Paris" }, categories.Select(c => c.CategoryName));
            var rome = categories.Single(c => c.ID == category.ID);
            var photos = await new PhotoService().GetPhotosByCategory(rome);
            Assert.Equal(new[] { "a.jpg", "b.jpg" }, photos.Select(p => p.ImageName));
            // Each loaded photo must point to the very category instance that was passed in, not
            // to a separate copy of it.
            Assert.Same(rome, photos[0].Category);
        }

        [Fact]
        public async Task SearchFindsPhotosByTitleDescriptionFileNameAndCategory()
        {
            var photo = NewPhoto("IMG_0042.jpg", "Colosseum by night", "ancient arena");
            var other = NewPhoto("other.jpg", "Fountain");
            // Ids that share groups, which an index must not take for the same photo.
            photo.ImageID = Guid.Parse("aaaaaaaa-1111-4111-8111-" + Guid.NewGuid().ToString("N").Substring(0, 12));
            other.ImageID = Guid.Parse("bbbbbbbb-1111-4111-8111-" + Guid.NewGuid().ToString("N").Substring(0, 12));
            Import("Rome", photo, other);

            // The semicolon separates terms, and one unmatched term does not stop another from
            // matching, so "COLOSS" alone finds "Colosseum by night" regardless of case and by
            // prefix.
            Assert.Single(await Search("zebra;COLOSS", 1));
            Assert.Single(await Search("arena", 1));
            // "0042" matches only through the file name IMG_0042.jpg.
            Assert.Single(await Search("0042", 1));
            // Both photos are in the Rome category, so the category name returns two hits.
            Assert.Equal(2, (await Search("rome", 2)).Count);
            Assert.Empty(await Search("zebra", 0));
            // A blank term after the semicolon must not match every photo.
            Assert.Empty(await Search("zebra; ", 0));

            // Indexing the photo again replaces its document.
            photo.Title = "Colosseum at dawn";
            IndexQueue.Add(photo);
            Assert.Single(await Search("dawn", 1));
            // A single hit for "0042" shows that the old document was replaced rather than kept
            // alongside the new one.
            var hits = await Search("0042", 1);
            // The hit must be the re-indexed photo itself, not the other photo whose ID shares
            // groups with it.
            Assert.Equal(photo.ImageID, Assert.Single(hits).ImageID);
            // Replacing one photo's document leaves the other photo searchable.
            Assert.Single(await Search("fountain", 1));
        }

        [Fact]
        public void RemovingAQueuedPhotoNeedsForceAndClearsBothQueues()
        {
            var photo = NewPhoto("a.jpg");
            var uploaded = NewPhoto("c.jpg");
            // All three photos share the category that the final step removes.
            var category = Import("Rome", photo, NewPhoto("b.jpg"), uploaded);
            var flickrSet = new FlickrSet { FlickrSetId = "set-1", FlickrSetTitle = "Alps" };
            var album = new FacebookAlbum { Id = "100", AlbumName = "Trip" };
            Repository.Add(flickrSet);
            Repository.Add(album);
            // The photo is queued for a Flickr set and a Facebook album without being uploaded,
            // and those pending entries are what block a plain removal.
            Repository.Add(new FlickrPhoto { FlickredPhoto = photo, FlickrSetId = flickrSet.FlickrSetId });
            Repository.Add(new FacebookPhoto { Id = photo.ImageID, FacebookedPhoto = photo, AlbumId = album.Id });
            // This entry has a Flickr ID and is marked uploaded, so the photo counts as published
            // rather than queued.
            Repository.Add(new FlickrPhoto { FlickredPhoto = uploaded, FlickrPhotoId = "900", IsUploadedToFlickr = true });
            var service = new PhotoService();

            // Without force, removal throws, and the message names both the set and the album by
            // title.
            var error = Assert.Throws<PhotoQueueRemovalException>(() => service.RemovePhoto(photo, false));
            Assert.Contains("Flickr Set 'Alps' and Facebook Album 'Trip'", error.Message);
            // The failed removal deletes nothing, so all three photos remain.
            Assert.Equal(3, Repository.GetAll<Photo>().Count);

            // With force, the photo is removed together with its Facebook queue entry.
            service.RemovePhoto(photo, true);
            Assert.Empty(Repository.GetAll<FacebookPhoto>());
            Assert.Equal(new[] { "b.jpg", "c.jpg" }, Repository.GetAll<Photo>().Select(p => p.ImageName));

            // An uploaded photo is not queued; its Flickr record stays, without its photo once reopened.
            service.RemovePhoto(uploaded, false);
            // Removing an already removed photo again, this time with force, does not throw.
            service.RemovePhoto(uploaded, true);
            Repository.Dispose();
            service.RemovePhoto(Repository.Single<Photo>(p => p.ImageName == "b.jpg"), false);
            // The only Flickr record left is the uploaded one, so the queued record for the first
            // photo was cleared by the forced removal.
            Assert.True(Assert.Single(Repository.GetAll<FlickrPhoto>()).IsUploadedToFlickr);

            // Removing the category also removes the photo that is still in it.
            new CategoryService().RemoveCategory(category);
            Assert.Empty(Repository.GetAll<LocalCategory>());
            Assert.Empty(Repository.GetAll<Photo>());
        }

        [Fact]
        public async Task NewCommentsAreSavedOnceCountedAndAnnounced()
        {
            var photo = NewPhoto("a.jpg");
            var other = NewPhoto("b.jpg");
            Import("Rome", photo, other);
            // Comments are matched to photos by provider photo ID: "900" belongs to the first
            // photo on Flickr and "200" to the second on Facebook.
            Repository.Add(new FlickrPhoto { FlickredPhoto = photo, FlickrPhotoId = "900", IsUploadedToFlickr = true });
            Repository.Add(new FacebookPhoto { Id = other.ImageID, FacebookedPhoto = other, FacebookObject_Id = "200", IsUploaded = true });
            var recorder = new Recorder();
            EventAggregatorContainer.EventAggregator.Subscribe(recorder);
            var service = new UserCommentService();

            service.SaveUserComments(new List<UserPhotoComment> { Comment(CommentOrgin.Flickr, "900", "Lovely"), Comment(CommentOrgin.Facebook, "200", "Great") });
            // The second batch repeats "Lovely", which is already saved, and adds a comment for
            // "404", an ID that belongs to no photo.
            service.SaveUserComments(new List<UserPhotoComment> { Comment(CommentOrgin.Flickr, "900", "Lovely"), Comment(CommentOrgin.Flickr, "404", "Lost") });

            // Only "Lovely" and "Great" are stored, so neither the duplicate nor the unmatched
            // comment is saved.
            Assert.Equal(2, Repository.GetAll<UserPhotoComment>().Count);
            Assert.Equal(1, photo.CommentCount);
            // Exactly one message was published, for the first batch's two comments, so the second
            // batch announced nothing.
            Assert.Equal(2, Assert.Single(recorder.Messages).GetNewComments().Count);
            var comments = await service.GetAllPhotoComments(photo);
            Assert.Equal("Lovely", Assert.Single(comments).Comment);

            // A later batch adds to the photo's count.
            service.SaveUserComments(new List<UserPhotoComment> { Comment(CommentOrgin.Flickr, "900", "Still lovely") });
            // A new comment raises the photo's count from 1 to 2.
            Assert.Equal(2, photo.CommentCount);
        }

        [Fact]
        public async Task APhotoQueuedWhileTheIndexWorkerStopsIsIndexed()
        {
            var photo = NewPhoto("a.jpg");
            Import("Rome", photo);
            // Waiting for the first hit makes sure the index exists before the rounds start.
            await Search("rome", 1);
            // Each photo is queued just after the worker has committed, while it may be closing.
            for (int i = 0; i < 30; i++)
            {
                var commit = Commit();
                IndexQueue.Add(photo);
                var watch = Stopwatch.StartNew();
                // Spins until the set of commit files changes, which shows the re-queued photo was
                // committed, and fails any round that takes 3 seconds or longer.
                while (Commit() == commit)
                {
                    Assert.True(watch.ElapsedMilliseconds < 3000, "The photo queued in round " + i + " was not indexed.");
                }
            }
        }

        /// <summary>The index's commit files, which change with every commit.</summary>
        private static string Commit()
        {
            // The file names are joined in the order Directory.GetFiles returns them, so any
            // added, removed or renamed segments file changes the string. The path is relative to
            // the current directory.
            return string.Join(",", Directory.GetFiles("SearchIndex", "segments_*"));
        }

        private static UserPhotoComment Comment(CommentOrgin origin, string providerPhotoId, string text)
        {
            // Only the origin, provider ID and text vary between comments, so duplicates are
            // decided by those values.
            return new UserPhotoComment { CommentOrgin = origin, ProviderPhotoId = providerPhotoId, Comment = text, CommentedUserName = "ann", DateAdded = "1/12/2026" };
        }

        /// <summary>
        /// Collects every NewCommentsAdded message it receives once it is subscribed to the event
        /// aggregator.
        /// </summary>
        private class Recorder : IHandle<NewCommentsAdded>
        {
            public readonly List<NewCommentsAdded> Messages = new List<NewCommentsAdded>();

            public void Handle(NewCommentsAdded message)
            {
                Messages.Add(message);
            }
        }
    }
}
