/*
 * Names a child entity type by its full name, together with the child's foreign key property, and
 * may be repeated on a class. The tests expect each one in ChildsData as a type-name-to-key pair.
 */
namespace com.evrivo.lib.parametrages.Commons.Attributes
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class ParameterHierarchyAttribute : Attribute
    {
        public ParameterHierarchyAttribute(string typeName, string foreignKey)
        {
            TypeName = typeName;
            ForeignKey = foreignKey;
        }

        public string TypeName { get; }

        public string ForeignKey { get; }
    }
}
