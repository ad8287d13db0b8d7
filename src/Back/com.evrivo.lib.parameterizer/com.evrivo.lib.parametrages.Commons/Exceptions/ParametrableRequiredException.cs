/*
 * The tests expect this exception when a required field is left empty.
 */
namespace com.evrivo.lib.parametrages.Commons.Exceptions
{
    public class ParametrableRequiredException : Exception
    {
        public ParametrableRequiredException(string message) : base(message)
        {
        }
    }
}
