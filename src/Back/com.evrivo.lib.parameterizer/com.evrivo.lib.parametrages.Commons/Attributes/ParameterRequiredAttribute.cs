/*
 * Marks a property that may not be left empty when adding or updating.
 */
namespace com.evrivo.lib.parametrages.Commons.Attributes
{
    [AttributeUsage(AttributeTargets.Property)]
    public class ParameterRequiredAttribute : Attribute
    {
    }
}
