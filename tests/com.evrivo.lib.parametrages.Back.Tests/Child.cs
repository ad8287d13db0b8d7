/*
 * A test entity with neither ParameterAdd nor ParameterDelete, so the tests expect adding or
 * deleting it to be refused. Its ParentId select shows the linked parent's Name.
 */
using com.evrivo.lib.parametrages.Commons.Attributes;
using com.evrivo.lib.parametrages.Commons.Enums;
using com.evrivo.lib.parametrages.Commons.Interfaces;

namespace com.evrivo.lib.parametrages.Back.Tests
{
    public class Child : IParametrable
    {
        public string Id { get; set; } = "";

        [ParameterEdit(DisplayName = "Libellé")]
        public string? Label { get; set; }

        [ParameterEdit(DisplayName = "Parent", EParameterType = EParameterType.select, EntityAttributeName = nameof(Parent), EntityPropertyName = nameof(Tests.Parent.Name))]
        public string? ParentId { get; set; }

        public Parent? Parent { get; set; }
    }
}
