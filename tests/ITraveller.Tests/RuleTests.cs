/*
 * Tests small rules with no background work: repository lookups by predicate and by example
 * object, the Flickr sign-in check, the Flickr comment sync interval, Unix timestamp conversion,
 * and the property renderer's output format. Each test checks both the matching case and the
 * no-match or edge case of its rule.
 */
using System;
using System.Linq;
using ITraveller.Domain;
using ITraveller.InternetCommunicator;
using ITraveller.Utils;
using LORDEREL.ECommerce.Infrastructure.Utility.Logging;
using Xunit;

namespace ITraveller.Tests
{
    public class RuleTests : JobTest
    {
        [Fact]
        public void RepositoryLookupsOnAMatchAndOnNone()
        {
            Repository.Add(new FlickrConfig { UserName = "ann", UserID = "1" });
            Repository.Add(new FlickrConfig { UserName = "bob", UserID = "2" });
            Repository.Add(new FlickrConfig { UserName = "bob", UserID = "3" });

            Assert.Equal("1", Repository.Single<FlickrConfig>(c => c.UserName == "ann").UserID);
            // Single throws both when two entries match and when none match.
            Assert.Throws<InvalidOperationException>(() => Repository.Single<FlickrConfig>(c => c.UserName == "bob"));
            Assert.Throws<InvalidOperationException>(() => Repository.Single<FlickrConfig>(c => c.UserName == "eve"));
            // With a predicate, First returns null when nothing matches.
            Assert.Null(Repository.First<FlickrConfig>(c => c.UserName == "eve"));
            // With an example object, only its set properties are compared, and the first of the
            // two "bob" entries is returned in insertion order.
            Assert.Equal("2", Repository.First(new FlickrConfig { UserName = "bob" }).UserID);
            // Unlike the predicate overload, First with an example object throws when nothing
            // matches.
            Assert.Throws<InvalidOperationException>(() => Repository.First(new FlickrConfig { UserName = "eve" }));
            Assert.Equal(new[] { "2", "3" }, Repository.GetAll(new FlickrConfig { UserName = "bob" }).Select(c => c.UserID));
            // Setting two properties on the example narrows the match to entries that have both
            // values.
            Assert.Equal("3", Repository.GetAll(new FlickrConfig { UserName = "bob", UserID = "3" }).Single().UserID);
        }

        [Fact]
        public void FlickrSignInNeedsBothTokenAndFrob()
        {
            var communicator = new FlickrCommunicator();
            Assert.False(communicator.IsFlickrAuthenticated(new FlickrConfig { AuthToken = "t" }));
            Assert.False(communicator.IsFlickrAuthenticated(new FlickrConfig { Frob = "f" }));
            // Authentication needs both the token and the frob to be set.
            Assert.True(communicator.IsFlickrAuthenticated(new FlickrConfig { AuthToken = "t", Frob = "f" }));
        }

        [Fact]
        public void FlickrCommentsAreNotFetchedWithinAnHourOfTheLastSync()
        {
            // The token is unknown to the stand-in, so any call to the service would throw.
            var config = new FlickrConfig { AuthToken = "unknown", LastSynced = DateTime.Now.AddMinutes(-40).ToString() };
            // The last sync was 40 minutes ago, which is within the hour, so an empty result comes
            // back without the service being contacted.
            Assert.Empty(new FlickrCommunicator().GetFlickrComments(config));
        }

        [Fact]
        public void UnixTimestampsCountSecondsFrom1970()
        {
            // 86400 seconds is one day, which gives 2 January 1970.
            Assert.Equal(new DateTime(1970, 1, 2), Converters.ConvertFromUnixTimestamp(86400));
            // Negative and fractional seconds are both kept: -1.5 gives 1.5 seconds before the
            // epoch, down to the 500 milliseconds.
            Assert.Equal(new DateTime(1969, 12, 31, 23, 59, 58, 500), Converters.ConvertFromUnixTimestamp(-1.5));
        }

        [Fact]
        public void RendererWritesOneLinePerProperty()
        {
            var text = ReflectionObjectRenderer.DisplayObjectProperties(new FlickrConfig { UserName = "ann" });
            Assert.Contains("UserName: ann" + Environment.NewLine, text);
            // Unset properties are written as the word null.
            Assert.Contains("AuthToken: null" + Environment.NewLine, text);
            // Seven non-empty lines means one line for each rendered property of FlickrConfig.
            Assert.Equal(7, text.Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries).Length);
        }
    }
}
