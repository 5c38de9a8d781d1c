/*
 * Request DTOs for the service's POST calls, each binding a ServiceStack route and verb to a class
 * whose IReturn<T> names the response type a typed client deserializes. AddVisit and
 * AddVisitPlattform carry a whole visit object in the body. FinishVisit takes its visitId from the
 * {visitId} path segment, and AddZipPhotos and AddBackup carry no fields at all.
 */
using AppApi.ServiceModel.Responses;
using ServiceStack.ServiceHost;

namespace AppApi.ServiceModel.Requests
{
    [Route("/resendedPhotos/", "POST")]
    public class AddZipPhotos : IReturn<ZipPhotos>
    {
        public AddZipPhotos()
        {
        }
    }

    [Route("/visits/{visitId}/finish", "POST")]
    public class FinishVisit : IReturn<Visit>
    {
        public FinishVisit(string visitId)
        {
            this.visitId = visitId;
        }

        public string visitId { get; set; }
    }
    [Route("/visits/", "POST")]
    public class AddVisit : IReturn<Visit>
    {
        /// <summary>
        /// Parameterless constructor so a serializer can create the request before it fills visit.
        /// </summary>
        public AddVisit()
        {
        }

        public AddVisit(Visit visitToAdd)
        {
            visit = visitToAdd;
        }

        public Visit visit { get; set; }
    }
    [Route("/visitsplattform/", "POST")]
    public class AddVisitPlattform : IReturn<VisitPlattform>
    {
        public AddVisitPlattform()
        {
        }

        public AddVisitPlattform(VisitPlattform visitToAdd)
        {
            visit = visitToAdd;
        }

        public VisitPlattform visit { get; set; }
    }
    [Route("/backups/", "POST")]
    public class AddBackup : IReturn<Backup>
    {
        public AddBackup()
        {
        }
    }
}
