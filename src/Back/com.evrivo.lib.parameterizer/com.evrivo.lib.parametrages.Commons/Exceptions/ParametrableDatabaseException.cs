/*
 * Wraps a database failure as its inner exception, behind a fixed French message.
 */
namespace com.evrivo.lib.parametrages.Commons.Exceptions
{
    public class ParametrableDatabaseException : Exception
    {
        public ParametrableDatabaseException(Exception innerException) : base("Erreur lors de l'accès à la base de données.", innerException)
        {
        }
    }
}
