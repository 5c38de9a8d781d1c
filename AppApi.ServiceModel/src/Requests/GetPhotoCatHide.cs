/*
 * GET request answered with PhotoCatHide entries; taskID is absent from the route, so ServiceStack
 * sends it as a query parameter.
 */
using System.Collections.Generic;
using AppApi.ServiceModel.Responses;
using ServiceStack;
using ServiceStack.ServiceHost;

namespace AppApi.ServiceModel.Requests
{
    [Route("/photoCatHide/", "GET")]
    public class GetPhotoCatHide : IReturn<IList<PhotoCatHide>>
    {
        public string taskID { get; set; }

    }
}
