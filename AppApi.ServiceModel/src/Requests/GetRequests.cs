/*
 * GET request DTOs, one class per endpoint, each tying a ServiceStack route to the response type
 * named in its IReturn<T>. A property whose name matches a {placeholder} in the route is filled
 * from the path. The rest, such as questionId or taskID, arrive as query-string parameters. The
 * visit queries share VisitStateFilter, and their constructors set it to All, so a request that
 * omits it is not filtered.
 */
using System;
using System.Collections.Generic;
using AppApi.ServiceModel.Responses;
using ServiceStack.ServiceHost;

namespace AppApi.ServiceModel.Requests
{
    /// <summary>
    /// questionId is not part of the route, so a caller sends it as ?questionId=... on
    /// /questionvisible/.
    /// </summary>
    [Route("/questionvisible/", "GET")]
    public class GetQuestionVisible : IReturn<QuestionVisible>
    {
        public string questionId { get; set; }
    }

    /// <summary>
    /// List form of GetQuestionVisible, selected by a taskID in the query string instead of a
    /// single questionId.
    /// </summary>
    [Route("/questionvisible/all/", "GET")]
    public class GetAllQuestionsVisible : IReturn<IList<QuestionVisible>>
    {
        public string taskID { get; set; }
    }

    [Route("/questionstandardvalue/", "GET")]
    public class GetQuestionStandardValue : IReturn<QuestionStandardValue>
    {
        public string questionId { get; set; }
    }

    [Route("/questionstandardvalue/all/", "GET")]
    public class GetAllQuestionsStandardValues : IReturn<IList<QuestionStandardValue>>
    {
        public string taskID { get; set; }
    }

    [Route("/projectdecreasephotos/{projectid}", "GET")]
    public class GetProjectDecreasePhotos : IReturn<ProjectDecreasePhotos>
    {
        public string projectId { get; set; }
    }

    /// <summary>
    /// Both ids travel in the query string, so the caller must use the exact spellings projektID
    /// and taskID as parameter names.
    /// </summary>
    [Route("/landeviaArtikel/", "GET")]
    public class GetLandeviaArtikel : IReturn<IList<LandeviaArtikel>>
    {
        public string projektID { get; set; }
        public string taskID { get; set; }
    }

    /// <summary>
    /// Returns one isTaskLandeviaOrder object, which carries the same two ids plus two boolean
    /// flags.
    /// </summary>
    [Route("/isTaskLandeviaOrder/", "GET")]
    public class GetTaskIsLandeviaOrder : IReturn<isTaskLandeviaOrder>
    {
        public string projektID { get; set; }
        public string taskID { get; set; }
    }

    /// <summary>
    /// Unlike the task-level query, this one replies with a bare Boolean instead of a wrapper
    /// object.
    /// </summary>
    [Route("/isProjektLandeviaOrder/", "GET")]
    public class GetProjektIsLandeviaOrder : IReturn<Boolean>
    {
        public string projektID { get; set; }
    }
    /// <summary>
    /// No properties: the route alone picks the result, as in the other empty requests that follow.
    /// </summary>
    [Route("/jobs/", "GET")]
    public class GetAllJobs : IReturn<IList<Job>>
    {
    }
    [Route("/projects/jobsActive/", "GET")]
    public class GetAllProjectsJobsActive : IReturn<IList<Project>>
    {
    }

    [Route("/stores/jobsActive/", "GET")]
    public class GetAllStoresJobsActive : IReturn<IList<Store>>
    {
    }

    [Route("/jobs/inactive/", "GET")]
    public class GetAllJobsInActive : IReturn<IList<Job>>
    {
    }

    [Route("/projects/", "GET")]
    public class GetAllProjects : IReturn<IList<Project>>
    {
    }

    [Route("/stores/", "GET")]
    public class GetAllStores : IReturn<IList<Store>>
    {
    }

    /// <summary>
    /// projectId is bound from the {projectId} segment, so /projects/42/jobs/active/ sets it to
    /// "42".
    /// </summary>
    [Route("/projects/{projectId}/jobs/active/", "GET")]
    public class GetProjectJobsActive : IReturn<IList<Job>>
    {
        public string projectId { get; set; }
    }

    [Route("/appmessages", "GET")]
    public class GetAllAppMessages : IReturn<IList<AppMessage>>
    {
    }

    [Route("/tasks/", "GET")]
    public class GetAllTasks : IReturn<IList<BaseTask>>
    {
    }

    [Route("/visits/", "GET")]
    public class GetAllVisits : IReturn<List<Visit>>
    {
        public GetAllVisits()
        {
            // All is also the enum's zero value, so this assignment only makes the default
            // explicit, and it keeps meaning All even if the enum members are reordered.
            visitStateFilter = VisitStateFilter.All;
        }
        public VisitStateFilter visitStateFilter { get; set; }
    }

    /// <summary>
    /// jobId comes from the path, while visitStateFilter is not in the route and is read from the
    /// query string.
    /// </summary>
    [Route("/jobs/{jobId}/visits/", "GET")]
    public class GetJobVisits : IReturn<List<Visit>>
    {
        public GetJobVisits()
        {
            visitStateFilter = VisitStateFilter.All;
        }
        public string jobId { get; set; }
        public VisitStateFilter visitStateFilter { get; set; }
    }

    [Route("/jobs/{jobId}/tasks/", "GET")]
    public class GetJobTasks : IReturn<IList<BaseTask>>
    {
        public string jobId { get; set; }
    }

    [Route("/jobs/{jobId}", "GET")]
    public class GetJob : IReturn<Job>
    {
        public string jobId { get; set; }
    }

    [Route("/projects/{projectId}/jobs/", "GET")]
    public class GetProjectJobs : IReturn<IList<Job>>
    {
        public string projectId { get; set; }
    }

    [Route("/projects/{projectId}", "GET")]
    public class GetProject : IReturn<Project>
    {
        public string projectId { get; set; }
    }

    [Route("/stores/{storeId}", "GET")]
    public class GetStore : IReturn<Store>
    {
        public string storeId { get; set; }
    }

    [Route("/tasks/{taskId}", "GET")]
    public class GetTask : IReturn<BaseTask>
    {
        public string taskId { get; set; }
    }

    [Route("/projects/{projectId}/tasks/", "GET")]
    public class GetProjectTasks : IReturn<IList<BaseTask>>
    {
        public string projectId { get; set; }
    }

    [Route("/projects/{projectId}/visittypes/", "GET")]
    public class GetProjectVisitTypes : IReturn<IList<VisitType>>
    {
        public string projectId { get; set; }
    }

    [Route("/projects/visittypes/{visitTypeId}", "GET")]
    public class GetVisitType : IReturn<VisitType>
    {
        public string visitTypeId { get; set; }
    }

    [Route("/visittypes/{visitTypeId}/tasks/", "GET")]
    public class GetVisitTypeTasks : IReturn<IList<VisitType>>
    {
        public string visitTypeId { get; set; }
    }

    /// <summary>
    /// Single-visit lookup that still carries the filter, which the constructor defaults to All as
    /// in the list queries.
    /// </summary>
    [Route("/visits/{visitId}", "GET")]
    public class GetVisit : IReturn<Visit>
    {
        public GetVisit()
        {
            visitStateFilter = VisitStateFilter.All;
        }
        public string visitId { get; set; }
        public VisitStateFilter visitStateFilter { get; set; }
    }

    /// <summary>
    /// Filter carried by GetAllVisits, GetJobVisits and GetVisit. All is the first member and is
    /// therefore also the value of an unset field.
    /// </summary>
    public enum VisitStateFilter
    {
        All,
        FinishedOnly,
        UnfinishedOnly
    }


    /// <summary>
    /// userName is taken from the path, so a name containing a slash or another reserved character
    /// must be URL-encoded by the caller.
    /// </summary>
    [Route("/users/{userName}", "GET")]
    public class GetUser : IReturn<User>
    {
        public string userName { get; set; }
    }

    [Route("/settings/", "GET")]
    public class GetSettings : IReturn<Settings>
    {
    }

    /// <summary>
    /// Finds a visit by the visitGuid that Visit's constructor generates, instead of by visitId,
    /// and the path segment must parse as a Guid.
    /// </summary>
    [Route("/visits/byguid/{visitGuid}", "GET")]
    public class GetVisitByGuid : IReturn<Visit>
    {
        public Guid visitGuid { get; set; }
    }
}
