/*
 * The EF Core context for the example, with Country and City sets. Program registers it as the
 * plain DbContext that Dao and CountryChecker take.
 */
using Microsoft.EntityFrameworkCore;

namespace com.evrivo.lib.parametrages.Back.Example
{
    public class ExampleContext : DbContext
    {
        public ExampleContext(DbContextOptions<ExampleContext> options) : base(options)
        {
        }

        public DbSet<Country> Countries => Set<Country>();

        public DbSet<City> Cities => Set<City>();
    }
}
