namespace ITraveller.Indexer
{
    using System.Collections.Generic;

    /// <summary>
    /// Search class
    /// </summary>
    public class SearchPhoto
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
        /// Search in index location using booleanCondition, defaultField
        /// </summary>
        /// <param name="booleanCondition">The boolean condition.</param>
        /// <param name="indexLocation">The index location.</param>
        /// <param name="defaultField">The default field.</param>
        /// <param name="fieldValueInSearchResult"></param>
        /// <returns></returns>
        public List<string> Search(string booleanCondition, string indexLocation, string defaultField, List<string> fieldValueInSearchResult)
        {
            // DefaultField and FieldValueInSearchResult are passed on but StandardSearch does not
            // read them.
            SearchBase search = new StandardSearch()
            {
                DefaultField = defaultField,
                BooleanCondition = booleanCondition,
                IndexLocation = indexLocation,
                FieldValueInSearchResult = fieldValueInSearchResult
            };
            return search.ExecuteSearch();
        }

        /// <summary>
        /// Search in index location using booleanCondition
        /// </summary>
        /// <param name="booleanCondition">The boolean condition.</param>
        /// <returns></returns>
        public List<string> Search(string booleanCondition)
        {
            // Relative path resolves against the process working directory, the same path the
            // indexing queue writes to.
            var indexLocation = "./SearchIndex";
            SearchBase search = new StandardSearch()
            {
                BooleanCondition = booleanCondition,
                IndexLocation = indexLocation
            };
            return search.ExecuteSearch();
        }

        /// <summary>
        /// Search by using class properties
        /// </summary>
        /// <returns></returns>
        public List<string> Search()
        {
            // Uses the current property values; a missing BooleanCondition or IndexLocation makes
            // IsValidSearch throw.
            return Search(this.BooleanCondition, this.IndexLocation, this.DefaultField, this.FieldValueInSearchResult);
        }
    }
}
