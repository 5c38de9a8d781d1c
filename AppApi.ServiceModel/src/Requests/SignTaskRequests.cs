/*
 * Declares the ServiceStack GET request DTOs for sign tasks: all tasks, the tasks of one project,
 * or a single task by id, each answered with SignTask data.
 */
using System.Collections.Generic;
using AppApi.ServiceModel.Responses;
using ServiceStack.ServiceHost;

namespace AppApi.ServiceModel.Requests
{
    [Route ("/tasks/sign/", Verbs = "GET")]
    public class GetAllSignTasks : IReturn<IList<SignTask>>
    {

    }

    [Route ("/projects/{projectId}/tasks/sign/", Verbs = "GET")]
    public class GetProjectSignTasks : IReturn<IList<SignTask>>
    {
        public string projectId { get; set; }
    }

    [Route ("/tasks/sign/{taskId}", Verbs = "GET")]
    public class GetSignTask : IReturn<SignTask>
    {
        public string taskId { get; set; }
    }

}
