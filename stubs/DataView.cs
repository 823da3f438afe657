// Stand-in for the maker's framework, which can't be had: the view of one entity type, over an EF Core set.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;

namespace VallaLio.Seed.NLayer.Data
{
    /// <summary>
    /// Reads and tracks the entities of one type. Predicates run over the stored rows in memory,
    /// because the provider can't translate every expression the callers write.
    /// </summary>
    public class DataView<T, TKey> : IDataView<T, TKey> where T : class
    {
        private readonly DbSet<T> set;

        public DataView(DbSet<T> set)
        {
            this.set = set;
        }

        public T Get(TKey id)
        {
            return set.Find(id);
        }

        public IEnumerable<T> Query(Expression<Func<T, bool>> predicate)
        {
            return set.ToList().Where(predicate.Compile());
        }

        public bool Exists(Expression<Func<T, bool>> predicate)
        {
            return Query(predicate).Any();
        }

        public T GetFirst(Expression<Func<T, bool>> predicate)
        {
            return Query(predicate).FirstOrDefault();
        }

        public int Count()
        {
            return set.Count();
        }

        public void Add(T entity)
        {
            set.Add(entity);
        }

        public void Modify(T entity)
        {
            set.Update(entity);
        }
    }
}
