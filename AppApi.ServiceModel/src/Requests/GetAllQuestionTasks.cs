/*
 * GET request for all question tasks; it has no parameters and expects a list back.
 */
using System.Collections.Generic;
using ServiceStack.ServiceHost;
using AppApi.ServiceModel.Responses;

namespace AppApi.ServiceModel.Requests
{
    [Route("/tasks/question/", Verbs = "GET")]
    public class GetAllQuestionTasks : IReturn<IList<QuestionTask>>
    {
    }
}
