/*
 * Result for one task, keyed by taskId and counted as sent once sentDate holds a value. Equality
 * and hashing use taskId only, so two results for the same task are equal even when one is sent
 * and the other is not.
 */
using System;

namespace AppApi.ServiceModel.Responses
{
    public class BaseTaskResult
    {
        public string taskId { get; set; }
        public DateTime? sentDate { get; set; }

        /// <summary>
        /// Runs the parameterless constructor first, then copies taskId from bt. A null bt throws a
        /// NullReferenceException.
        /// </summary>
        public BaseTaskResult(BaseTask bt)
            : this()
        {
            this.taskId = bt.taskId;
        }
        public BaseTaskResult()
        {
            sentDate = null;
        }
        public override bool Equals(object obj)
        {
            return obj is BaseTaskResult && ((BaseTaskResult)obj).taskId == this.taskId;
        }
        public override int GetHashCode()
        {
            return (this.taskId ?? string.Empty).GetHashCode();
        }
        public bool Sent()
        {
            return sentDate.HasValue;
        }
    }
}
