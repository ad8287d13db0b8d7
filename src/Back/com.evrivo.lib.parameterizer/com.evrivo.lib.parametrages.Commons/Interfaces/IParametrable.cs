/*
 * A marker for the entities the service handles; all it adds is IEntity's string Id.
 */
using Nabu.Data.Models;

namespace com.evrivo.lib.parametrages.Commons.Interfaces
{
    public interface IParametrable : IEntity
    {
    }
}
