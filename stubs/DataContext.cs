// Stand-in for the maker's framework, which can't be had: the data context, handing on to EF Core over SQLite.
using System.Collections.Generic;
using System.Linq;
using Microsoft.EntityFrameworkCore;

namespace VallaLio.Seed.NLayer.Data
{
    /// <summary>
    /// Base of a data context over a SQLite database, with lazy loading of the entities' navigations.
    /// The database and its tables are created when the context is constructed.
    /// </summary>
    public abstract class DataContext : DbContext, IDataContext, ISql
    {
        private readonly string connectionString;

        protected DataContext(string connectionString)
        {
            this.connectionString = connectionString;
            Database.EnsureCreated();
        }

        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            optionsBuilder.UseLazyLoadingProxies().UseSqlite(connectionString);
        }

        public IDataView<T, TKey> GetView<T, TKey>() where T : class
        {
            return new DataView<T, TKey>(Set<T>());
        }

        public void ApplyChanges()
        {
            SaveChanges();
        }

        public IEnumerable<T> ExecuteQuery<T>(string query) where T : class
        {
            return Set<T>().FromSqlRaw(query).ToList();
        }
    }
}
