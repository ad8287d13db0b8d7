// Stand-in for the maker's library Nabu.Data, which no registry serves: only the members that the library calls.
using Nabu.Data.Models;
using Nabu.Data.Querying;

namespace Nabu.Data
{
    public interface IDao
    {
        Task<List<T>> ListAsync<T>(Specification<T> specification)
            where T : class, IEntity;

        Task<T?> FirstOrDefaultAsync<T>(Specification<T> specification)
            where T : class, IEntity;

        Task AddAsync<T>(T entity)
            where T : class, IEntity;

        Task UpdateAsync<T>(T entity)
            where T : class, IEntity;

        Task DeleteAsync<T>(string id)
            where T : class, IEntity;
    }
}
