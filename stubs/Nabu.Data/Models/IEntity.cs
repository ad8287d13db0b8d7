// Stand-in for the maker's library Nabu.Data, which no registry serves: only the members that the library calls.
namespace Nabu.Data.Models
{
    public interface IEntity
    {
        string Id { get; set; }
    }
}
