/*
 * Holds the listed rows of one entity type, one entry per row.
 */
namespace com.evrivo.lib.parametrages.Commons.DataObjects
{
    public class ParameterEntitiesData<T>
    {
        public List<ParameterEntityData<T>> Datas { get; set; } = new();
    }
}
