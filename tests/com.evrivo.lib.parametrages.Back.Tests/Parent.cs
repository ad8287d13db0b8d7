/*
 * A test entity that is addable and deletable, with Child as its child type through ParentId. Name
 * is required, Code is unique and accepts pdf and png, and ChildIds is a multi-select that shows
 * each child's Label through the Children navigation property.
 */
using com.evrivo.lib.parametrages.Commons.Attributes;
using com.evrivo.lib.parametrages.Commons.Enums;
using com.evrivo.lib.parametrages.Commons.Interfaces;

namespace com.evrivo.lib.parametrages.Back.Tests
{
    [ParameterAdd]
    [ParameterDelete]
    [ParameterHierarchy("com.evrivo.lib.parametrages.Back.Tests.Child", nameof(Child.ParentId))]
    public class Parent : IParametrable
    {
        public string Id { get; set; } = "";

        [ParameterEdit(DisplayName = "Nom")]
        [ParameterRequired]
        public string? Name { get; set; }

        [ParameterEdit(DisplayName = "Code")]
        [ParameterUnique]
        [ParameterDocType("pdf", "png")]
        public string? Code { get; set; }

        [ParameterEdit(DisplayName = "Enfants", EParameterType = EParameterType.multiSelect, EntityAttributeName = nameof(Children), EntityPropertyName = nameof(Child.Label))]
        public string? ChildIds { get; set; }

        public List<Child> Children { get; set; } = new();
    }
}
