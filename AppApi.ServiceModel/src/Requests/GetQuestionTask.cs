/*
 * GET request for a single question task, identified by the {taskId} path segment.
 */
using ServiceStack.ServiceHost;
using AppApi.ServiceModel.Responses;

namespace AppApi.ServiceModel.Requests
{
    [Route("/tasks/question/{taskId}", Verbs = "GET")]
    public class GetQuestionTask : IReturn<QuestionTask>
    {
        public string taskId { get; set; }
    }
}
