// Stand-in for the maker's library Nabu.Data, which no registry serves: works over the DbContext that the caller registers.
using Microsoft.EntityFrameworkCore;
using Nabu.Data.Models;
using Nabu.Data.Querying;

namespace Nabu.Data
{
    public class Dao : IDao
    {
        private readonly DbContext _context;

        public Dao(DbContext context)
        {
            _context = context;
        }

        private IQueryable<T> Query<T>(Specification<T> specification)
            where T : class, IEntity
        {
            IQueryable<T> query = _context.Set<T>();
            foreach (var include in specification.Includes)
            {
                query = include(query);
            }
            return specification.Criteria == null ? query : query.Where(specification.Criteria);
        }

        public Task<List<T>> ListAsync<T>(Specification<T> specification)
            where T : class, IEntity
        {
            return Query(specification).ToListAsync();
        }

        public Task<T?> FirstOrDefaultAsync<T>(Specification<T> specification)
            where T : class, IEntity
        {
            return Query(specification).FirstOrDefaultAsync();
        }

        public async Task AddAsync<T>(T entity)
            where T : class, IEntity
        {
            await _context.Set<T>().AddAsync(entity);
            await _context.SaveChangesAsync();
        }

        public async Task UpdateAsync<T>(T entity)
            where T : class, IEntity
        {
            _context.Set<T>().Update(entity);
            await _context.SaveChangesAsync();
        }

        public async Task DeleteAsync<T>(string id)
            where T : class, IEntity
        {
            _context.Set<T>().Remove(await _context.Set<T>().FirstAsync(e => e.Id == id));
            await _context.SaveChangesAsync();
        }
    }
}
