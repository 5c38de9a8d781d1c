// Stand-in for the AppApi web service: the seed data (data.json) and the state of one run, in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using AppApi.ServiceModel.Responses;
using ServiceStack.Text;

namespace AppApiServer
{
    public class SeedUser
    {
        public string userId { get; set; }
        public string userName { get; set; }
        public string password { get; set; }
    }

    public class Data
    {
        public List<SeedUser> users { get; set; } = new List<SeedUser>();
        public List<Project> projects { get; set; } = new List<Project>();
        public List<string> landeviaProjects { get; set; } = new List<string>();
        public List<isTaskLandeviaOrder> taskLandeviaOrders { get; set; } = new List<isTaskLandeviaOrder>();
        public Dictionary<string, List<LandeviaArtikel>> landeviaArtikel { get; set; } = new Dictionary<string, List<LandeviaArtikel>>();
        public List<Store> stores { get; set; } = new List<Store>();
        public List<string> inactiveJobs { get; set; } = new List<string>();
        public List<BaseTaskHide> baseTaskHide { get; set; } = new List<BaseTaskHide>();
        public List<ProjectDecreasePhotos> projectDecreasePhotos { get; set; } = new List<ProjectDecreasePhotos>();
        public List<PhotoTask> photoTasks { get; set; } = new List<PhotoTask>();
        public List<PhotoCatHide> photoCatHide { get; set; } = new List<PhotoCatHide>();
        public List<QuestionTask> questionTasks { get; set; } = new List<QuestionTask>();
        public Dictionary<string, List<QuestionVisible>> questionVisible { get; set; } = new Dictionary<string, List<QuestionVisible>>();
        public Dictionary<string, List<QuestionStandardValue>> questionStandardValues { get; set; } = new Dictionary<string, List<QuestionStandardValue>>();
        public Dictionary<string, List<QuestionLeadTime>> leadTimes { get; set; } = new Dictionary<string, List<QuestionLeadTime>>();
        public List<Visit> visits { get; set; } = new List<Visit>();
        public List<QuestionTaskResult> questionResults { get; set; } = new List<QuestionTaskResult>();
        public List<SignTaskResult> signResults { get; set; } = new List<SignTaskResult>();
        public List<PhotoTaskResult> photoResults { get; set; } = new List<PhotoTaskResult>();

        /// <summary>uploaded files: photos by guid, sign pictures by visit and task, zip packages</summary>
        public Dictionary<string, byte[]> files = new Dictionary<string, byte[]>();
        public List<byte[]> zipPackages = new List<byte[]>();
        public Dictionary<string, string> sessions = new Dictionary<string, string>();

        public static Data Load(string path)
        {
            return JsonSerializer.Deserialize<Data>(File.ReadAllText(path), JsonOptions.Default);
        }

        public IEnumerable<Job> Jobs
        {
            get { return projects.SelectMany(p => p.jobs); }
        }

        public Visit FindVisit(string visitId)
        {
            return visits.FirstOrDefault(v => v.visitId == visitId);
        }

        public string NextVisitId()
        {
            return (visits.Select(v => int.TryParse(v.visitId, out var n) ? n : 0).DefaultIfEmpty(5000).Max() + 1).ToString();
        }
    }
}
