// Stand-in for the maker's framework, which can't be had: the unit of work.
namespace VallaLio.Seed.NLayer.Data
{
    /// <summary>
    /// A unit of work that hands out one view per entity type and saves their changes together.
    /// </summary>
    public interface IDataContext
    {
        IDataView<T, TKey> GetView<T, TKey>() where T : class;

        void ApplyChanges();
    }
}
