/*
 * Reply item that pairs a questionId with its hideQuestion flag and has no behaviour.
 */
namespace AppApi.ServiceModel.Responses
{
    public class QuestionVisible
    {
        public string questionId { get; set; }
        public bool hideQuestion { get; set; }
    }
}
