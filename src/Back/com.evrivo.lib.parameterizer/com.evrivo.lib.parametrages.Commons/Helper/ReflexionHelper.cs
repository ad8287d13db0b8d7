/*
 * Resolves a type from its full name inside an assembly loaded by name. A missing type becomes a
 * ParametrableConfigurationException instead of null.
 */
using System.Reflection;
using com.evrivo.lib.parametrages.Commons.Exceptions;

namespace com.evrivo.lib.parametrages.Commons.Helper
{
    public static class ReflexionHelper
    {
        public static Type GetTypeFromString(string typeFullName, string assemblyName)
        {
            // An unknown assembly name makes Assembly.Load throw its own exception, not the
            // configuration one.
            return Assembly.Load(assemblyName).GetType(typeFullName)
                ?? throw new ParametrableConfigurationException($"Le type {typeFullName} n'a pas été trouvé dans l'assembly {assemblyName}");
        }
    }
}
