/*
 * Stores and retrieves objects of any class in one db4o file through a single shared repository
 * instance. The container is opened lazily, either by CreateContext or on first use through the
 * Context property, and every query, store and delete runs against that one open container.
 * Dispose closes it and clears the field, so a later call opens the file again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Db4objects.Db4o;

namespace ITraveller.Persistance
{
    public class GenericRepository : IRepository
    {
        public const String DBNAME = "ITravellerData.data";

        private static IRepository _singleRepoInstance = null;
        private IObjectContainer _context = null;

        private GenericRepository() { }

        /// <summary>
        /// The first call creates the instance, and every later call returns that same object.
        /// </summary>
        public static IRepository GetRepositoryInstance()
        {
            if (_singleRepoInstance == null)
                _singleRepoInstance = new GenericRepository();
            return _singleRepoInstance;
        }

        public void CreateContext()
        {
            if (_context == null)
                _context = Db4oFactory.OpenFile(DBNAME);
        }

        private IObjectContainer Context
        {
            get
            {
                if (_context == null)
                    _context = Db4oFactory.OpenFile(DBNAME);
                return _context;
            }
        }

        /// <summary>
        /// Returns every stored object of TEntity. Find, Single and First take a Func rather than
        /// an Expression, so their filters run in memory over this full list.
        /// </summary>
        private IList<TEntity> Query<TEntity>() where TEntity : class
        {
            return Context.Query<TEntity>();
        }

        #region IRepository

        public IList<TEntity> GetAll<TEntity>()  where TEntity : class
        {
            return Query<TEntity>().ToList();
        }

        public IList<TEntity> GetAll<TEntity>(TEntity entity) where TEntity : class
        {
            return Context.QueryByExample(entity).Cast<TEntity>().ToList();
        }

        public IList<TEntity> Find<TEntity>(Func<TEntity, bool> criteria) where TEntity : class
        {
            return Query<TEntity>().Where(criteria).ToList();
        }

        public TEntity Single<TEntity>(Func<TEntity, bool> criteria) where TEntity : class
        {
            // Throws when no object matches, and also when more than one does.
            return Query<TEntity>().Single(criteria);
        }

        public TEntity First<TEntity>(Func<TEntity, bool> criteria) where TEntity : class
        {
            // Returns null when nothing matches, unlike the example-based overload below.
            return Query<TEntity>().FirstOrDefault(criteria);
        }

        public TEntity First<TEntity>(TEntity criteria) where TEntity : class{
            // Throws when the example matches no stored object.
            return Context.QueryByExample(criteria).Cast<TEntity>().First();
        }

        public void Add<TEntity>(TEntity entity) where TEntity : class
        {
            Context.Store(entity);
        }

        public void Add<TEntity>(List<TEntity> entities) where TEntity : class
        {
            foreach (var entity in entities)
                Add(entity);
        }

        public void Delete<TEntity>(TEntity entity) where TEntity : class
        {
            Context.Delete(entity);
        }

        public void Delete<TEntity>(List<TEntity> entites) where TEntity : class
        {
            for (int i = 0; i < entites.Count; i++)
                Delete(entites[i]);
        }

        /// <summary>
        /// Same call as Add: db4o updates an object this container already knows and inserts one it
        /// does not.
        /// </summary>
        public void Update<TEntity>(TEntity entity) where TEntity : class
        {
            Context.Store(entity);
        }

        public void Dispose()
        {
            if (_context == null)
                return;
            _context.Close();
            _context.Dispose();
            // Clearing the field lets the Context property reopen the file on the next use.
            _context = null;
        }
        #endregion
    }
}
