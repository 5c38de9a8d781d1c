/*
 * Job record that links a project (projectId) and a store (storeId) over a start and end date,
 * with description and contact texts and the relevant tasks. It overrides no equality, so two Job
 * objects compare by reference, and relevantTasks stays null unless it is set.
 */
using System;
using System.Collections.Generic;

namespace AppApi.ServiceModel.Responses
{
    public class Job
    {
        public string jobId { get; set; }
        public string projectId { get; set; }
        public DateTime startDate { get; set; }
        public DateTime endDate { get; set; }
        public string shortDescription { get; set; }
        public string longDescription { get; set; }
        public string jobAlert { get; set; }
        public string contactPerson { get; set; }
        public string telephone { get; set; }
        public string shownId { get; set; }
        public string storeInfo { get; set; }
        public string storeId { get; set; }
        public IList<BaseTask> relevantTasks { get; set; }

        public Job()
        {

        }
    }
}
