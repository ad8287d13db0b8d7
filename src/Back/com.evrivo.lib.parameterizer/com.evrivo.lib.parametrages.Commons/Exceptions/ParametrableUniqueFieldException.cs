/*
 * The tests expect this exception when another row already uses a unique field's value.
 */
namespace com.evrivo.lib.parametrages.Commons.Exceptions
{
    public class ParametrableUniqueFieldException : Exception
    {
        public ParametrableUniqueFieldException(string message) : base(message)
        {
        }
    }
}
