// Stand-in for the maker's framework, which can't be had: plain SQL over the data context.
using System.Collections.Generic;

namespace VallaLio.Seed.NLayer.Data
{
    /// <summary>
    /// Runs SQL given by the caller.
    /// </summary>
    public interface ISql
    {
        IEnumerable<T> ExecuteQuery<T>(string query) where T : class;
    }
}
