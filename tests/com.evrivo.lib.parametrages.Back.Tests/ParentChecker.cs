/*
 * Refuses deletion of any parent id that a child still references, found with one query over the
 * Child set; the tests rely on it to block p1.
 */
using com.evrivo.lib.parametrages.Commons.DataChecker;
using Microsoft.EntityFrameworkCore;

namespace com.evrivo.lib.parametrages.Back.Tests
{
    /// <summary>Un parent qui a encore un enfant ne peut pas être supprimé.</summary>
    public class ParentChecker : IDataChecker<Parent>
    {
        private readonly DbContext _context;

        public ParentChecker(DbContext context)
        {
            _context = context;
        }

        public Task<List<string>> GetNonDeletable(List<string>? ids)
        {
            // With ids null, all referenced parent ids come back, each only once because of
            // Distinct.
            return _context.Set<Child>()
                .Where(c => c.ParentId != null && (ids == null || ids.Contains(c.ParentId)))
                .Select(c => c.ParentId!)
                .Distinct()
                .ToListAsync();
        }
    }
}
