/*
 * One row of data, with its deletability and the display values of its linked fields, keyed by
 * each field's display name.
 */
namespace com.evrivo.lib.parametrages.Commons.DataObjects
{
    public class ParameterEntityData<T>
    {
        public bool CanBeDeleted { get; set; }

        public T Data { get; set; } = default!;

        public Dictionary<string, string> ForeignData { get; set; } = new();
    }
}
