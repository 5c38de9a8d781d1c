/*
 * Carries a visit type: its id and name, a flag for whether it completes the job, and the tasks
 * that belong to it.
 */
using System.Collections.Generic;

namespace AppApi.ServiceModel.Responses
{
    public class VisitType
    {
        public string visitTypeId { get; set; }
        public string visitTypeName { get; set; }
        public bool completesJob { get; set; }
        public IList<BaseTask> relevantTasks { get; set; }
    }
}
