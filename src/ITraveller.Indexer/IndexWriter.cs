using System;
using System.IO;
using Lucene.Net.Documents;
using Lucene.Net.Store;
using Lucene.Net.Index;
using Lucene.Net.Util;
using Lucene.Net.Search;
using Lucene.Net.Analysis.Standard;

namespace ITraveller.Indexer
{
    /// <summary>
    /// Wraps a single Lucene IndexWriter; this shares the Lucene class name, hence the fully
    /// qualified field type.
    /// </summary>
    internal class IndexWriter : IDisposable
    {
        private string _indexPath = string.Empty;
        private bool _isCreateNew = false;
        private Lucene.Net.Store.Directory _directory = null;
        private Lucene.Net.Analysis.Analyzer _analyzer = null;
        private Lucene.Net.Index.IndexWriter _indexWriter = null;

        /// <summary>
        /// Gets or sets a value indicating whether this instance is index modification in progress.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is index modification in progress; otherwise, <c>false</c>.
        /// </value>
        internal bool IsIndexModificationInProgress { get; set; }

        internal string IndexFilePath
        {
            get
            {
                return _indexPath;
            }
            set
            {
                _indexPath = value;
            }
        }

        internal bool IsCreateNewIndex
        {
            get { return _isCreateNew; }
            set { _isCreateNew = value; }
        }

        /// <summary>
        /// Opens the program's index folder, which IndexQueue and SearchPhoto use as well.
        /// </summary>
        public IndexWriter() : this("./SearchIndex")
        {
        }

        /// <summary>
        /// Creates a new index only when the folder is absent; otherwise opens and appends to the
        /// existing one.
        /// </summary>
        public IndexWriter(string indexPath)
        {
            if (!System.IO.Directory.Exists(indexPath))
            {
                this._isCreateNew = true;
            }
            else
            {
                this._isCreateNew = false;
            }
            _indexPath = indexPath;
            Initialize();
        }

        private void Initialize()
        {
            // Closes any previous writer before reopening so two writers never hold the index lock
            // at once.
            if (_indexWriter != null)
            {
                Dispose();
            }
            this._directory = FSDirectory.Open(_indexPath);
            this._analyzer = new StandardAnalyzer(LuceneVersion.LUCENE_30);
            // Segments larger than 100 documents are not merged further.
            this._indexWriter = new Lucene.Net.Index.IndexWriter(_directory, new IndexWriterConfig(LuceneVersion.LUCENE_30, _analyzer)
            {
                OpenMode = this._isCreateNew ? OpenMode.CREATE : OpenMode.APPEND,
                MergePolicy = new LogByteSizeMergePolicy { MaxMergeDocs = 100 }
            });
            // A new index is written at once, so a search while it fills finds an empty index.
            if (this._isCreateNew) this._indexWriter.Commit();
        }

        internal void WriteToIndex(Document document)
        {
            this._indexWriter.AddDocument(document);
        }

        /// <summary>
        /// The condition uses Lucene query syntax, e.g. "ImageId:42"; pending deletes take effect
        /// at the next flush or close.
        /// </summary>
        internal void DeleteFromIndex(string booleanCondition)
        {
            var parser = new SearchQueryParser();
            var query = parser.GetQuery(booleanCondition);
            this._indexWriter.DeleteDocuments(query);
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            // Calling Dispose twice throws, since the writer field is null after the first call.
            this._analyzer.Dispose();
            this._indexWriter.Dispose();
            this._directory.Dispose();
            this._indexWriter = null;
        }
    }
}
