/*
 * The contract of the parameter back service. Each operation comes twice: once taking the entity
 * type as full name plus assembly name, and once as a generic IParametrable type with a
 * parameterless constructor. It covers headers built from attributes, row listings, select values
 * looked up by field display name, add-or-update from JSON, and delete by id.
 */
using com.evrivo.lib.parametrages.Commons.DataObjects;
using com.evrivo.lib.parametrages.Commons.Interfaces;

namespace com.evrivo.lib.parametrages.Back.Services.Interfaces
{
    public interface IParameterBackService
    {
        ParameterHeaderData GetParameterHeader(string entityTypeFullName, string AssemblyName);

        ParameterHeaderData GetParameterHeader(Type type);

        /// <summary>
        /// Returns object; the tests cast it to ParameterEntitiesData of the named type.
        /// </summary>
        Task<object> GetParameterEntities(string entityTypeFullName, string AssemblyName);

        Task<ParameterEntitiesData<T>> GetParameterEntities<T>()
            where T : class, IParametrable, new();

        Task<Dictionary<string, string>> GetSelectValues(string entityTypeFullName, string AssemblyName, string displayName);

        Task<Dictionary<string, string>?> GetSelectValues<T>(string displayName)
            where T : class, IParametrable, new();

        Task AddOrUpdate(string entityTypeFullName, string AssemblyName, string serializedData);

        Task AddOrUpdate<T>(string serializedData)
            where T : class, IParametrable, new();

        Task Delete(string entityName, string assemblyName, string entityId);

        Task Delete<T>(string entityId)
            where T : class, IParametrable, new();
    }
}
