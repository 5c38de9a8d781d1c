/*
 * Same fields, Guid generation and sent and finished checks as Visit, plus the plattform string.
 * It is a separate class rather than a subclass, so it cannot stand in for a Visit, and
 * AddVisitPlattform posts it on its own route.
 */
using System;

namespace AppApi.ServiceModel.Responses
{
    public class VisitPlattform
    {
        public VisitPlattform()
        {
            // As in Visit, every construction draws a new Guid, which incoming data can overwrite.
            visitGuid = Guid.NewGuid();
            sentDate = null;
            finishedDate = null;
        }

        public Guid visitGuid { get; set; }
        public string visitId { get; set; }
        public string jobId { get; set; }
        public string userID { get; set; }
        public string visitTypeId { get; set; }
        public string contactName { get; set; }
        public string contactFunction { get; set; }
        public DateTime visitDate { get; set; }
        public string Notes { get; set; }
        public bool importantInformation { get; set; }
        public DateTime createDate { get; set; }
        public DateTime? sentDate { get; set; }
        public bool Sent() { return sentDate.HasValue; }
        public DateTime? finishedDate { get; set; }
        public bool Finished() { return finishedDate.HasValue; }
        public string plattform { get; set; }
    }
}
