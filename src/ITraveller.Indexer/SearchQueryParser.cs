using System;
using Lucene.Net.Analysis.Standard;
using Lucene.Net.QueryParsers.Classic;
using Lucene.Net.Search;
using Lucene.Net.Index;
using Lucene.Net.Util;

namespace ITraveller.Indexer
{
    /// <summary>
    /// Standard search query parser
    /// </summary>
    public class SearchQueryParser
    {
        /// <summary>
        /// Get Query.
        /// This uses default standard analyzer for getting query generation
        /// </summary>
        /// <param name="booleanCondition"></param>
        /// <param name="defaultField"></param>
        /// <returns></returns>
        public Query GetQuery(string booleanCondition, string defaultField)
        {
            // StandardAnalyzer lowercases and tokenizes, so "ImageId:42" parses to a term query on
            // the analyzed ImageId field.
            var analyzer = new StandardAnalyzer(LuceneVersion.LUCENE_30);
            var queryParser = new QueryParser(LuceneVersion.LUCENE_30, defaultField, analyzer);
            // Throws ParseException on malformed input; an empty defaultField means unqualified
            // terms target an empty field name.
            return queryParser.Parse(booleanCondition);
        }
        /// <summary>
        /// Returns a booleanQuery , where each item in the ';' delimited search string
        /// will form the condtion of a separate wildcard query
        /// </summary>
        /// <param name="searchString">The search string</param>
        /// <returns></returns>
        public Query GetWildCardQuery(string searchString)
        {
            // Lowercased because wildcard terms skip the analyzer while Body is stored lowercased
            // at index time.
            searchString = searchString.ToLower();
            string[] separator = { ";" };
            // Segments are trimmed and empty ones dropped, so "paris;; rome; " yields two terms;
            // all-separator input gives a query with no clauses.
            var searchItems = searchString.Split(separator, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
            var booleanQuery = new BooleanQuery();
            //loop start
            for (int i = 0; i < searchItems.Length; i++)
            {
                // Each item becomes "*item*", so "par" matches "paris"; the leading wildcard scans
                // the whole term list of Body.
                Query q = new WildcardQuery(new Term("Body", "*" + searchItems[i].Trim() + "*"));
                // SHOULD clauses make the query an OR: a photo matches if any term matches.
                booleanQuery.Add(q, Occur.SHOULD);
            }
            return booleanQuery;
        }
        /// <summary>
        /// Get Query.
        /// This uses default standard analyzer for getting query generation
        /// </summary>
        /// <param name="booleanCondition"></param>
        /// <returns></returns>
        public Query GetQuery(string booleanCondition)
        {
            return GetQuery(booleanCondition, string.Empty);
        }
    }
}
