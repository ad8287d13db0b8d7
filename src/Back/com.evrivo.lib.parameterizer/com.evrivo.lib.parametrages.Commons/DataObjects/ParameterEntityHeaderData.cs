/*
 * Describes one editable field: its display name, property name, field type, display type, linked
 * navigation property, required flag and accepted doc types, with "*" meaning none were set.
 */
using com.evrivo.lib.parametrages.Commons.Enums;

namespace com.evrivo.lib.parametrages.Commons.DataObjects
{
    public class ParameterEntityHeaderData
    {
        public EParameterDisplayType EParameterDisplayType { get; set; }

        public EParameterType EParameterType { get; set; }

        public string Name { get; set; } = "";

        public string PropertyName { get; set; } = "";

        public string? EntityAttributeName { get; set; }

        public bool IsRequired { get; set; }

        public string DocTypes { get; set; } = "";
    }
}
