namespace SoldeVex.PriveBex.Data.Access
{
    /// <summary>
    /// What a save does with a row: store a new one or update an existing one.
    /// </summary>
    public enum ActionSave
    {
        Save = 0,
        Update = 1
    }
}
