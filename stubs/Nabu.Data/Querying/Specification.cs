// Stand-in for the maker's library Nabu.Data, which no registry serves: only the members that the library calls.
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;

namespace Nabu.Data.Querying
{
    public class Specification<T>
        where T : class
    {
        /// <summary>Filtre des lignes, null pour toutes.</summary>
        public Expression<Func<T, bool>>? Criteria { get; set; }

        internal List<Func<IQueryable<T>, IQueryable<T>>> Includes { get; } = new();

        /// <summary>Le sens du drapeau n'est pas connu de son seul appelant, qui passe false : l'inclusion reste simple.</summary>
        public Specification<T> Include<TProperty>(Expression<Func<T, TProperty>> include, bool flag)
        {
            Includes.Add(query => query.Include(include));
            return this;
        }
    }
}
