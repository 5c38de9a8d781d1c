/// <summary>
/// Question types of the app (the server's members, DBInitializer converts them by name).
/// In the global namespace: DBQuestion, DBVisitQuestionTask, Questions, Visits, DBInitializer and VisitRequest bind to it.
/// </summary>
public enum QuestionType
{
    YesNo,
    Integer,
    Decimal,
    Text,
    Date,
    TimeSpan,
    List
}
