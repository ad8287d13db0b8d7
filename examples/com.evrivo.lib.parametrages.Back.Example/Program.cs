/*
 * Runs the parameter service against an in-memory database. It registers the context, Dao and the
 * country checker in a Lamar registry, then reads the country header, adds and updates rows, lists
 * rows and select values, deletes a country and shows a required-field refusal. Each result is
 * printed as indented JSON.
 */
using com.evrivo.lib.parametrages.Back.Services.Implementations;
using com.evrivo.lib.parametrages.Commons.DataChecker;
using com.evrivo.lib.parametrages.Commons.Exceptions;
using Lamar;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Nabu.Data;
using Newtonsoft.Json;

namespace com.evrivo.lib.parametrages.Back.Example
{
    public static class Program
    {
        /// <summary>
        /// The service receives each entity type as a full type name plus an assembly name, both as
        /// strings.
        /// </summary>
        private const string AssemblyName = "com.evrivo.lib.parametrages.Back.Example";
        private const string CountryType = "com.evrivo.lib.parametrages.Back.Example.Country";
        private const string CityType = "com.evrivo.lib.parametrages.Back.Example.City";

        public static async Task Main()
        {
            var registry = new ServiceRegistry();
            registry.AddDbContext<DbContext, ExampleContext>(options => options.UseInMemoryDatabase("Example"));
            registry.AddScoped<IDao, Dao>();
            registry.AddScoped<IDataChecker<Country>, CountryChecker>();
            var service = new ParameterBackService(registry);

            Print("En-tête des pays", service.GetParameterHeader(CountryType, AssemblyName));

            await service.AddOrUpdate(CountryType, AssemblyName, "{\"Id\":\"fr\",\"Name\":\"France\",\"Code\":\"FR\"}");
            await service.AddOrUpdate(CountryType, AssemblyName, "{\"Id\":\"be\",\"Name\":\"Belgique\",\"Code\":\"BE\"}");
            // Uses the same Id "be" as the line before, so the tests' behaviour predicts an update
            // of Belgique to Belgium, not a second row.
            await service.AddOrUpdate(CountryType, AssemblyName, "{\"Id\":\"be\",\"Name\":\"Belgium\",\"Code\":\"BE\"}");
            // Has no Id, so the tests expect a new 36-character id to be given.
            await service.AddOrUpdate(CityType, AssemblyName, "{\"Name\":\"Paris\",\"CountryId\":\"fr\"}");
            Print("Pays", await service.GetParameterEntities(CountryType, AssemblyName));
            Print("Villes", await service.GetParameterEntities(CityType, AssemblyName));
            // "Pays" is the DisplayName of City.CountryId, so the result is country names keyed by
            // id.
            Print("Choix du champ Pays des villes", await service.GetSelectValues(CityType, AssemblyName, "Pays"));

            // be has no city, so CountryChecker lets it be deleted; fr would be refused because
            // Paris refers to it.
            await service.Delete(CountryType, AssemblyName, "be");
            Print("Pays après la suppression de be", await service.GetParameterEntities(CountryType, AssemblyName));

            try
            {
                // The empty Name breaks ParameterRequired on Country.Name, which the tests expect
                // to raise ParametrableRequiredException.
                await service.AddOrUpdate(CountryType, AssemblyName, "{\"Name\":\"\",\"Code\":\"DE\"}");
            }
            catch (ParametrableRequiredException e)
            {
                Console.WriteLine($"Ajout sans nom refusé : {e.Message}");
            }
        }

        private static void Print(string title, object? value)
        {
            Console.WriteLine($"{title} :");
            Console.WriteLine(JsonConvert.SerializeObject(value, Formatting.Indented));
        }
    }
}
