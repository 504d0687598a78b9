/*
 * Runs a text search through the indexer's SearchPhoto, parses each hit as a Guid image id and
 * loads the matching photos through PhotoService.GetPhotosByImageIds. The two public methods do
 * the same work, one inside Task.Factory.StartNew and one on the caller's thread.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ITraveller.Domain;
using ITraveller.Utils.Logging;


#endregion

namespace ITraveller.ApplicationLogic
{
    public class SearchPhotoService
    {
        #region fields

        private ILogger m_logger;
        
        #endregion

        #region Constructor
        
   

        public SearchPhotoService()
        {
            m_logger = Logger.DefaultLogger;
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Searches for photo.
        /// </summary>
        /// <param name="dataToSearch">The data to search.</param>
        public Task<List<Photo>> SearchForPhoto(string dataToSearch)
        {
            return Task.Factory.StartNew(() =>
            {
                Indexer.SearchPhoto search = new Indexer.SearchPhoto();
                var result = search.Search(dataToSearch);

                var toSearch = new List<Guid>();
                foreach (var s in result)
                {
                    // Guid.Parse throws FormatException for a hit that is not a Guid; inside the
                    // task this faults the returned Task rather than throwing at the call.
                    Guid id = Guid.Parse(s);
                    toSearch.Add(id);
                }
                

                var pService = new PhotoService();
                // Hits with no stored photo are dropped, and the rest keep the order the search
                // returned them in.
                return pService.GetPhotosByImageIds(toSearch);

            });
            
        }

        

        /// <summary>
        /// Searches for photo.
        /// </summary>
        /// <param name="dataToSearch">The data to search.</param>
        public List<Photo> SearchForPhotoWithoutAsync(string dataToSearch)
        {
            Indexer.SearchPhoto search = new Indexer.SearchPhoto();
            var result = search.Search(dataToSearch);

            var toSearch = new List<Guid>();
            foreach (var s in result)
            {
                // This is the same parse as in the async version, but here a non-Guid hit throws
                // directly to the caller.
                Guid id = Guid.Parse(s);
                toSearch.Add(id);
            }


            var pService = new PhotoService();
            return pService.GetPhotosByImageIds(toSearch);

        }
        #endregion
    }
}
