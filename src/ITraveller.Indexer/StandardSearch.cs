using System;
using System.Collections.Generic;
using Lucene.Net.Analysis.Standard;
using Lucene.Net.Index;
using Lucene.Net.Search;
using Lucene.Net.Store;

namespace ITraveller.Indexer
{
    /// <summary>
    /// Standard search class
    /// </summary>
    public class StandardSearch : SearchBase
    {
        /// <summary>
        /// Executes the search.
        /// This uses base properties as input for search
        /// </summary>
        /// <returns></returns>
        public override List<string> ExecuteSearch()
        {
            // IsValidSearch throws on missing input, so this null return is reached only if an
            // override returns false.
            if (!IsValidSearch())
            {
                return null;
            }
            var qp = new SearchQueryParser();
            // The search always uses the semicolon wildcard query over Body; DefaultField is
            // ignored here.
            var query = qp.GetWildCardQuery(BooleanCondition);
            IndexSearcher searcher = null;
            try
            {
                // A new searcher is opened on each call, so each search sees the index as
                // committed at that moment.
                searcher = new IndexSearcher(DirectoryReader.Open(FSDirectory.Open(IndexLocation)));
                TopDocs hits = searcher.Search(query, int.MaxValue);

                return GetSearchResult(hits, searcher);
            }
            catch (Exception ex)
            {
                // Rethrowing with "throw ex" resets the exception stack trace to this line.
                throw ex;
            }
            finally
            {
                // Closing in finally releases the index files even when the search throws.
                if (searcher != null) searcher.IndexReader.Dispose();
            }
        }

        /// <summary>
        /// Executes the search.
        /// </summary>
        /// <param name="booleanCondition">The boolean condition.</param>
        /// <returns></returns>
        public override List<string> ExecuteSearch(string booleanCondition)
        {
            // Stores the argument on the instance, so later parameterless calls reuse it.
            BooleanCondition = booleanCondition;
            return ExecuteSearch();
        }

        /// <summary>
        /// Executes the search.
        /// </summary>
        /// <param name="booleanCondition">The boolean condition.</param>
        /// <param name="indexLocation">The index location.</param>
        /// <returns></returns>
        public override List<string> ExecuteSearch(string booleanCondition, string indexLocation)
        {
            // IndexLocation is overwritten too, so the instance keeps the last location used.
            BooleanCondition = booleanCondition;
            IndexLocation = indexLocation;
            return ExecuteSearch();
        }

        /// <summary>
        /// Executes the search.
        /// </summary>
        /// <param name="booleanCondition">The boolean condition.</param>
        /// <param name="indexLocation">The index location.</param>
        /// <param name="fieldValueInSearchResult"></param>
        /// <returns></returns>
        public override List<string> ExecuteSearch(string booleanCondition, string indexLocation, List<string> fieldValueInSearchResult)
        {
            BooleanCondition = booleanCondition;
            IndexLocation = indexLocation;
            FieldValueInSearchResult = fieldValueInSearchResult;
            return ExecuteSearch();
        }
    }
}
