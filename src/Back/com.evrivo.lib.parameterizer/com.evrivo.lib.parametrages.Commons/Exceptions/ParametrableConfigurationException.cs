/*
 * Raised for an unknown type, a call that the entity's attributes do not allow, or a missing data
 * checker.
 */
namespace com.evrivo.lib.parametrages.Commons.Exceptions
{
    public class ParametrableConfigurationException : Exception
    {
        public ParametrableConfigurationException(string message) : base(message)
        {
        }
    }
}
