// Stand-in for the maker's framework, which can't be had: the access to one entity type.
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace VallaLio.Seed.NLayer.Data
{
    /// <summary>
    /// Reads and tracks the entities of one type.
    /// </summary>
    public interface IDataView<T, TKey> where T : class
    {
        T Get(TKey id);

        IEnumerable<T> Query(Expression<Func<T, bool>> predicate);

        bool Exists(Expression<Func<T, bool>> predicate);

        T GetFirst(Expression<Func<T, bool>> predicate);

        int Count();

        void Add(T entity);

        void Modify(T entity);
    }
}
