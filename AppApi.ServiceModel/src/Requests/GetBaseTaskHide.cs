/*
 * GET request for task-hide entries. projektID is not in the route, so it is sent as a query
 * value.
 */
using System.Collections.Generic;
using ServiceStack.ServiceHost;
using AppApi.ServiceModel.Responses;

namespace AppApi.ServiceModel.Requests
{
    [Route("/baseTaskHide/", Verbs = "GET")]
    public class GetBaseTaskHide : IReturn<IList<BaseTaskHide>>
    {
        public string projektID { get; set; }
    }
}
