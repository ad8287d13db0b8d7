// Stand-in for the maker's library Anum.Ioc, which no registry serves: the registrations that the library builds its providers from.
using Microsoft.Extensions.DependencyInjection;

namespace Anum.Ioc
{
    public class ServiceRegistry : ServiceCollection
    {
    }
}
