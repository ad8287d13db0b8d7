/*
 * Lists the file types accepted by a property. The tests expect the header's DocTypes to read
 * "pdf,png", or "*" when the attribute is absent.
 */
namespace com.evrivo.lib.parametrages.Commons.Attributes
{
    [AttributeUsage(AttributeTargets.Property)]
    public class ParameterDocTypeAttribute : Attribute
    {
        public ParameterDocTypeAttribute(params string[] types)
        {
            Types = types;
        }

        public string[] Types { get; }
    }
}
