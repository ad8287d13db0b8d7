/*
 * A country entity that is marked as both addable and deletable. Name is required, Code is unique,
 * and CountryChecker decides which rows may be deleted.
 */
using com.evrivo.lib.parametrages.Commons.Attributes;
using com.evrivo.lib.parametrages.Commons.Interfaces;

namespace com.evrivo.lib.parametrages.Back.Example
{
    [ParameterAdd]
    [ParameterDelete]
    public class Country : IParametrable
    {
        public string Id { get; set; } = "";

        [ParameterEdit(DisplayName = "Nom")]
        [ParameterRequired]
        public string? Name { get; set; }

        [ParameterEdit(DisplayName = "Code")]
        [ParameterUnique]
        public string? Code { get; set; }
    }
}
