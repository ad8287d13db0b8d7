/*
 * Serves a generic admin API for entity types named at runtime: listing them, giving select
 * options, adding or updating from JSON, deleting, and describing their editable fields. Each
 * string-based entry point resolves a Type through ReflexionHelper, binds the generic overload of
 * the same name with GetGenericMethodInfo, invokes it, awaits the Task and reads its Result by
 * reflection. The generic methods that reach storage each build their own service provider and
 * async scope from the stored ServiceRegistry, then resolve IDao and, where needed,
 * IDataChecker<T>. Attributes on the entity class and its properties decide what is loaded, shown,
 * validated, added or deleted. AddOrUpdate runs the required and unique checks before it reads or
 * writes the database.
 */
using com.evrivo.lib.parametrages.Back.Services.Interfaces;
using com.evrivo.lib.parametrages.Commons.Attributes;
using com.evrivo.lib.parametrages.Commons.DataChecker;
using com.evrivo.lib.parametrages.Commons.DataObjects;
using com.evrivo.lib.parametrages.Commons.Enums;
using com.evrivo.lib.parametrages.Commons.Exceptions;
using com.evrivo.lib.parametrages.Commons.Helper;
using com.evrivo.lib.parametrages.Commons.Interfaces;
using Nabu.Data;
using Nabu.Data.Models;
using Nabu.Data.Querying;
using System.Linq.Dynamic.Core;
using System.Linq.Expressions;
using System.Reflection;
using Lamar;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;

namespace com.evrivo.lib.parametrages.Back.Services.Implementations
{
    /// <summary>
    /// Holds no per-request state beyond the registry, so each call works in a scope of its own
    /// that is disposed when the call ends.
    /// </summary>
    public class ParameterBackService : IParameterBackService
    {
        /// <summary>
        /// A registry is kept rather than a built provider; every data method calls
        /// BuildServiceProvider(true), which turns scope validation on, and disposes that provider
        /// with its scope.
        /// </summary>
        private readonly ServiceRegistry _serviceRegistry;

        public ParameterBackService(ServiceRegistry serviceRegistry)
        {
            _serviceRegistry = serviceRegistry;
        }

        /// <summary>
        /// Pairs a property with its ParameterEditAttribute so the attribute is read once per
        /// property and then reused for every entity in Build.
        /// </summary>
        private class PropertyEditAttribute
        {
            public PropertyInfo PropertyInfo { get; set; }
            public ParameterEditAttribute EditAttribute { get; set; }
        }

        /// <summary>
        /// Looks up a public instance method by name and exact parameter types, then closes it over
        /// the given type. A null types array becomes an empty one, which selects the parameterless
        /// generic overload rather than the two-string one. MakeGenericMethod throws if the type
        /// breaks the method's constraints.
        /// </summary>
        private MethodInfo GetGenericMethodInfo(Type type, string methodName, Type[]? types = null)
        {
            if (types == null)
            {
                types = new Type[0];
            }
            var methodInfo = typeof(ParameterBackService)
                .GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public, null, types, null)
                ?.MakeGenericMethod(type);
            if (methodInfo == null)
            {
                // Reached when no public instance method matches the name and the parameter types.
                throw new Exception("Erreur interne lors de la récupération d'une methodInfo.");
            }
            return methodInfo;
        }

        public ParameterHeaderData GetParameterHeader(string entityTypeFullName, string AssemblyName)
        {
            // The name and assembly are resolved to a Type here; the header itself is built by
            // GetParameterHeader(Type).
            return GetParameterHeader(ReflexionHelper.GetTypeFromString(entityTypeFullName, AssemblyName));
        }


        public async Task<object> GetParameterEntities(string entityTypeFullName, string AssemblyName)
        {
            var type = ReflexionHelper.GetTypeFromString(entityTypeFullName, AssemblyName);
            var methodInfo = GetGenericMethodInfo(type, nameof(GetParameterEntities));
            // The closed Task<ParameterEntitiesData<T>> type is unknown at compile time, so the
            // call returns it as a plain Task, which is awaited before Result is read by
            // reflection and returned as object.
            var data = (methodInfo.Invoke(this, null) as Task)!;
            await data;
            return data.GetType().GetProperty("Result").GetValue(data);
        }


        public async Task<ParameterEntitiesData<T>> GetParameterEntities<T>()
            where T : class, IParametrable, new()
        {
            // The provider and scope are disposed when this block ends, so all loading and
            // checking has to finish inside it.
            await using (var serviceProvider = _serviceRegistry.BuildServiceProvider(true))
            await using (var scope = serviceProvider.CreateAsyncScope())
            {
                var scopeProvider = scope.ServiceProvider;
                var dao = scopeProvider.GetService<IDao>()!;

                // Only properties carrying ParameterEditAttribute are gathered; Build copies these
                // and no others onto the returned objects.
                var parameterEditAttributes = new List<PropertyEditAttribute>();
                foreach (var property in typeof(T).GetProperties())
                {
                    var pa = property.GetCustomAttribute<ParameterEditAttribute>();
                    if (pa != null)
                    {
                        parameterEditAttributes.Add(new PropertyEditAttribute() {PropertyInfo = property, EditAttribute = pa});
                    }
                }

                var specs = new Specification<T>();

                // For select and multiSelect fields, an include is added for the navigation
                // property named by EntityAttributeName, so the linked entities arrive with the
                // list and Build can read their display property. For example, "Category" gives
                // the text "e => e.Category".
                foreach (var editAttribute in parameterEditAttributes.Where(p => p.EditAttribute.EParameterType == EParameterType.select || p.EditAttribute.EParameterType == EParameterType.multiSelect))
                {
                    ParameterExpression e = Expression.Parameter(typeof(T), "e");

                    var entityProperty = typeof(T).GetProperty(editAttribute.EditAttribute.EntityAttributeName);

                    string exp = $"e => e.{editAttribute.EditAttribute.EntityAttributeName}";

                    // System.Linq.Dynamic.Core parses the text into a lambda over T whose result
                    // type is the navigation property's type.
                    var expr = DynamicExpressionParser.ParseLambda(new[] {e}, entityProperty.PropertyType, exp);

                    // Include is generic over the navigated type, so it is closed over that type
                    // by reflection and invoked with the expression and false.
                    typeof(Specification<T>).GetMethod("Include").MakeGenericMethod(new[] {entityProperty.PropertyType})
                        .Invoke(specs, new object[] {expr, false});
                }

                var entities = await dao.ListAsync<T>(specs);

                // The data checker is optional here. When none is registered, cantRemove stays
                // empty and every row is marked as deletable.
                var cantRemoveDataChecker = scopeProvider.GetService<IDataChecker<T>>();

                List<string> cantRemove = new();
                if (cantRemoveDataChecker != null)
                {
                    // Only the ids of the entities just loaded are sent to the checker.
                    cantRemove = await cantRemoveDataChecker.GetNonDeletable(entities.Select(entity => entity.Id).ToList());
                }

                var datas = await Build(entities, cantRemove, parameterEditAttributes);

                return datas;
            }
        }

        /// <summary>
        /// Builds one row per entity: a new T with the same Id and the values of the
        /// edit-attributed properties, so every other property keeps its default. For select and
        /// multiSelect fields, it also puts the linked entity's display text into ForeignData under
        /// the field's DisplayName.
        /// </summary>
        private async Task<ParameterEntitiesData<T>> Build<T>(IEnumerable<T> entities, List<string> cantRemove, IEnumerable<PropertyEditAttribute> parameterEditAttributes)
            where T : class, IParametrable, new()
        {
            var entitiesData = new ParameterEntitiesData<T>();
            foreach (var entity in entities)
            {
                var elem = new T {Id = entity.Id};

                Dictionary<string, string> linkedEntities = new Dictionary<string, string>();

                foreach (var editAttribute in parameterEditAttributes)
                {
                    var val = editAttribute.PropertyInfo.GetValue(entity);
                    editAttribute.PropertyInfo.SetValue(elem, val);

                    if (editAttribute.EditAttribute.EParameterType == EParameterType.select ||
                        editAttribute.EditAttribute.EParameterType == EParameterType.multiSelect)
                    {
                        // Finds the navigation property named by EntityAttributeName; the select
                        // configuration is unusable without it.
                        var propertyInfo = typeof(T).GetProperties().FirstOrDefault(p => p.Name == editAttribute.EditAttribute.EntityAttributeName);

                        if (propertyInfo == null)
                        {
                            throw new ParametrableConfigurationException(
                                $"Le champ {editAttribute.PropertyInfo.Name} n'a pas été trouvé dans la liste des attributs de {typeof(T)}");
                        }

                        var obj = propertyInfo.GetValue(entity);

                        // A null navigation leaves name null, so the foreign text becomes an empty
                        // string.
                        var name = obj?.GetType().GetProperties().FirstOrDefault(p => p.Name == editAttribute.EditAttribute.EntityPropertyName);

                        var data = name != null ? name.GetValue(obj) : "";
                        // A collection navigation has its per-item values joined with ", ", for
                        // instance Name values "A" and "B" give "A, B". A string value does not
                        // match IEnumerable<object>, because char is a value type and gets no
                        // covariance.
                        if (obj is IEnumerable<object> items)
                        {
                            data = string.Join(", ", items.Select(item => item.GetType().GetProperty(editAttribute.EditAttribute.EntityPropertyName)?.GetValue(item)));
                        }
                        // Dictionary.Add throws if two edit attributes on T share a DisplayName.
                        linkedEntities.Add(editAttribute.EditAttribute.DisplayName, data?.ToString() ?? "");
                    }
                }

                entitiesData.Datas.Add(new ParameterEntityData<T>()
                {
                    CanBeDeleted = !cantRemove.Contains(entity.Id),
                    Data = elem,
                    ForeignData = linkedEntities
                });
            }

            return entitiesData;
        }


        public async Task<Dictionary<string, string>> GetSelectValues(string entityTypeFullName, string AssemblyName, string displayName)
        {
            var type = ReflexionHelper.GetTypeFromString(entityTypeFullName, AssemblyName);

            var methodInfo = GetGenericMethodInfo(type, nameof(GetSelectValues), new[] {typeof(string)});

            var data = (methodInfo.Invoke(this, new object[] {displayName}) as Task)!;
            await data;
            // A null result is replaced by an empty dictionary, so callers of this overload never
            // get null.
            return data.GetType().GetProperty("Result").GetValue(data) as Dictionary<string, string> ?? new Dictionary<string, string>();
        }

        /// <summary>
        /// Finds the first edit attribute whose DisplayName matches and takes the navigation
        /// property's type as the source of options. For multiSelect it uses the first generic
        /// argument, so a List&lt;Tag&gt; property gives Tag. It then invokes GetEntityValues for
        /// that type with EntityPropertyName.
        /// </summary>
        public async Task<Dictionary<string, string>?> GetSelectValues<T>(string displayName)
            where T : class, IParametrable, new()
        {
            var type = typeof(T);

            var attribute = type.GetProperties().SelectMany(att => att.GetCustomAttributes<ParameterEditAttribute>()).FirstOrDefault(p => p.DisplayName == displayName);

            if (attribute == null)
            {
                throw new ParametrableConfigurationException($"La propriété avec le displayName {displayName} n'est pas présente pour l'entitée {typeof(T)}");
            }

            var entityType = type.GetProperty(attribute.EntityAttributeName).PropertyType;
            if (attribute.EParameterType == EParameterType.multiSelect)
            {
                entityType = entityType.GetGenericArguments()[0];
            }

            // The navigated type must implement IEntity and have a parameterless constructor, or
            // MakeGenericMethod throws.
            var methodInfo = GetGenericMethodInfo(entityType, nameof(GetEntityValues), new[] {typeof(string)});

            var data = (methodInfo.Invoke(this, new object[] {attribute.EntityPropertyName}) as Task)!;
            await data;
            return data.GetType().GetProperty("Result").GetValue(data) as Dictionary<string, string>;
        }

        /// <summary>
        /// Loads every entity of T and maps each Id to the text of the named property, with an
        /// empty string when the value is null.
        /// </summary>
        public async Task<Dictionary<string, string>> GetEntityValues<T>(string propertyName)
            where T : class, IEntity, new()
        {
            await using (var serviceProvider = _serviceRegistry.BuildServiceProvider(true))
            await using (var scope = serviceProvider.CreateAsyncScope())
            {
                var scopeProvider = scope.ServiceProvider;
                var dao = scopeProvider.GetService<IDao>();

                var entities = await dao.ListAsync<T>(new Specification<T>());

                Dictionary<string, string> dataSource = new();

                // The property is checked after the list is loaded but before any entry is added,
                // so a wrong name fails without a partial result.
                var prop = typeof(T).GetProperty(propertyName) ?? throw new ParametrableConfigurationException($"La propriété {propertyName} n'est pas présente pour l'entitée {typeof(T)}");

                foreach (var entity in entities)
                {
                    // Ids act as dictionary keys, so a repeated Id makes Add throw.
                    dataSource.Add(entity.Id, prop?.GetValue(entity)?.ToString() ?? "");
                }

                return dataSource;
            }
        }

        public async Task AddOrUpdate(string entityTypeFullName, string AssemblyName, string serializedData)
        {
            var type = ReflexionHelper.GetTypeFromString(entityTypeFullName, AssemblyName);

            var methodInfo = GetGenericMethodInfo(type, nameof(AddOrUpdate), new[] {typeof(string)});

            await (methodInfo.Invoke(this, new object[] {serializedData}) as Task)!;
        }

        /// <summary>
        /// Deserializes the JSON into T with Newtonsoft.Json, then checks required fields and
        /// uniqueness before any write. A record whose Id is already stored gets updated; any other
        /// record is added.
        /// </summary>
        public async Task AddOrUpdate<T>(string serializedData)
            where T : class, IParametrable, new()
        {
            var data = JsonConvert.DeserializeObject<T>(serializedData);

            if (!CheckRequiredRestrictions(data))
            {
                throw new ParametrableRequiredException("Un champ obligatoire n'a pas été saisi.");
            }

            // The record's own Id is passed so that, on update, it is not compared with its stored
            // copy.
            if (!await CheckUniqueRestrictions(data, data.Id))
            {
                throw new ParametrableUniqueFieldException("L'élément renseigné existe déjà.");
            }

            await using (var serviceProvider = _serviceRegistry.BuildServiceProvider(true))
            await using (var scope = serviceProvider.CreateAsyncScope())
            {
                var scopeProvider = scope.ServiceProvider;
                var dao = scopeProvider.GetService<IDao>();

                var entity = await dao.FirstOrDefaultAsync<T>(new Specification<T>() {Criteria = e => e.Id == data.Id});

                // No stored entity with this Id means an add, and adding is allowed only when T
                // has ParameterAddAttribute.
                if (entity == null)
                {
                    //Ajout d'une nouvelle entité

                    if (typeof(T).GetCustomAttribute<ParameterAddAttribute>() == null)
                    {
                        throw new ParametrableConfigurationException($"L'entité {typeof(T).FullName} n'est pas configuré pour autoriser l'ajout");
                    }

                    if (string.IsNullOrEmpty(data.Id))
                    {
                        // An empty Id is replaced with a new GUID string before insertion.
                        data.Id = Guid.NewGuid().ToString();
                    }

                    try
                    {
                        await dao.AddAsync<T>(data);
                    }
                    catch (Exception e)
                    {
                        // Storage errors are wrapped in ParametrableDatabaseException, and the
                        // original exception is passed to it.
                        throw new ParametrableDatabaseException(e);
                    }

                }
                else
                {
                    //Modification d'une entité existante

                    foreach (var item in GetParameterHeader(typeof(T)).EntityHeaders)
                    {
                        // Only the properties listed in the header, which are the edit-attributed
                        // ones, are copied onto the loaded entity, so every other stored value is
                        // kept.
                        var prop = typeof(T).GetProperty(item.PropertyName);
                        var value = prop?.GetValue(data);

                        if (prop == null)
                        {
                            continue;
                        }

                        prop.SetValue(entity, value);
                    }

                    try
                    {
                        await dao.UpdateAsync(entity);
                    }
                    catch (Exception e)
                    {
                        throw new ParametrableDatabaseException(e);
                    }
                }
            }
        }

        /// <summary>
        /// Groups unique properties by their Group, with 0 when unset. A conflict in a group is
        /// another entity that matches the new data on every property of that group, compared as
        /// ToString text with null as "". For example, with group 1 holding Code and Year, (Code
        /// "A", Year 2) conflicts only with a row holding both "A" and 2. The check returns false
        /// at the first conflicting group.
        /// </summary>
        private async Task<bool> CheckUniqueRestrictions<T>(T data, string? exceptId = null)
            where T : class, IParametrable, new()
        {
            var propertyInfos = typeof(T).GetProperties().Where(p => p.GetCustomAttributes(typeof(ParameterUniqueAttribute)).Any());

            Dictionary<int, List<PropertyInfo>> groupedList = new Dictionary<int, List<PropertyInfo>>();

            foreach (var prop in propertyInfos)
            {
                var group = prop.GetCustomAttribute<ParameterUniqueAttribute>()?.Group ?? 0;

                if (!groupedList.ContainsKey(group))
                {
                    groupedList.Add(group, new List<PropertyInfo>());
                }

                groupedList[group].Add(prop);
            }

            await using (var serviceProvider = _serviceRegistry.BuildServiceProvider(true))
            await using (var scope = serviceProvider.CreateAsyncScope())
            {
                var scopeProvider = scope.ServiceProvider;
                var dao = scopeProvider.GetService<IDao>();

                // Loads every entity except the one with exceptId, so an edit is not flagged
                // against itself.
                var entities = await dao.ListAsync<T>(new Specification<T>() {Criteria = e => e.Id != exceptId});

                if (!entities.Any())
                {
                    return true;
                }

                foreach (var group in groupedList)
                {
                    // Each group filters the full list again, so groups never narrow one another.
                    var list = entities.ToList();

                    foreach (var propertyInfo in group.Value)
                    {
                        var value = propertyInfo.GetValue(data)?.ToString() ?? "";

                        list = list.Where(e => (propertyInfo.GetValue(e)?.ToString() ?? "") == value).ToList();
                    }

                    if (list.Any())
                    {
                        return false;
                    }
                }

                return true;
            }
        }

        /// <summary>
        /// Checks only header fields marked IsRequired. These are properties that carry both the
        /// edit and the required attribute. A value fails when it is null or its ToString is empty,
        /// so an int of 0 passes because it gives "0".
        /// </summary>
        private bool CheckRequiredRestrictions<T>(T data)
            where T : class, IParametrable, new()
        {
            var infos = GetParameterHeader(typeof(T));

            foreach (var mandatoryHeader in infos.EntityHeaders.Where(h => h.IsRequired))
            {
                var propertyInfo = typeof(T).GetProperty(mandatoryHeader.PropertyName);

                if (propertyInfo == null)
                {
                    throw new ParametrableInternalException("Erreur lors de la récupération de la propertyInfo dans la vérification du RequiredRestrictions.");
                }

                var value = propertyInfo.GetValue(data);

                if (value == null || string.IsNullOrEmpty(value.ToString()))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Addable and Deletable come from the class attributes. Each edit-attributed property adds
        /// a header whose DocTypes are the ParameterDocType types joined with ",", or "*" when that
        /// attribute is absent. Each ParameterHierarchyAttribute adds its TypeName and ForeignKey
        /// to ChildsData, and a repeated TypeName makes Add throw.
        /// </summary>
        public ParameterHeaderData GetParameterHeader(Type type)
        {
            var headerData = new ParameterHeaderData();

            headerData.Addable = type.GetCustomAttribute<ParameterAddAttribute>() != null;
            headerData.Deletable = type.GetCustomAttribute<ParameterDeleteAttribute>() != null;

            foreach (var propertyInfo in type.GetProperties().Where(p => p.GetCustomAttributes<ParameterEditAttribute>().Any()))
            {
                var editAttribute = propertyInfo?.GetCustomAttribute<ParameterEditAttribute>();

                if (editAttribute != null)
                {
                    var docType = propertyInfo?.GetCustomAttribute<ParameterDocTypeAttribute>();
                    var docTypes = docType != null ? String.Join(",", docType.Types) : "*";

                    var required = propertyInfo?.GetCustomAttribute<ParameterRequiredAttribute>() != null;

                    headerData.EntityHeaders.Add(new()
                    {
                        EParameterDisplayType = editAttribute.EParameterDisplayType,
                        EParameterType = editAttribute.EParameterType,
                        Name = editAttribute.DisplayName,
                        PropertyName = propertyInfo.Name,
                        EntityAttributeName = editAttribute.EntityAttributeName,
                        IsRequired = required,
                        DocTypes = docTypes
                    });
                }
            }

            foreach (var parameterHierarchyAttribute in type.GetCustomAttributes<ParameterHierarchyAttribute>().ToList())
            {
                headerData.ChildsData.Add(parameterHierarchyAttribute.TypeName, parameterHierarchyAttribute.ForeignKey);
            }

            return headerData;
        }

        public async Task Delete(string entityName, string assemblyName, string entityId)
        {
            var type = ReflexionHelper.GetTypeFromString(entityName, assemblyName);

            // The delete permission is checked here, before dispatch, and Delete<T> does not check
            // it again.
            if (type.GetCustomAttribute<ParameterDeleteAttribute>() == null)
            {
                throw new ParametrableConfigurationException("L'entité " + type.FullName + " n'est pas configuré pour autoriser la suppression");
            }

            var methodInfo = GetGenericMethodInfo(type, nameof(Delete), new[] {typeof(string)});

            await (methodInfo.Invoke(this, new object[] {entityId}) as Task ?? throw new ParametrableInternalException("Erreur interne lors de la suppression d'une entité."));
        }

        /// <summary>
        /// Unlike listing, deletion requires an IDataChecker&lt;T&gt; to be registered. Its
        /// GetNonDeletable is called with null, and the id is refused if it appears in the returned
        /// list. Storage errors are wrapped as in AddOrUpdate.
        /// </summary>
        public async Task Delete<T>(string entityId)
            where T : class, IParametrable, new()
        {
            await using (var serviceProvider = _serviceRegistry.BuildServiceProvider(true))
            await using (var scope = serviceProvider.CreateAsyncScope())
            {
                var scopeProvider = scope.ServiceProvider;
                var dataChecker = scopeProvider.GetService<IDataChecker<T>>();

                if (dataChecker == null)
                {
                    throw new ParametrableConfigurationException("Impossible de supprimer une entité sans avoir chargé l'assembly de l'implémentaition de son DataChecker");
                }

                if ((await dataChecker.GetNonDeletable(null)).Any(e => e == entityId))
                {
                    throw new ParametrableDeleteException("Impossible de supprimer l'élément");
                }

                var dao = scopeProvider.GetService<IDao>();

                try
                {
                    await dao.DeleteAsync<T>(entityId);
                }
                catch (Exception e)
                {
                    throw new ParametrableDatabaseException(e);
                }
            }
        }
    }
}
