using System;

namespace AppApi.ServiceModel.Responses
{
    public class BaseTaskResult
    {
        public string taskId { get; set; }
        public DateTime? sentDate { get; set; }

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
            return ((BaseTaskResult)obj).taskId.Equals(this.taskId);
        }
        public bool Sent()
        {
            return sentDate.HasValue;
        }
    }
}
