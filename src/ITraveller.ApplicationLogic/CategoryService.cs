using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ITraveller.Domain;
using ITraveller.Indexer;
using ITraveller.Persistance;
using ITraveller.Utils.Logging;

namespace ITraveller.ApplicationLogic
{
    /// <summary>
    /// Category operations over the shared repository; each call takes the repository instance
    /// afresh rather than holding it.
    /// </summary>
    public class CategoryService
    {
        public CategoryService()
        {
        }

        /// <summary>
        /// Gets all the categories in the database
        /// </summary>
        public async Task<List<LocalCategory>> GetAllCategoriesAsync()
        {
            var repository = GenericRepository.GetRepositoryInstance();
            // The repository read runs on a task so the caller's thread is not blocked while the
            // list is built.
            return await Task.Factory.StartNew(() =>
            {
                return repository.GetAll<LocalCategory>().ToList();
            });


        }

        /// <summary>
        /// Inserts the category into database
        /// </summary>
        public void CreateCategory(LocalCategory category)
        {
            var repository = GenericRepository.GetRepositoryInstance();
            repository.Add(category);
        }

        /// <summary>
        /// updates category of respective id
        /// </summary>
        public void UpdateCategory(LocalCategory category)
        {
            var repository = GenericRepository.GetRepositoryInstance();
            // Single is used, so the category must already exist with this Id.
            var dbcategory = repository.Single<LocalCategory>(c => c.ID == category.ID);
            dbcategory.CategoryDescription = category.CategoryDescription;
            dbcategory.CategoryName = category.CategoryName;
            // Image data is cleared before the update so only the reference to the thumbnail photo
            // is stored.
            dbcategory.CategoryThumbNail = null;
            dbcategory.ThumbNailFromPhoto = category.ThumbNailFromPhoto;
            // A category may have no thumbnail photo.
            if (dbcategory.ThumbNailFromPhoto != null)
            {
                dbcategory.ThumbNailFromPhoto.ThumbnailImage = null;
                dbcategory.ThumbNailFromPhoto.PreviewImage = null;
            }

            repository.Update<LocalCategory>(dbcategory);
        }

        /// <summary>
        /// Removes the category, irrespective of the photos in the Category
        /// </summary>
        public void RemoveCategory(LocalCategory category)
        {
            var repository = GenericRepository.GetRepositoryInstance();
            // Photos are collected before the category is deleted, so their Category still
            // matches.
            var photos = repository.Find<Photo>(p => p.Category.ID == category.ID).ToList();
            category = repository.Single<LocalCategory>(c => c.ID == category.ID);
            repository.Delete(category);
            var photoService = new PhotoService();
            for (int i = 0; i < photos.Count; i++)
            {
                // Each photo of the category is removed through PhotoService as well, so deleting
                // a category also removes its photos.
                photoService.RemovePhoto(photos[i], true);
            }

        }
    }
}
