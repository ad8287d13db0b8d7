/*
 * The test EF Core context with Parent and Child sets, registered as the plain DbContext that Dao
 * and ParentChecker take.
 */
using Microsoft.EntityFrameworkCore;

namespace com.evrivo.lib.parametrages.Back.Tests
{
    public class TestContext : DbContext
    {
        public TestContext(DbContextOptions<TestContext> options) : base(options)
        {
        }

        public DbSet<Parent> Parents => Set<Parent>();

        public DbSet<Child> Children => Set<Child>();
    }
}
