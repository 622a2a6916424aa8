namespace SoldeVex.PriveBex.Data.Access
{
    /// <summary>
    /// One condition of a WHERE clause: FieldName Operator TargetValue (the value is sent as a parameter).
    /// </summary>
    public class WhereClause
    {
        public string FieldName { get; set; }

        public WhereClauseOperator Operator { get; set; }

        public object TargetValue { get; set; }
    }
}
