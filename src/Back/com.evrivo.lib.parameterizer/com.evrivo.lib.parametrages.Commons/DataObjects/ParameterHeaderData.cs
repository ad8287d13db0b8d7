/*
 * The header for one entity type: whether it is addable and deletable, one entry per edited field,
 * and each child type name mapped to its foreign key.
 */
namespace com.evrivo.lib.parametrages.Commons.DataObjects
{
    public class ParameterHeaderData
    {
        public bool Addable { get; set; }

        public bool Deletable { get; set; }

        public List<ParameterEntityHeaderData> EntityHeaders { get; set; } = new();

        public Dictionary<string, string> ChildsData { get; set; } = new();
    }
}
