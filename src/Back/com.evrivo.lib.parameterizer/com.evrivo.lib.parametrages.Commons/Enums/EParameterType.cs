/*
 * Field kinds; text comes first, so it is the default when an attribute sets no type.
 */
namespace com.evrivo.lib.parametrages.Commons.Enums
{
    public enum EParameterType
    {
        text,
        select,
        multiSelect
    }
}
