using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ITraveller.ApplicationLogic;
using ITraveller.Domain;
using ITraveller.Persistance;
using ITraveller.Windows.Messages;
using Xunit;

// GenericRepository and IndexQueue are process-wide, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ITraveller.Tests
{
    /// <summary>
    /// The tests run in a fresh working directory, where the repository file, the search index and
    /// the stand-ins' folders are made. Each test starts with no repository file and no stand-in
    /// data; the index stays, since the index queue's worker may still be writing to it, and a
    /// search only returns photos that the repository holds.
    /// </summary>
    [Collection("Jobs")]
    public abstract class JobTest : IDisposable
    {
        static JobTest()
        {
            var workingDirectory = Path.Combine(Path.GetTempPath(), "itraveller-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(workingDirectory);
            Directory.SetCurrentDirectory(workingDirectory);
            // Created on a thread without a SynchronizationContext, so messages are handed on inline.
            Task.Run(() => EventAggregatorContainer.EventAggregator).Wait();
        }

        protected readonly string Folder;

        protected JobTest()
        {
            GenericRepository.GetRepositoryInstance().Dispose();
            File.Delete(GenericRepository.DBNAME);
            foreach (var standIn in new[] { "FlickrStandIn", "FacebookStandIn" })
            {
                if (Directory.Exists(standIn))
                {
                    Directory.Delete(standIn, true);
                }
            }
            Folder = Path.GetFullPath(Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
        }

        protected static IRepository Repository
        {
            get { return GenericRepository.GetRepositoryInstance(); }
        }

        public void Dispose()
        {
            GenericRepository.GetRepositoryInstance().Dispose();
        }

        protected Photo NewPhoto(string name, string title = null, string description = null)
        {
            var path = Path.Combine(Folder, name);
            File.WriteAllBytes(path, new byte[] { 0xFF, 0xD8, 0xFF, 0xD9 });
            return new Photo { ImageName = name, ImagePath = path, Title = title, Description = description };
        }

        /// <summary>Files the photos in a new category, as the category selector's Save does.</summary>
        protected static LocalCategory Import(string categoryName, params Photo[] photos)
        {
            var category = new LocalCategory { CategoryName = categoryName, ThumbNailFromPhoto = photos[0] };
            new CategoryService().CreateCategory(category);
            new PhotoService().SavePhotos(photos.ToList(), category);
            return category;
        }

        /// <summary>Searches until the index queue's worker has indexed what the test expects.</summary>
        protected static async Task<List<Photo>> Search(string text, int expected)
        {
            for (int i = 0; i < 100; i++)
            {
                try
                {
                    var found = await new SearchPhotoService().SearchForPhoto(text);
                    if (found.Count == expected)
                    {
                        return found;
                    }
                }
                catch (Exception)
                {
                    // The index may not exist yet.
                }
                await Task.Delay(100);
            }
            return await new SearchPhotoService().SearchForPhoto(text);
        }
    }
}
