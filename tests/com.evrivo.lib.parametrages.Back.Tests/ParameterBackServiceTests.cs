/*
 * xUnit tests of ParameterBackService, each on a fresh in-memory database seeded with two parents
 * and one child. Every test calls the service with a type name and the assembly name, then checks
 * the result or the rows read back through a separate context. The registry is kept in a field so
 * that a test can change registrations after the service is built.
 */
using com.evrivo.lib.parametrages.Back.Services.Implementations;
using com.evrivo.lib.parametrages.Commons.DataChecker;
using com.evrivo.lib.parametrages.Commons.DataObjects;
using com.evrivo.lib.parametrages.Commons.Exceptions;
using Lamar;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Nabu.Data;
using Xunit;

namespace com.evrivo.lib.parametrages.Back.Tests
{
    public class ParameterBackServiceTests
    {
        private const string AssemblyName = "com.evrivo.lib.parametrages.Back.Tests";
        private const string ParentType = "com.evrivo.lib.parametrages.Back.Tests.Parent";
        private const string ChildType = "com.evrivo.lib.parametrages.Back.Tests.Child";

        private readonly ServiceRegistry _registry = new();
        private readonly ParameterBackService _service;

        public ParameterBackServiceTests()
        {
            // xUnit creates one instance per test, so a new GUID keeps each test's database and
            // seed apart from the others.
            var databaseName = Guid.NewGuid().ToString();
            _registry.AddDbContext<DbContext, TestContext>(options => options.UseInMemoryDatabase(databaseName));
            _registry.AddScoped<IDao, Dao>();
            _registry.AddScoped<IDataChecker<Parent>, ParentChecker>();
            _service = new ParameterBackService(_registry);

            // p1 has child c1 and p2 has none; most of the expected values below follow from this
            // seed.
            WithContext(context =>
            {
                context.AddRange(
                    new Parent {Id = "p1", Name = "Un", Code = "A"},
                    new Parent {Id = "p2", Name = "Deux", Code = "B"},
                    new Child {Id = "c1", Label = "Enfant", ParentId = "p1"});
                return context.SaveChanges();
            });
        }

        private TResult WithContext<TResult>(Func<DbContext, TResult> use)
        {
            // Each call builds its own provider and scope and disposes both, so reads use a new
            // context and see what was saved.
            using var provider = _registry.BuildServiceProvider();
            using var scope = provider.CreateScope();
            return use(scope.ServiceProvider.GetRequiredService<DbContext>());
        }

        private List<string> Parents()
        {
            // Orders the rows by Code (A, B, then C), each as "Id Name Code", for example "p1 Un
            // A".
            return WithContext(context => context.Set<Parent>().OrderBy(p => p.Code).Select(p => p.Id + " " + p.Name + " " + p.Code).ToList());
        }

        [Fact]
        public void GetParameterHeader_ReadsTheAttributes()
        {
            var header = _service.GetParameterHeader(ParentType, AssemblyName);

            Assert.True(header.Addable);
            Assert.True(header.Deletable);
            // Only properties with ParameterEdit appear, in declaration order. Name is required,
            // Code carries pdf,png, and the other fields give "*".
            Assert.Equal(new[] {"Nom Name text True *", "Code Code text False pdf,png", "Enfants ChildIds multiSelect False *"},
                header.EntityHeaders.Select(h => $"{h.Name} {h.PropertyName} {h.EParameterType} {h.IsRequired} {h.DocTypes}"));
            // Comes from ParameterHierarchy on Parent: the child type name mapped to its foreign
            // key.
            Assert.Equal("ParentId", header.ChildsData[ChildType]);
        }

        [Fact]
        public async Task GetParameterEntities_GivesRowsForeignValuesAndDeletability()
        {
            // The non-generic call returns object, so the result is cast here.
            var parents = (ParameterEntitiesData<Parent>) await _service.GetParameterEntities(ParentType, AssemblyName);
            var children = (ParameterEntitiesData<Child>) await _service.GetParameterEntities(ChildType, AssemblyName);

            // p1 is not deletable because ParentChecker finds c1, and its Enfants value is c1's
            // Label. p2 is deletable and its value is empty. Order() removes any dependence on row
            // order.
            Assert.Equal(new[] {"p1 Un A False Enfant", "p2 Deux B True "},
                parents.Datas.Select(d => $"{d.Data.Id} {d.Data.Name} {d.Data.Code} {d.CanBeDeleted} {d.ForeignData["Enfants"]}").Order());
            var child = Assert.Single(children.Datas);
            Assert.Equal("c1 Enfant p1", $"{child.Data.Id} {child.Data.Label} {child.Data.ParentId}");
            // "Parent" is the display name of ParentId; the value is p1's Name.
            Assert.Equal("Un", child.ForeignData["Parent"]);
        }

        [Fact]
        public async Task GetSelectValues_GivesTheDisplayValueOfEachLinkedRow()
        {
            // Keyed by row Id over all linked rows, so p2 appears even though no child points to
            // it.
            var values = await _service.GetSelectValues(ChildType, AssemblyName, "Parent");

            Assert.Equal(new Dictionary<string, string> {{"p1", "Un"}, {"p2", "Deux"}}, values);
            // The multi-select on Parent gives Child Labels keyed by child Id.
            Assert.Equal(new Dictionary<string, string> {{"c1", "Enfant"}}, await _service.GetSelectValues(ParentType, AssemblyName, "Enfants"));
        }

        [Fact]
        public async Task AddOrUpdate_AddsWithANewIdAndUpdatesAnExistingOne()
        {
            // Has no Id, so a row is added; the regex below expects a 36-character id made of hex
            // digits and dashes.
            await _service.AddOrUpdate(ParentType, AssemblyName, "{\"Name\":\"Trois\",\"Code\":\"C\"}");
            // Id p2 already exists, so its Name is updated in place.
            await _service.AddOrUpdate(ParentType, AssemblyName, "{\"Id\":\"p2\",\"Name\":\"Deux bis\",\"Code\":\"B\"}");

            var parents = Parents();
            Assert.Equal(new[] {"p1 Un A", "p2 Deux bis B"}, parents.Take(2));
            Assert.Matches("^[0-9a-f-]{36} Trois C$", parents[2]);
        }

        [Fact]
        public async Task Delete_RemovesTheRow()
        {
            await _service.Delete(ParentType, AssemblyName, "p2");

            Assert.Equal(new[] {"p1 Un A"}, Parents());
        }

        [Fact]
        public async Task AddOrUpdate_EnforcesRequiredAndUniqueFields()
        {
            // An empty Name breaks ParameterRequired, and Code A already belongs to p1, which
            // breaks ParameterUnique.
            await Assert.ThrowsAsync<ParametrableRequiredException>(() => _service.AddOrUpdate(ParentType, AssemblyName, "{\"Name\":\"\",\"Code\":\"C\"}"));
            await Assert.ThrowsAsync<ParametrableUniqueFieldException>(() => _service.AddOrUpdate(ParentType, AssemblyName, "{\"Name\":\"Trois\",\"Code\":\"A\"}"));
            // The test expects the uniqueness check to skip the row being updated, so p1 may keep
            // Code A.
            await _service.AddOrUpdate(ParentType, AssemblyName, "{\"Id\":\"p1\",\"Name\":\"Un bis\",\"Code\":\"A\"}");

            Assert.Equal(new[] {"p1 Un bis A", "p2 Deux B"}, Parents());
        }

        [Fact]
        public async Task Calls_NotAllowedByTheConfiguration_AreRefused()
        {
            // Child lacks ParameterAdd and ParameterDelete and has no field named Inconnu, so all
            // three calls are configuration errors.
            await Assert.ThrowsAsync<ParametrableConfigurationException>(() => _service.AddOrUpdate(ChildType, AssemblyName, "{\"Label\":\"Autre\"}"));
            await Assert.ThrowsAsync<ParametrableConfigurationException>(() => _service.Delete(ChildType, AssemblyName, "c1"));
            await Assert.ThrowsAsync<ParametrableConfigurationException>(() => _service.GetSelectValues(ChildType, AssemblyName, "Inconnu"));
        }

        [Fact]
        public async Task Delete_IsRefusedByTheDataCheckerOrWithoutOne()
        {
            // p1 still has c1, so ParentChecker refuses the deletion.
            await Assert.ThrowsAsync<ParametrableDeleteException>(() => _service.Delete(ParentType, AssemblyName, "p1"));

            // The test expects the service that is already built to see this removal, and to
            // refuse p2, which has no child, for lack of a checker.
            _registry.RemoveAll<IDataChecker<Parent>>();
            await Assert.ThrowsAsync<ParametrableConfigurationException>(() => _service.Delete(ParentType, AssemblyName, "p2"));

            // Neither refused deletion removed a row.
            Assert.Equal(2, Parents().Count);
        }
    }
}
