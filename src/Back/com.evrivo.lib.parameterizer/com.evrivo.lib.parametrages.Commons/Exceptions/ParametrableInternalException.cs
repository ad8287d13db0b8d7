/*
 * An exception that carries only a message.
 */
namespace com.evrivo.lib.parametrages.Commons.Exceptions
{
    public class ParametrableInternalException : Exception
    {
        public ParametrableInternalException(string message) : base(message)
        {
        }
    }
}
