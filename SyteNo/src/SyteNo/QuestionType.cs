/// <summary>
/// Question types of the app (the server's members, DBInitializer converts them by name).
/// </summary>
public enum QuestionType
{
    /// <summary>
    /// Renaming a member breaks the by-name conversion of server values.
    /// </summary>
    YesNo,
    Integer,
    Decimal,
    Text,
    Date,
    TimeSpan,
    List
}
