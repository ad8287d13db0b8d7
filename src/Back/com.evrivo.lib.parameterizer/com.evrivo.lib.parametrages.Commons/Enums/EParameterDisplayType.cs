/*
 * Display kinds for a field; standard is the only value and therefore also the default.
 */
namespace com.evrivo.lib.parametrages.Commons.Enums
{
    public enum EParameterDisplayType
    {
        standard
    }
}
