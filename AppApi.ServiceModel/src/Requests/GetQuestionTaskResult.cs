/*
 * GET request for one question task result, addressed by visit and task. Both ids fill the route's
 * placeholders.
 */
using ServiceStack.ServiceHost;
using AppApi.ServiceModel.Responses;

namespace AppApi.ServiceModel.Requests
{
    [Route("/visits/{visitId}/taskresults/question/{taskId}/", Verbs = "GET")]
    public class GetQuestionTaskResult : IReturn<QuestionTaskResult>
    {
        public GetQuestionTaskResult()
        {
        }

        /// <summary>
        /// Lets callers build a ready-to-send request in one step.
        /// </summary>
        public GetQuestionTaskResult(string visitId, string taskId)
        {
            this.visitId = visitId;
            this.taskId = taskId;
        }

        public string visitId { get; set; }
        public string taskId { get; set; }
    }
}
