/*
 * Feeds photos to a single background worker that rewrites their entries in the ./SearchIndex
 * folder. Add enqueues under lock(_queue) and calls RestartThread, which starts a new worker only
 * after the last one has ended; the static constructor starts the first worker. The worker opens
 * one writer and drains the queue one photo at a time through _currentPhoto. It then closes the
 * writer, marks itself ended, and restarts itself if items arrived in the meantime.
 */
using System;
using System.Collections.Generic;
using ITraveller.Domain;
using ITraveller.Utils.Logging;
using System.Threading;
using System.IO;

namespace ITraveller.Indexer
{
    /// <summary>
    /// This class represents the data structure where the photo object is pushed into a list
    /// </summary>
    public class IndexQueue
    {

        #region Static Queue       
        /// <summary>
        /// This queue is shared by Add and the worker, and it is also the lock object that guards
        /// _terminate and the restart decision.
        /// </summary>
        private static Queue<Photo> _queue;
        private static ManualResetEvent _enqueuedEvent;
        private static Thread _workerThread;
        /// <summary>
        /// True once the worker has closed its writer and ended; read and set under lock(_queue).
        /// </summary>
        private static bool _terminate = false;
        private static Photo _currentPhoto;
        private static ILogger _logger;
        /// <summary>
        /// Initializes the <see cref="IndexQueue"/> class.
        /// </summary>
        static IndexQueue()
        {
            _queue = new Queue<Photo>();
            _logger = Logger.DefaultLogger;
            _enqueuedEvent = new ManualResetEvent(false);
            _workerThread = new Thread(WorkerThread);
            _workerThread.Start();
        }

        /// <summary>
        /// Does nothing while a worker is running, because that worker will reach any items added
        /// now. The check and the start happen under the lock, so two callers cannot start two
        /// workers.
        /// </summary>
        public static void RestartThread()
        {
            lock (_queue)
            {
                if (_terminate)
                {
                    // A leftover write.lock in the index folder is removed before a new worker
                    // opens its writer there.
                    DeleteIfWriteLockExist();
                    _terminate = false;
                    _workerThread = new Thread(WorkerThread);
                    _workerThread.Start();
                }
            }
        }


        private static void DeleteIfWriteLockExist()
        {
            try
            {
                string currentPath = "./SearchIndex";
                DirectoryInfo directory = new DirectoryInfo(currentPath);
                if (File.Exists(directory.FullName + "\\write.lock"))
                {
                    File.Delete(directory.FullName + "\\write.lock");
                }
            }
            catch (Exception ex)
            {
                _logger.LogInfo("unable to delete write.lock file");
                _logger.LogError(ex);
            }
        }
        /// <summary>
        /// Adds the specified photo.
        /// </summary>
        /// <param name="photo">The photo.</param>
        public static void Add(Photo photo)
        {
            try
            {
                if (_queue == null)
                {
                    _queue = new Queue<Photo>();
                }

                #region Enqueue
                lock (_queue)
                {
                    _queue.Enqueue(photo);
                    _enqueuedEvent.Set();
                }
                #endregion

                RestartThread();
            }
            catch (Exception ex)
            {
                _logger.LogInfo("Error while Adding to index Queue");
                _logger.LogError(ex);
            }
        }

        /// <summary>
        /// Each photo is enqueued under its own lock, so a running worker may take photos before
        /// the whole list is queued. A single restart check follows the loop.
        /// </summary>
        public static void Add(List<Photo> photos)
        {
            if (_queue == null)
            {
                _queue = new Queue<Photo>();
            }
            for (int i = 0; i < photos.Count; i++)
            {
                try
                {
                    lock (_queue)
                    {
                        _queue.Enqueue(photos[i]);
                        _enqueuedEvent.Set();
                    }
                }
                catch (Exception ex)
                {
                    _logger.LogInfo("Error while Adding to index Queue in loop");
                    _logger.LogError(ex);
                }
            }
            RestartThread();
        }

        /// <summary>
        /// Returns false on an empty queue, which ends the worker's loop; otherwise it hands the
        /// next photo over through _currentPhoto.
        /// </summary>
        private static bool Dequeue()
        {
            bool retVal = false;

            #region Dequeue
            lock (_queue)
            {
                if (_queue.Count > 0)
                {

                    _enqueuedEvent.Reset();
                    _currentPhoto = _queue.Dequeue();
                }
                else
                {
                    return false;
                }
                retVal = true;
            }
            return retVal;
            #endregion
        }
        /// <summary>
        /// Worker threads
        /// </summary>
        private static void WorkerThread()
        {
            string errorMessage = string.Empty;
            IndexWriter writer = null;
            try
            {
                // One writer serves the whole run and is disposed only when the queue is empty or
                // an error stops the run.
                writer = new IndexWriter("./SearchIndex");
                while (Dequeue())
                {
                    var indexData = new IndexData();
                    // Deleting by ImageId before adding keeps one document per photo when the same
                    // photo is queued again.
                    writer.DeleteFromIndex("ImageId:" + _currentPhoto.ImageID.ToString());
                    writer.WriteToIndex(indexData.GetIndexingData(_currentPhoto));
                }
            }
            catch (Exception ex)
            {
                // An exception ends the whole run. Any items still queued wait until the next Add
                // starts a new worker through RestartThread.
                errorMessage = ex.Message;
                _logger.LogInfo("Error while indexing data in worker thread");
                _logger.LogError(ex);
            }
            finally
            { 
                if(writer!=null) writer.Dispose(); 
            }
            lock (_queue)
            {
                _terminate = true;
                // An Add while the writer was closing found this worker still running, so its
                // items are picked up now, unless this run stopped on an error.
                if (_queue.Count > 0 && errorMessage == string.Empty)
                {
                    // A lock is re-entrant for the same thread, so calling RestartThread inside it
                    // is allowed. Since _terminate was just set, a new worker starts.
                    RestartThread();
                }
            }
        }
        #endregion
    }
}
