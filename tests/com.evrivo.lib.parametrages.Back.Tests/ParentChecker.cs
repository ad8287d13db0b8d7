using com.evrivo.lib.parametrages.Commons.DataChecker;
using Microsoft.EntityFrameworkCore;

namespace com.evrivo.lib.parametrages.Back.Tests
{
    /// <summary>A parent still used by a child may not be deleted.</summary>
    public class ParentChecker : IDataChecker<Parent>
    {
        private readonly DbContext _context;

        public ParentChecker(DbContext context)
        {
            _context = context;
        }

        public Task<List<string>> GetNonDeletable(List<string>? ids)
        {
            return _context.Set<Child>()
                .Where(c => c.ParentId != null && (ids == null || ids.Contains(c.ParentId)))
                .Select(c => c.ParentId!)
                .Distinct()
                .ToListAsync();
        }
    }
}
