using com.evrivo.lib.parametrages.Commons.Enums;

namespace com.evrivo.lib.parametrages.Commons.Attributes
{
    [AttributeUsage(AttributeTargets.Property)]
    public class ParameterEditAttribute : Attribute
    {
        /// <summary>
        /// Also the key in ForeignData and the name GetSelectValues expects.
        /// </summary>
        public string DisplayName { get; set; } = "";

        /// <summary>
        /// Left unset, this is text, the first value of the enum.
        /// </summary>
        public EParameterType EParameterType { get; set; }

        public EParameterDisplayType EParameterDisplayType { get; set; }

        /// <summary>Propriété de navigation chargée par un champ select.</summary>
        public string? EntityAttributeName { get; set; }

        /// <summary>Propriété de l'entité liée qui est affichée.</summary>
        public string? EntityPropertyName { get; set; }
    }
}
