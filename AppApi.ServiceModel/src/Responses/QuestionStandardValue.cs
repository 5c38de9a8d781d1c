/*
 * Reply item that pairs a questionId with its standardValue string and has no behaviour.
 */
namespace AppApi.ServiceModel.Responses
{
    public class QuestionStandardValue
    {
        public string questionId { get; set; }
        public string standardValue { get; set; }
    }
}
