/*
 * Tells the parameter service which countries cannot be deleted: any country id that a city still
 * references, found with one query over the City set of the registered DbContext.
 */
using com.evrivo.lib.parametrages.Commons.DataChecker;
using Microsoft.EntityFrameworkCore;

namespace com.evrivo.lib.parametrages.Back.Example
{
    /// <summary>Un pays qui a encore une ville ne peut pas être supprimé.</summary>
    public class CountryChecker : IDataChecker<Country>
    {
        private readonly DbContext _context;

        public CountryChecker(DbContext context)
        {
            _context = context;
        }

        public Task<List<string>> GetNonDeletable(List<string>? ids)
        {
            // With ids null, every referenced country id comes back. Distinct collapses repeats,
            // so two cities in fr give ["fr"].
            return _context.Set<City>()
                .Where(c => c.CountryId != null && (ids == null || ids.Contains(c.CountryId)))
                .Select(c => c.CountryId!)
                .Distinct()
                .ToListAsync();
        }
    }
}
