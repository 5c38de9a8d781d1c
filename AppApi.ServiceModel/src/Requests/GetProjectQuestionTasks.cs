/*
 * GET request for one project's question tasks. The route's {projectId} segment binds to the
 * property of that name.
 */
using System.Collections.Generic;
using ServiceStack.ServiceHost;
using AppApi.ServiceModel.Responses;

namespace AppApi.ServiceModel.Requests
{
    [Route("/projects/{projectId}/tasks/question/", Verbs = "GET")]
    public class GetProjectQuestionTasks : IReturn<IList<QuestionTask>>
    {
        public string projectId { get; set; }
    }
}
