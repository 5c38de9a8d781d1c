/*
 * GET request for every question task result, unfiltered by visit; the typed client expects a
 * list.
 */
using System.Collections.Generic;
using ServiceStack.ServiceHost;
using AppApi.ServiceModel.Responses;

namespace AppApi.ServiceModel.Requests
{
    [Route("/taskresults/question/", Verbs = "GET")]
    public class GetAllQuestionTaskResults : IReturn<IList<QuestionTaskResult>>
    {
    }
}
