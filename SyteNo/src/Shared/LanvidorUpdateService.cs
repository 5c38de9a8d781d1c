/*
 * Uploads single parts of one stored visit to the web service. Each public method opens its own
 * JSON client, logs in on it, wraps the given local visit in a VisitRequest over the shared
 * database, sends one request and then records the service's answer locally, mostly its sent date.
 * The login has to run on the same client before the send. Local marking happens only after the
 * send returns, so a failing send throws before anything is marked.
 */
using System;
using System.IO;
using System.Linq;
using AppApi.ServiceModel.Requests;
using AppApi.ServiceModel.Responses;
using ServiceStack.ServiceClient.Web;
using SyteNo;
using SyteNo.Classfiles.SQLite;

namespace Shared
{
	/// <summary>
	/// sends the data of a visit to the service, built from the database as VisitRequest builds it,
	/// and writes back the ids and dates of the answers
	/// </summary>
	public static class LanvidorUpdateService
	{
		public static string Authenticate(JsonServiceClient client)
		{
			return DatenSenden.Authenticate(client);
		}

		/// <summary>
		/// Logs in first so the session sits on this client, then builds the request with default
		/// upload settings; the login's return value is not used.
		/// </summary>
		static VisitRequest Request(JsonServiceClient client, int dbVisitId)
		{
			Authenticate(client);
			return new VisitRequest(Constants.db, client, new UploadSettings(), dbVisitId);
		}

		public static void AddNewVisit(int dbVisitId)
		{
			var client = new JsonServiceClient(Constants.WebServiceUrl);
			var request = Request(client, dbVisitId);

			// Sends the visit with argument 0 and stores the returned sent date and service visit
			// id against the local visit.
			Visit response = client.Send<Visit>(request.CreateAddVisitRequest(0));
			request.MarkVisitSent(response.sentDate.Value, response.visitId);
		}

		public static void AddNewVisitPlattform(int dbVisitId)
		{
			var client = new JsonServiceClient(Constants.WebServiceUrl);
			var request = Request(client, dbVisitId);
			// The visit is built as in AddNewVisit, then copied field by field into a
			// VisitPlattform tagged "Android".
			Visit v = request.CreateAddVisitRequest(0).visit;

			VisitPlattform response = client.Send<VisitPlattform>(new AddVisitPlattform(new VisitPlattform()
			{
				contactFunction = v.contactFunction,
				contactName = v.contactName,
				createDate = v.createDate,
				finishedDate = v.finishedDate,
				importantInformation = v.importantInformation,
				jobId = v.jobId,
				Notes = v.Notes,
				userID = v.userID,
				visitDate = v.visitDate,
				visitGuid = v.visitGuid,
				visitId = v.visitId,
				visitTypeId = v.visitTypeId,
				plattform = "Android"
			}));
			request.MarkVisitSent(response.sentDate.Value, response.visitId);
		}

		public static void AddNewQuestionTask(string taskId, string dbVisitId, string visitId, string jobId)
		{
			var client = new JsonServiceClient(Constants.WebServiceUrl);
			// The local visit id arrives as text; a non-numeric value makes int.Parse throw before
			// anything is sent.
			var request = Request(client, int.Parse(dbVisitId));

			QuestionTaskResult response = client.Send<QuestionTaskResult>(request.CreateAddQuestionTaskResult(taskId));
			request.MarkTaskSent(taskId, response.sentDate.Value);
		}

		public static void AddNewPhoto(string taskId, string dbVisitId, string visitId, string jobId)
		{
			var client = new JsonServiceClient(Constants.WebServiceUrl);
			var request = Request(client, int.Parse(dbVisitId));

			PhotoTaskResult response = client.Send<PhotoTaskResult>(request.CreateAddPhotoTaskResult(taskId));
			request.MarkTaskSent(taskId, response.sentDate.Value);
		}

		/// <summary>
		/// sends the sign result, then the picture of the signature unless it was denied
		/// </summary>
		public static void AddNewSignature(string taskId, string dbVisitId, string visitId, string jobId)
		{
			var client = new JsonServiceClient(Constants.WebServiceUrl);
			var request = Request(client, int.Parse(dbVisitId));
			var db = Constants.db;

			SignTaskResult response = client.Send<SignTaskResult>(request.CreateAddSignTaskResult(taskId));
			request.MarkTaskSent(taskId, response.sentDate.Value);

			// The signature row is found by local visit id and task id; First throws if there is
			// none.
			var sign = db.Table<DBSignTask>().Where(x => x.dbVisitId == dbVisitId && x.taskId == taskId).First();
			sign.sentDate = response.sentDate;
			if (!sign.isSignDenied)
			{
				// The picture goes to the upload URL taken from the result response, with the
				// stored signature file as the body.
				SignTaskResult picture = client.PostFileWithRequest<SignTaskResult>(response.PictureUploadUrl(), new FileInfo(sign.signPath), new AddSignPicture(response));
				sign.pictureSentDate = picture.pictureSentDate;
			}
			// Written back in both cases, so a denied signature still keeps its sent date.
			db.Update(sign);
		}

		/// <summary>
		/// sends what is left of the visit and finishes it, then marks it uploaded
		/// </summary>
		public static void FinalizeVisit(string dbVisitId, string jobId)
		{
			var client = new JsonServiceClient(Constants.WebServiceUrl);
			Request(client, int.Parse(dbVisitId)).Execute();

			var db = Constants.db;
			int id = int.Parse(dbVisitId);
			var visit = db.Table<DBVisit>().Where(x => x.dbVisitId == id).First();
			// Only a finished visit is flagged as uploaded; an open one keeps its flag.
			if (visit.finishedDate.HasValue)
			{
				visit.isVisitTaskUploaded = true;
				db.Update(visit);
			}
		}
	}
}
