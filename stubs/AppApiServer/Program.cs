// Stand-in for the AppApi web service: the routes the app calls (ASP.NET Core minimal API), and only those.
// POST /auth opens a session (cookie ss-id); every other route needs it, /resendedPhotos takes Basic auth.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using AppApi.ServiceModel.Requests;
using AppApi.ServiceModel.Responses;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using ServiceStack.Common.ServiceClient.Web;
using ServiceStack.Text;

namespace AppApiServer
{
    public static class Server
    {
        public static void Main(string[] args)
        {
            Build(args, Data.Load(Path.Combine(AppContext.BaseDirectory, "data.json"))).Run();
        }

        public static WebApplication Build(string[] args, Data data)
        {
            var app = WebApplication.CreateBuilder(args).Build();
            var gate = new object();

            app.Use(async (ctx, next) =>
            {
                var path = ctx.Request.Path.Value.TrimEnd('/');
                bool allowed = path == "/auth"
                    || (path == "/resendedPhotos" ? BasicUser(ctx, data) != null : User(ctx, data) != null);
                if (!allowed)
                {
                    ctx.Response.StatusCode = 401;
                    return;
                }
                lock (gate)
                {
                    next(ctx).GetAwaiter().GetResult();
                }
            });

            app.MapPost("/auth", (HttpContext ctx) =>
            {
                var auth = Read<Auth>(ctx);
                var user = data.users.FirstOrDefault(u => u.userName == auth.UserName && u.password == auth.Password);
                if (user == null)
                    return Results.Text("Ungültiger Benutzername oder Passwort", statusCode: 401);
                var session = Guid.NewGuid().ToString("N");
                data.sessions[session] = user.userId;
                ctx.Response.Cookies.Append("ss-id", session);
                return Json(new AuthResponse());
            });

            // ---- download
            app.MapGet("/projects/jobsActive/", () => Json(data.projects));
            app.MapGet("/stores/jobsActive/", () => Json(data.stores));
            app.MapGet("/jobs/inactive/", () => Json(data.Jobs.Where(j => data.inactiveJobs.Contains(j.jobId)).ToList()));
            app.MapGet("/jobs/{jobId}", (string jobId) => Found(data.Jobs.FirstOrDefault(j => j.jobId == jobId)));
            app.MapGet("/isProjektLandeviaOrder/", (HttpContext ctx) => Json(data.landeviaProjects.Contains(Query(ctx, "projektID"))));
            app.MapGet("/isTaskLandeviaOrder/", (HttpContext ctx) => Json(data.taskLandeviaOrders.FirstOrDefault(o => o.projektID == Query(ctx, "projektID") && o.taskID == Query(ctx, "taskID"))));
            app.MapGet("/landeviaArtikel/", (HttpContext ctx) => Json(ByTask(data.landeviaArtikel, Query(ctx, "taskID"))));
            app.MapGet("/baseTaskHide/", (HttpContext ctx) => Json(data.baseTaskHide.Where(h => h.projektID == Query(ctx, "projektID")).ToList()));
            app.MapGet("/projectdecreasephotos/{projectId}", (string projectId) => Found(data.projectDecreasePhotos.FirstOrDefault(p => p.projectID == projectId)));
            app.MapGet("/tasks/photo/", () => Json(data.photoTasks));
            app.MapGet("/photoCatHide/", (HttpContext ctx) => Json(data.photoCatHide.Where(h => h.taskID == Query(ctx, "taskID")).ToList()));
            app.MapGet("/tasks/question/", () => Json(data.questionTasks));
            app.MapGet("/questionvisible/all/", (HttpContext ctx) => Json(ByTask(data.questionVisible, Query(ctx, "taskID"))));
            app.MapGet("/questionstandardvalue/all/", (HttpContext ctx) => Json(ByTask(data.questionStandardValues, Query(ctx, "taskID"))));
            app.MapGet("/leadTimeQuestions/", (HttpContext ctx) => Json(ByTask(data.leadTimes, Query(ctx, "taskID"))));
            app.MapGet("/taskresults/question/", (HttpContext ctx) => Json(OwnResults(ctx, data, data.questionResults)));
            app.MapGet("/taskresults/sign/", (HttpContext ctx) => Json(OwnResults(ctx, data, data.signResults)));
            app.MapGet("/taskresults/photo/", (HttpContext ctx) => Json(OwnResults(ctx, data, data.photoResults)));

            // ---- visits
            app.MapGet("/visits/", (HttpContext ctx) => Json(data.visits.Where(v => v.userID == User(ctx, data) && Matches(v, Query(ctx, "visitStateFilter"))).ToList()));
            app.MapGet("/visits/{visitId}", (HttpContext ctx, string visitId) =>
            {
                var visit = data.FindVisit(visitId);
                return Found(visit != null && Matches(visit, Query(ctx, "visitStateFilter")) ? visit : null);
            });
            app.MapGet("/visits/byguid/{visitGuid}", (Guid visitGuid) => Found(data.visits.FirstOrDefault(v => v.visitGuid == visitGuid)));
            app.MapPost("/visits/", (HttpContext ctx) => Json(AddVisit(ctx, data, Read<AddVisit>(ctx).visit)));
            app.MapPost("/visitsplattform/", (HttpContext ctx) =>
            {
                var posted = Read<AddVisitPlattform>(ctx).visit;
                var visit = AddVisit(ctx, data, Convert<Visit>(posted));
                var answer = Convert<VisitPlattform>(visit);
                answer.plattform = posted.plattform;
                return Json(answer);
            });
            app.MapPost("/visits/{visitId}/finish", (string visitId) =>
            {
                var visit = data.FindVisit(visitId);
                if (visit != null && !visit.finishedDate.HasValue)
                    visit.finishedDate = DateTime.Now;
                return Found(visit);
            });

            // ---- task results
            app.MapPost("/visits/{visitId}/taskresults/question/", (HttpContext ctx, string visitId) => AddResult(data, data.questionResults, visitId, Read<AddQuestionTaskResult>(ctx).result));
            app.MapPost("/visits/{visitId}/taskresults/sign/", (HttpContext ctx, string visitId) => AddResult(data, data.signResults, visitId, Read<AddSignTaskResult>(ctx).result));
            app.MapPost("/visits/{visitId}/taskresults/photo/", (HttpContext ctx, string visitId) =>
            {
                var result = Read<AddPhotoTaskResult>(ctx).result;
                var old = data.photoResults.FirstOrDefault(r => r.visitId == visitId && r.taskId == result.taskId);
                if (old != null)
                    foreach (var photo in result.photoList)
                        photo.photoSentDate = old.photoList.FirstOrDefault(p => p.photoGuid == photo.photoGuid)?.photoSentDate;
                return AddResult(data, data.photoResults, visitId, result);
            });
            app.MapGet("/visits/{visitId}/taskresults/question/{taskId}/", (string visitId, string taskId) => Found(data.questionResults.FirstOrDefault(r => r.visitId == visitId && r.taskId == taskId)));
            app.MapGet("/visits/{visitId}/taskresults/sign/{taskId}/", (string visitId, string taskId) => Found(data.signResults.FirstOrDefault(r => r.visitId == visitId && r.taskId == taskId)));
            app.MapGet("/visits/{visitId}/taskresults/photo/{taskId}/", (string visitId, string taskId) => Found(data.photoResults.FirstOrDefault(r => r.visitId == visitId && r.taskId == taskId)));
            app.MapPost("/visits/{visitId}/taskresults/sign/{taskId}/", (HttpContext ctx, string visitId, string taskId) =>
            {
                var result = data.signResults.FirstOrDefault(r => r.visitId == visitId && r.taskId == taskId);
                var file = UploadedFile(ctx);
                if (result == null || file == null)
                    return Results.NotFound();
                data.files["sign/" + visitId + "/" + taskId] = file;
                result.pictureSentDate = DateTime.Now;
                return Json(result);
            });
            app.MapPost("/visits/{visitId}/taskresults/photo/{taskId}/{photoGuid}/", (HttpContext ctx, string visitId, string taskId, Guid photoGuid) =>
            {
                var result = data.photoResults.FirstOrDefault(r => r.visitId == visitId && r.taskId == taskId);
                var photo = result?.photoList.FirstOrDefault(p => p.photoGuid == photoGuid);
                var file = UploadedFile(ctx);
                if (photo == null || file == null)
                    return Results.NotFound();
                data.files["photo/" + photoGuid.ToString("N")] = file;
                photo.photoSentDate = DateTime.Now;
                return Json(photo);
            });
            app.MapPost("/resendedPhotos/", (HttpContext ctx) =>
            {
                var file = UploadedFile(ctx);
                if (file == null)
                    return Results.BadRequest();
                data.zipPackages.Add(file);
                return Json(new ZipPhotos(BasicUser(ctx, data).userId));
            });
            return app;
        }

        static Visit AddVisit(HttpContext ctx, Data data, Visit posted)
        {
            var visit = data.visits.FirstOrDefault(v => v.visitGuid == posted.visitGuid);
            if (visit != null)
                return visit;
            posted.visitId = data.NextVisitId();
            posted.userID = User(ctx, data);
            posted.sentDate = DateTime.Now;
            posted.finishedDate = null;
            data.visits.Add(posted);
            return posted;
        }

        static IResult AddResult<T>(Data data, List<T> results, string visitId, T result) where T : TaskResult
        {
            if (data.FindVisit(visitId) == null)
                return Results.NotFound();
            result.visitId = visitId;
            result.sentDate = DateTime.Now;
            results.RemoveAll(r => r.visitId == visitId && r.taskId == result.taskId);
            results.Add(result);
            return Json(result);
        }

        static List<T> OwnResults<T>(HttpContext ctx, Data data, List<T> results) where T : TaskResult
        {
            var own = data.visits.Where(v => v.userID == User(ctx, data)).Select(v => v.visitId).ToList();
            return results.Where(r => own.Contains(r.visitId)).ToList();
        }

        static bool Matches(Visit visit, string filter)
        {
            if (filter == VisitStateFilter.FinishedOnly.ToString())
                return visit.finishedDate.HasValue;
            if (filter == VisitStateFilter.UnfinishedOnly.ToString())
                return !visit.finishedDate.HasValue;
            return true;
        }

        static string User(HttpContext ctx, Data data)
        {
            var session = ctx.Request.Cookies["ss-id"];
            return session != null && data.sessions.TryGetValue(session, out var userId) ? userId : null;
        }

        static SeedUser BasicUser(HttpContext ctx, Data data)
        {
            var header = ctx.Request.Headers.Authorization.ToString();
            if (!header.StartsWith("Basic "))
                return null;
            var parts = Encoding.ASCII.GetString(System.Convert.FromBase64String(header.Substring(6))).Split(':', 2);
            return data.users.FirstOrDefault(u => parts.Length == 2 && u.userName == parts[0] && u.password == parts[1]);
        }

        static byte[] UploadedFile(HttpContext ctx)
        {
            if (!ctx.Request.HasFormContentType)
                return null;
            var file = ctx.Request.ReadFormAsync().GetAwaiter().GetResult().Files.FirstOrDefault();
            if (file == null)
                return null;
            using (var memory = new MemoryStream())
            {
                file.CopyTo(memory);
                return memory.ToArray();
            }
        }

        static string Query(HttpContext ctx, string name)
        {
            return ctx.Request.Query[name].ToString();
        }

        static List<T> ByTask<T>(Dictionary<string, List<T>> byTask, string taskId)
        {
            return byTask.TryGetValue(taskId ?? "", out var list) ? list : new List<T>();
        }

        static T Read<T>(HttpContext ctx)
        {
            using (var reader = new StreamReader(ctx.Request.Body))
                return JsonSerializer.Deserialize<T>(reader.ReadToEndAsync().GetAwaiter().GetResult(), JsonOptions.Default);
        }

        static T Convert<T>(object value)
        {
            return JsonSerializer.Deserialize<T>(JsonSerializer.Serialize(value, value.GetType(), JsonOptions.Default), JsonOptions.Default);
        }

        static IResult Found(object value)
        {
            return value == null ? Results.NotFound() : Json(value);
        }

        static IResult Json(object value)
        {
            return Results.Json(value, JsonOptions.Default);
        }
    }
}
