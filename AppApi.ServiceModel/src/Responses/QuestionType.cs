namespace AppApi.ServiceModel.Responses
{
    /// <summary>
    /// Possible question types
    /// </summary>
    public enum QuestionType
    {
        /// <summary>
        /// Numeric values follow declaration order (YesNo = 0 through List = 6), and YesNo is the
        /// value of an unset field. Reordering changes both.
        /// </summary>
        YesNo,
        Integer,
        Decimal,
        Text,
        Date,
        TimeSpan,
        List
    }
}
