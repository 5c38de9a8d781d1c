/*
 * Declares the ServiceStack request DTOs for sign task results: reading all results, one visit's
 * results or a single result, adding a result to a visit, and posting to the picture route of one
 * result. The constructors that take a SignTaskResult copy its ids into the properties that fill
 * the route placeholders.
 */
using System.Collections.Generic;
using AppApi.ServiceModel.Responses;
using ServiceStack.ServiceHost;

namespace AppApi.ServiceModel.Requests
{
    [Route("/taskresults/sign/", Verbs = "GET")]
    public class GetAllSignTaskResults : IReturn<IList<SignTaskResult>>
    {
    }

    [Route("/visits/{visitId}/taskresults/sign/{taskId}/", Verbs = "GET")]
    public class GetSignTaskResult : IReturn<SignTaskResult>
    {
        public GetSignTaskResult()
        {
        }

        public GetSignTaskResult(string visitId, string taskId)
        {
            this.visitId = visitId;
            this.taskId = taskId;
        }

        public string visitId { get; set; }

        public string taskId { get; set; }
    }


    [Route("/visits/{visitId}/taskresults/sign/", Verbs = "POST")]
    public class AddSignTaskResult : IReturn<SignTaskResult>
    {
        public AddSignTaskResult()
        {
        }

        /// <summary>
        /// visitId is copied from the result so that the {visitId} route segment is filled; a null
        /// resultToAdd throws here.
        /// </summary>
        public AddSignTaskResult(SignTaskResult resultToAdd)
        {
            result = resultToAdd;
            visitId = resultToAdd.visitId;
        }

        public string visitId { get; set; }

        public SignTaskResult result { get; set; }
    } 

    /// <summary>
    /// Shares its path with GetSignTaskResult and differs only by the POST verb; its constructor
    /// copies just the two ids, not any picture data.
    /// </summary>
    [Route("/visits/{visitId}/taskresults/sign/{taskId}/", Verbs = "POST")]
    public class AddSignPicture : IReturn<SignTaskResult>
    {
        public AddSignPicture()
        {
        }

        public AddSignPicture(SignTaskResult str)
        {
            visitId = str.visitId;
            taskId = str.taskId;
        }

        public string visitId { get; set; }

        public string taskId { get; set; }
    }

    [Route("/visits/{visitId}/taskresults/sign/", Verbs = "GET")]
    public class GetSignTaskResults : IReturn<IList<SignTaskResult>>
    {
        public GetSignTaskResults()
        {
        }

        public GetSignTaskResults(string visitId)
        {
            this.visitId = visitId;
        }

        public string visitId { get; set; }
    }
}
