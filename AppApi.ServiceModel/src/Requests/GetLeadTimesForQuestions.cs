/*
 * GET request for question lead times. taskID is passed as a query value, not a path segment.
 */
using ServiceStack.ServiceHost;
using AppApi.ServiceModel.Responses;
using System.Collections.Generic;

namespace AppApi.ServiceModel.Requests
{
    [Route("/leadTimeQuestions/", Verbs = "GET")]
    public class GetLeadTimesForQuestions : IReturn<IList<QuestionLeadTime>>
    {
        public string taskID { get; set; }
    }
}
