/*
 * Task description whose identity is taskId alone: Equals compares only taskId, and GetHashCode
 * hashes a null id as empty, so two tasks without an id are equal and hash alike.
 */
using System;

namespace AppApi.ServiceModel.Responses
{
    public class BaseTask
    {
        /// <summary>
        /// Private setter, so taskType is fixed by the constructor and cannot be changed from
        /// outside the class.
        /// </summary>
        public string taskType { get; private set; }
        public string taskId { get; set; }
        public string taskName { get; set; }
        public string taskDescription { get; set; }

        public BaseTask(string taskType)
        {
            this.taskType = taskType;
        }

        public override bool Equals(object obj)
        {
            return obj is BaseTask && ((BaseTask)obj).taskId == this.taskId;
        }

        public override int GetHashCode()
        {
            return (this.taskId ?? string.Empty).GetHashCode();
        }
    }
}
