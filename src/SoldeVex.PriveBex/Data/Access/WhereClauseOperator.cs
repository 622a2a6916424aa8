namespace SoldeVex.PriveBex.Data.Access
{
    /// <summary>
    /// Comparison used by a <see cref="WhereClause"/>.
    /// </summary>
    public enum WhereClauseOperator
    {
        Equal = 0
    }
}
