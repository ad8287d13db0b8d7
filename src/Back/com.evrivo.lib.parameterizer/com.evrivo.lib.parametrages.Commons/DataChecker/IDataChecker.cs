namespace com.evrivo.lib.parametrages.Commons.DataChecker
{
    /// <summary>Implémenté par l'appelant de la bibliothèque, une fois par type d'entité.</summary>
    public interface IDataChecker<T>
    {
        /// <summary>Les ids qui ne peuvent pas être supprimés, parmi ids ou, si null, parmi toutes les lignes.</summary>
        Task<List<string>> GetNonDeletable(List<string>? ids);
    }
}
