/*
 * Project record that holds its tasks, jobs and visit types as lists. Its identity is projectId
 * alone, and a null id is hashed as empty. The lists start null because the constructor sets
 * nothing.
 */
using System;
using System.Collections.Generic;

namespace AppApi.ServiceModel.Responses
{
    public class Project
    {
        public string projectId { get; set; }
        public string projectName { get; set; }
        public string customerName { get; set; }
        public DateTime startDate { get; set; }
        /// <summary>
        /// Nullable, unlike startDate, so a project can have no end date.
        /// </summary>
        public DateTime? endDate { get; set; }
        public IList<BaseTask> availableTasks { get; set; }
        public IList<Job> jobs { get; set; }
        public IList<VisitType> visitTypes { get; set; }

        public override bool Equals(object obj)
        {
            return obj is Project && ((Project)obj).projectId == this.projectId;
        }

        public override int GetHashCode()
        {
            return (projectId ?? string.Empty).GetHashCode();
        }

        public Project()
        {

        }
    }
}
