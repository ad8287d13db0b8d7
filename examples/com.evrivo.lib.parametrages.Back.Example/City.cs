/*
 * A city entity that is marked as addable but not deletable. Its CountryId is edited through a
 * select field that shows the linked country's Name.
 */
using com.evrivo.lib.parametrages.Commons.Attributes;
using com.evrivo.lib.parametrages.Commons.Enums;
using com.evrivo.lib.parametrages.Commons.Interfaces;

namespace com.evrivo.lib.parametrages.Back.Example
{
    [ParameterAdd]
    public class City : IParametrable
    {
        public string Id { get; set; } = "";

        [ParameterEdit(DisplayName = "Nom")]
        public string? Name { get; set; }

        /// <summary>
        /// EntityAttributeName points at the Country navigation property below, and
        /// EntityPropertyName at Country.Name, the value the select shows for each country.
        /// </summary>
        [ParameterEdit(DisplayName = "Pays", EParameterType = EParameterType.select, EntityAttributeName = nameof(Country), EntityPropertyName = nameof(Example.Country.Name))]
        public string? CountryId { get; set; }

        public Country? Country { get; set; }
    }
}
