/*
 * Lead time in days for one question, returned by GetLeadTimesForQuestions.
 */
namespace AppApi.ServiceModel.Responses
{
    public class QuestionLeadTime
    {
        public string frageID { get; set; }
        public int leaderTimeDays { get; set; }
        public string relDate { get; set; }
    }
}
