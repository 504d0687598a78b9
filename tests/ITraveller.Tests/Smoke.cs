using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ITraveller.ApplicationLogic;
using ITraveller.Domain;
using ITraveller.Persistance;
using Xunit;

namespace ITraveller.Tests
{
    public class Smoke
    {
        [Fact]
        public void Run()
        {
            var dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            Directory.SetCurrentDirectory(dir);
            var cat = new LocalCategory { CategoryName = "Rome" };
            new CategoryService().CreateCategory(cat);
            var p = new Photo { ImageName = "a.jpg", ImagePath = Path.Combine(dir, "a.jpg"), Title = "colosseum at night" };
            File.WriteAllBytes(p.ImagePath, new byte[] { 1, 2 });
            new PhotoService().SavePhotos(new List<Photo> { p }, cat);
            GenericRepository.GetRepositoryInstance().Dispose();
            var cats = new CategoryService().GetAllCategoriesAsync().Result;
            Assert.Single(cats);
            Assert.Equal(cat.ID, cats[0].ID);
            var photos = new PhotoService().GetPhotosByCategory(cats[0]).Result;
            Assert.Single(photos);
            for (int i = 0; i < 50; i++) { var r = new SearchPhotoService().SearchForPhotoWithoutAsync("colos"); if (r.Count > 0) return; System.Threading.Thread.Sleep(100); }
            Assert.Fail(File.ReadAllText("ITravellerData.data"));
        }
    }
}
