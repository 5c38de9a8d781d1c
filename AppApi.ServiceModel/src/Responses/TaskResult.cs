/*
 * Task result within one visit, identified by taskId plus visitId. sentDate stays null until the
 * result is sent, and Sent reports whether it is set.
 */
using System;

namespace AppApi.ServiceModel.Responses
{
    public class TaskResult
    {
        public string taskId { get; set; }
        public string visitId { get; set; }
        public DateTime? sentDate { get; set; }

        public TaskResult()
        {
            sentDate = null;
        }

        public override int GetHashCode()
        {
            // Example: ("ab","c") and ("a","bc") both join to "abc" and share a hash. Equals then
            // separates them by comparing each id.
            return ((this.taskId ?? string.Empty) + (this.visitId ?? string.Empty)).GetHashCode();
        }

        public override bool Equals(object obj)
        {
            if (this == obj)
                return true;

            if (obj == null)
                return false;

            // GetType comparison instead of is, so a derived instance never equals a TaskResult.
            if (obj.GetType() != this.GetType())
                return false;

            return ((TaskResult)obj).taskId == this.taskId && ((TaskResult)obj).visitId == this.visitId;
        }

        public bool Sent()
        {
            return sentDate.HasValue;
        }
    }
}
