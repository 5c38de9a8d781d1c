/*
 * Request that POSTs one question task result to a visit. ServiceStack fills the route's {visitId}
 * segment from the property of the same name.
 */
using ServiceStack.ServiceHost;
using AppApi.ServiceModel.Responses;

namespace AppApi.ServiceModel.Requests
{
    [Route("/visits/{visitId}/taskresults/question/", Verbs = "POST")]
    public class AddQuestionTaskResult : IReturn<QuestionTaskResult>
    {
        public AddQuestionTaskResult()
        {
        }

        public AddQuestionTaskResult(QuestionTaskResult resultToAdd)
        {
            result = resultToAdd;
            // Copied from the result so the route segment matches the result being posted.
            visitId = resultToAdd.visitId;
        }

        public string visitId { get; set; }

        public QuestionTaskResult result { get; set; }
    }
}
