/*
 * Task-and-visit pair identified by both taskId and visitId. sentDate records when it was sent,
 * and Sent reports whether that has happened.
 */
using System;

namespace AppApi.ServiceModel.Responses
{
    public class ExpectedTaskResult 
    {
        public string taskId { get; set; }
        public string visitId { get; set; }
        public DateTime? sentDate { get; set; }

        public ExpectedTaskResult()
        {
            sentDate = null;
        }

        public override int GetHashCode()
        {
            // Hashes the joined ids, so taskId "ab" with visitId "c" and taskId "a" with visitId
            // "bc" share a hash. Equals still tells them apart.
            return ((this.taskId ?? string.Empty) + (this.visitId ?? string.Empty)).GetHashCode();
        }

        public override bool Equals(object obj)
        {
            if (this == obj)
                return true;

            if (obj == null)
                return false;

            // Exact type match rather than is, so an instance of a derived type is never equal to
            // this one.
            if (obj.GetType() != GetType())
                return false;

            return ((ExpectedTaskResult)obj).taskId == taskId && ((ExpectedTaskResult)obj).visitId == visitId;
        }

        public bool Sent()
        {
            return sentDate.HasValue;
        }
    }
}
