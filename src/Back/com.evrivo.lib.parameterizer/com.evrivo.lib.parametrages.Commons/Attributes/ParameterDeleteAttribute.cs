/*
 * A class marker that allows the service to delete rows of that entity.
 */
namespace com.evrivo.lib.parametrages.Commons.Attributes
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ParameterDeleteAttribute : Attribute
    {
    }
}
