/*
 * GET request for all question task results of one visit. It shares its route with
 * AddQuestionTaskResult and is told apart by the GET verb.
 */
using System.Collections.Generic;
using ServiceStack.ServiceHost;
using AppApi.ServiceModel.Responses;

namespace AppApi.ServiceModel.Requests
{
    [Route("/visits/{visitId}/taskresults/question/", Verbs = "GET")]
    public class GetQuestionTaskResults : IReturn<IList<QuestionTaskResult>>
    {
        public GetQuestionTaskResults()
        {
        }

        /// <summary>
        /// Sets the only value the route needs.
        /// </summary>
        public GetQuestionTaskResults(string visitId)
        {
            this.visitId = visitId;
        }

        public string visitId { get; set; }
    }
}
