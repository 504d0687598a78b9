using System;
using System.Collections.Generic;
using System.Linq;
using Db4objects.Db4o;

namespace ITraveller.Persistance
{
    public interface IRepository : IDisposable
    {
        /// <summary>
        /// Optional: any member opens the file on first use.
        /// </summary>
        void CreateContext();

        IList<TEntity> GetAll<TEntity>() where TEntity : class;

        /// <summary>
        /// Returns all Query-by-Example objects from database, returns object that equals entity, touples with null values are ignored.
        /// </summary>
        IList<TEntity> GetAll<TEntity>(TEntity entity) where TEntity : class;

        /// <summary>
        /// Filtering runs in memory over all stored objects of the type.
        /// </summary>
        IList<TEntity> Find<TEntity>(Func<TEntity, Boolean> criteria) where TEntity : class;
        /// <summary>
        /// Throws unless exactly one object matches.
        /// </summary>
        TEntity Single<TEntity>(Func<TEntity, Boolean> criteria) where TEntity : class;
        /// <summary>
        /// Returns null when no object matches.
        /// </summary>
        TEntity First<TEntity>(Func<TEntity, Boolean> criteria) where TEntity : class;

        /// <summary>
        /// Returns first Query-by-Example object from database, returns object that equals criteria, touples with null values are ignored.
        /// </summary>
        TEntity First<TEntity>(TEntity criteria) where TEntity : class;

        void Add<TEntity>(TEntity entity) where TEntity : class;
        /// <summary>
        /// Each entity is stored separately, in list order.
        /// </summary>
        void Add<TEntity>(List<TEntity> entities) where TEntity : class;

        void Delete<TEntity>(TEntity entity) where TEntity : class;
        void Delete<TEntity>(List<TEntity> entites) where TEntity : class;

        /// <summary>
        /// Only objects already known to the container are updated; others are stored as new.
        /// </summary>
        void Update<TEntity>(TEntity entity) where TEntity : class;
    }
}
