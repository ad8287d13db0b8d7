namespace com.evrivo.lib.parametrages.Commons.Attributes
{
    /// <summary>Les propriétés d'un même groupe sont uniques ensemble.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ParameterUniqueAttribute : Attribute
    {
        /// <summary>
        /// Defaults to 0, so unique properties left unset form one combined key.
        /// </summary>
        public int Group { get; set; }
    }
}
