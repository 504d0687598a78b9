using Lucene.Net.Documents;
using Lucene.Net.Search;

namespace ITraveller.Indexer
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Base class for searches over the index.
    /// </summary>
    public abstract class SearchBase
    {
        /// <summary>
        /// Gets or sets the index location.
        /// </summary>
        /// <value>The index location.</value>
        public string IndexLocation { get; set; }

        /// <summary>
        /// Gets or sets the boolean condition.
        /// </summary>
        /// <value>The boolean condition.</value>
        public string BooleanCondition { get; set; }

        /// <summary>
        /// Gets or sets the default field.
        /// </summary>
        /// <value>The default field.</value>
        public string DefaultField { get; set; }

        /// <summary>
        /// Gets or sets the field value in search result.
        /// </summary>
        /// <value>The field value in search result.</value>
        public List<string> FieldValueInSearchResult { get; set; }

        /// <summary>
        /// Executes the search.
        /// This uses properties as required input for performing search
        /// </summary>
        /// <returns></returns>
        public abstract List<string> ExecuteSearch();

        /// <summary>
        /// Executes the search.
        /// </summary>
        /// <param name="booleanCondition">The boolean condition.</param>
        /// <returns></returns>
        public virtual List<string> ExecuteSearch(string booleanCondition)
        {
            // Returns null here; only subclasses that override this overload perform a search.
            return null;
        }

        /// <summary>
        /// Executes the search.
        /// </summary>
        /// <param name="booleanCondition">The boolean condition.</param>
        /// <param name="indexLocation">The index location.</param>
        /// <returns></returns>
        public virtual List<string> ExecuteSearch(string booleanCondition, string indexLocation)
        {
            return null;
        }

        /// <summary>
        /// Executes the search.
        /// </summary>
        /// <param name="booleanCondition">The boolean condition.</param>
        /// <param name="indexLocation">The index location.</param>
        /// <param name="fieldValueInSearchResult"></param>
        /// <returns></returns>
        public virtual List<string> ExecuteSearch(string booleanCondition, string indexLocation, List<string> fieldValueInSearchResult)
        {
            return null;
        }

        /// <summary>
        /// Gets the search result.
        /// </summary>
        /// <param name="hits">The hits.</param>
        /// <param name="searcher">The searcher that found them.</param>
        /// <returns></returns>
        protected List<string> GetSearchResult(TopDocs hits, IndexSearcher searcher)
        {
            // Collects only the ImageId stored field of each hit, in hit order;
            // FieldValueInSearchResult is not consulted.
            List<string> strings = new List<string>();

            // The search asks for as many hits as the index holds, so every matching document is
            // loaded; an empty result gives an empty list, never null.
            for (int i = 0; i < hits.ScoreDocs.Length; i++)
            {
                Document document = searcher.Doc(hits.ScoreDocs[i].Doc);
                // Document.Get returns null if a document lacks a stored ImageId, and that null is
                // added to the list.
                strings.Add(document.Get("ImageId"));
            }

            return strings;
        }

        /// <summary>
        /// Determines whether [is valid search].
        /// </summary>
        /// <returns>
        /// 	<c>true</c> if [is valid search]; otherwise, <c>false</c>.
        /// </returns>
        public virtual bool IsValidSearch()
        {
            // Throws rather than returning false, so callers checking the result never see false
            // from this implementation.
            if (string.IsNullOrEmpty(this.IndexLocation))
            {
                throw new NullReferenceException("Index Location should not be empty");
            }
            // An empty condition is rejected here because an empty query would match nothing.
            if (string.IsNullOrEmpty(this.BooleanCondition))
            {
                throw new NullReferenceException("Boolean condition should not be empty");
            }
            return true;
        }
    }
}
