/*
 * The tests expect this exception when a data checker refuses a row's deletion.
 */
namespace com.evrivo.lib.parametrages.Commons.Exceptions
{
    public class ParametrableDeleteException : Exception
    {
        public ParametrableDeleteException(string message) : base(message)
        {
        }
    }
}
