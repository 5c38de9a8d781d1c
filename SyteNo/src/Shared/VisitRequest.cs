/*
 * Uploads one locally stored visit and its task results to the web service, and reconciles the
 * local SQLite rows with what the server reports. The constructor loads the visit and its task
 * rows once, and every later step works on those cached objects. Execute sends the visit first,
 * then each unsent task, and finally a FinishVisit request once every task has a sentDate.
 * VerifyState asks the server what it already holds and sets or clears the local sent and finished
 * markers to match. Each Mark method writes its row back immediately, so progress survives an
 * exception partway through.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ServiceStack.ServiceClient.Web;
using Android.Content;
using AppApi.ServiceModel.Requests;
using AppApi.ServiceModel.Responses;
using SQLite;
using System.Net;
using ServiceStack.ServiceInterface;
using Android.App;
using System.IO;
using Android.Graphics;
using SyteNo;
using SyteNo.Classfiles.SQLite;


namespace Shared
{
	internal class VisitRequest : ServiceRequest
	{
		private int dbVisitId;
		private DBVisit visit;
		/// <summary>
		/// Cached task rows of this visit. The Mark methods change these same objects and persist
		/// them, so NeedsExecution and Execute see the updates without reading the database again.
		/// </summary>
		private List<DBVisitTasks> tasks;

		/// <summary>
		/// Reads the visit at construction, so an unknown id fails here with
		/// ArgumentOutOfRangeException rather than during Execute.
		/// </summary>
		public VisitRequest(SQLite.SQLiteConnection db, ServiceStack.ServiceClient.Web.JsonServiceClient client, UploadSettings settings, int _dbvisitid) : base(client, db, settings, RequestType.Visit, 1, _dbvisitid.ToString())
		{
			this.dbVisitId = _dbvisitid;

			ReadFromDatabase();
		}

		/// <summary>
		/// Only visits marked final qualify. Example: a final visit that is sent and finished, with
		/// one of three tasks lacking a sentDate, gives true; with all three sent it gives false; a
		/// final visit never sent gives true.
		/// </summary>
		public override bool NeedsExecution
		{
			get
			{
				if (this.visit.isFinal)
				{
					if (this.visit.sentDate.HasValue && this.visit.finishedDate.HasValue)
					{
						return tasks.Where(t => t.sentDate.HasValue == false).Any();
					}
					else
						return true;
				}
				else
					return false;
			}
		}

		public override void Execute()
		{
			if (NeedsExecution == false)
				return;

			// Besuch erstmal anlegen falls noch nicht passiert
			if(visit.sentDate.HasValue == false)
			{
				AddVisit avr_request = CreateAddVisitRequest(0);

				Visit v_response = send<Visit>(avr_request, settings.SmallTimeOut);
				MarkVisitSent(v_response.sentDate.Value, v_response.visitId);
			}

			foreach(DBVisitTasks task in tasks)
			{
				if (task.sentDate.HasValue) // wurde schon gesendet, überspringen
					continue;
	
				// Type strings are matched exactly here. A task of any other type stays unsent,
				// which also keeps the finish step below from running.
				if(task.taskType == "question")
				{			
					AddQuestionTaskResult request = CreateAddQuestionTaskResult(task.taskId);
					QuestionTaskResult response = send<QuestionTaskResult>(request, settings.SmallTimeOut);

					// Each task is marked and written right after its response, so if a later send
					// throws, a rerun skips the tasks already delivered.
					MarkTaskSent(task.taskId, response.sentDate.Value);
				}
				else if(task.taskType == "sign")
				{
					AddSignTaskResult request = CreateAddSignTaskResult(task.taskId);
					SignTaskResult response = send<SignTaskResult>(request, settings.SmallTimeOut);

					MarkTaskSent(task.taskId, response.sentDate.Value);

				}
				else if(task.taskType == "photo")
				{
					AddPhotoTaskResult request = CreateAddPhotoTaskResult(task.taskId);
					PhotoTaskResult response = send<PhotoTaskResult>(request, settings.SmallTimeOut);

					MarkTaskSent(task.taskId, response.sentDate.Value);
				}
			}

			// ist der Besuch fertig und wurden alle Tasks gesendet
			if(visit.finishedDate.HasValue == false)
			{
				// Finishing is only requested once no task is left without a sentDate, including
				// tasks whose type was not handled above.
				if(tasks.All(t => t.sentDate.HasValue))
				{
					FinishVisit request = new FinishVisit(visit.visitId);

					Visit response = send<Visit>(request, settings.SmallTimeOut);
					MarkVisitFinished(response.finishedDate.Value);
				}
			}
		}

		/// <summary>
		/// Looks the visit up by visitGuid, because the local visitId may still be empty. It only
		/// adjusts local rows and sends no results.
		/// </summary>
		public override void VerifyState()
		{
			bool visit_sent = false;

			// Verify visit
			try
			{
				GetVisitByGuid get_request = new GetVisitByGuid();
				get_request.visitGuid = visit.visitGuid;

				Visit visit_response = get(get_request, settings.SmallTimeOut);

				if(visit_response.sentDate.HasValue == true)
				{
					if (visit.sentDate.HasValue == false)
						MarkVisitSent(visit_response.sentDate.Value, visit_response.visitId);
				}

				visit_sent = visit_response.sentDate.HasValue;

				// A visit finished on the server counts as complete: unsent tasks take the visit's
				// sentDate as their own, and the per-task checks are skipped.
				if(visit_response.finishedDate.HasValue == true)
				{
					MarkVisitFinished(visit_response.finishedDate.Value);

					if (visit.sentDate.HasValue == false)
						MarkVisitSent(visit_response.sentDate.Value, visit_response.visitId);

					tasks.ForEach(t => { if (t.sentDate.HasValue == false) MarkTaskSent(t.taskId, visit_response.sentDate.Value); });
					return; // ---- nichts weiter zu tun, da der besuch fertig ist.
				}

			}
			catch(WebServiceException ex)
			{
				// The server not knowing the visit means none of it arrived, so the visit and all
				// tasks are reset and the next Execute sends everything again. Any other HTTP
				// error propagates.
				if(ex.StatusCode == (int)HttpStatusCode.NotFound)
				{
					MarkVisitUnsent();
					MarkVisitUnfinished();
					tasks.ForEach(t => MarkTaskUnsent(t.taskId));
					return; // --- nichts weiter zu tun, da der besuch nicht existiert und somit keine Tasks existieren.
				}
				else
					throw ex;
			}

			// Task results can only exist on the server for a visit it has recorded as sent, so
			// otherwise no task lookups are made.
			if(visit_sent == true)
			{
				// Verify Tasks
				foreach (DBVisitTasks task in tasks)
				{
					switch (task.taskType.ToLower())
					{
						case "question":
							try
							{
								GetQuestionTaskResult request = new GetQuestionTaskResult();
								request.taskId = task.taskId;
								request.visitId = visit.visitId;

								QuestionTaskResult response = get(request, settings.MediumTimeOut);

								MarkTaskSent(task.taskId, response.sentDate.Value);
							}
							catch(WebServiceException ex)
							{
								// A result missing on the server clears the local sentDate, so
								// Execute will send that task again.
								if(ex.StatusCode == (int)HttpStatusCode.NotFound)
								{
									MarkTaskUnsent(task.taskId);
								}
								else
									throw ex;
							}
							break;
						case "sign":
							try
							{
								GetSignTaskResult request = new GetSignTaskResult();
								request.taskId = task.taskId;
								request.visitId = visit.visitId;

								SignTaskResult response = get(request, settings.SmallTimeOut);

								MarkTaskSent(task.taskId, response.sentDate.Value);
							}
							catch (WebServiceException ex)
							{
								if (ex.StatusCode == (int)HttpStatusCode.NotFound)
								{
									MarkTaskUnsent(task.taskId);
								}
								else
									throw ex;
							}
							break;
						case "photo":
							try
							{
								GetPhotoTaskResult request = new GetPhotoTaskResult();
								request.taskId = task.taskId;
								request.visitId = visit.visitId;

								PhotoTaskResult response = get(request, settings.SmallTimeOut);

								MarkTaskSent(task.taskId, response.sentDate.Value);
							}
							catch (WebServiceException ex)
							{
								if (ex.StatusCode == (int)HttpStatusCode.NotFound)
								{
									MarkTaskUnsent(task.taskId);
								}
								else
									throw ex;
							}
							break;
					}
				}
			}
		}
		

		#region Request Generierung

		/// <summary>
		/// Execute passes 0, so userID goes out as "0". The visitId and finishedDate fields stay
		/// null because the server assigns the id, and finishing is a separate FinishVisit call.
		/// </summary>
		internal AddVisit CreateAddVisitRequest(int userId)
		{
			AddVisit request = new AddVisit(new Visit()
			{
				contactFunction = visit.function,
				contactName = visit.contactPerson,
				createDate = visit.createdDate,
				finishedDate = null,
				importantInformation = visit.hasComment,
				jobId = visit.jobId,
				Notes = visit.comment,
				userID = userId.ToString(),
				visitDate = visit.visitDate,
				visitGuid = visit.visitGuid,
				visitId = null,
				visitTypeId = visit.visitTypeId
			});

			return request;
		}

		internal AddQuestionTaskResult CreateAddQuestionTaskResult(string taskId)
		{
			var task = new QuestionTaskResult();
			task.visitId = visit.visitId;
			task.taskId = taskId;

			// The task tables hold the visit key as text, so the int key is converted before
			// filtering.
			var dbVisitId = visit.dbVisitId.ToString();

			// Fragen zum Task
			var dbQuestions = db.Table<DBVisitQuestionTask>().Where(t => t.dbVisitId == dbVisitId && t.taskId == taskId);

			foreach (var questionTask in dbQuestions)
			{
				QuestionResult question = new QuestionResult(questionTask.questionId, questionTask.categoryId);

				switch (questionTask.questionType)
				{
					case QuestionType.Integer:
						question.intAnswer = questionTask.intAnswer;
						break;
					case QuestionType.Decimal:
						question.decimalAnswer = questionTask.floatAnswer;
						break;
					case QuestionType.Text:
						question.textAnswer = questionTask.textanswer;
						break;
					case QuestionType.Date:
						question.dateAnswer = questionTask.simpleDate;
						break;
					case QuestionType.TimeSpan:
						// Both times are "HH:mm" strings placed on today's date. Example: "08:30"
						// and "17:15" become today 08:30:00 and today 17:15:00. If either time is
						// empty, both ends are sent as null, and a malformed part makes int.Parse
						// throw.
						if (!string.IsNullOrEmpty(questionTask.startDate) && !string.IsNullOrEmpty(questionTask.endDate))
						{
							String[] startTimeParts = questionTask.startDate.Split(':');
							String[] endTimeParts = questionTask.endDate.Split(':');

							int startHour = int.Parse(startTimeParts[0]);
							int startMin = int.Parse(startTimeParts[1]);
							int endHour = int.Parse(endTimeParts[0]);
							int endMin = int.Parse(endTimeParts[1]);

							DateTime startDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, startHour, startMin, 0);
							DateTime endDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, endHour, endMin, 0);

							question.timeSpanStart = startDate;
							question.timeSpanEnd = endDate;
						}
						else
						{
							question.timeSpanStart = null;
							question.timeSpanEnd = null;
						}
						break;
					case QuestionType.YesNo:
						question.yesNoAnswer = questionTask.yesnoAnswer;
						break;
					case QuestionType.List:
						// List answers travel in the textAnswer field, like free text.
						question.textAnswer = questionTask.listanswer;
						break;
					default:
						// An unknown type aborts building the whole request, and with it the rest
						// of Execute.
						throw new ArgumentOutOfRangeException(String.Format("QuestionType {0} ist unbekannt", questionTask.questionType));
				}

				task.questionList.Add(question);
			}

			return new AddQuestionTaskResult(task);
		}

		internal AddSignTaskResult CreateAddSignTaskResult(string taskId)
		{
			var task = new SignTaskResult();
			task.visitId = visit.visitId;
			task.taskId = taskId;

			var dbVisitId = visit.dbVisitId.ToString();

			var dbResult = db.Table<DBSignTask>().Where(x => x.dbVisitId == dbVisitId && x.taskId == taskId).FirstOrDefault();

			// A sign task needs a stored row; without one, Execute stops at this task.
			if (dbResult == null)
				throw new InvalidOperationException(string.Format("Keine Ergebnisse zum SignTask {0} im Besuch mit der dbVisitId {1} gefunden.", taskId, visit.dbVisitId));

			task.signDenied = dbResult.isSignDenied;
			return new AddSignTaskResult(task);
		}

		internal AddPhotoTaskResult CreateAddPhotoTaskResult(string taskId)
		{
			var task = new PhotoTaskResult();
			task.visitId = visit.visitId;
			task.taskId = taskId;
			task.photosImpossible = false;

			var dbVisitId = visit.dbVisitId.ToString();

			// A stored reason row marks the photos as impossible, but any photo rows found are
			// still listed.
			var dbReason = db.Table<DBNoVisitPhotoReason>().Where(x => x.dbVisitId == dbVisitId && x.taskId == taskId).FirstOrDefault();
			if (dbReason != null)
			{
				task.photosImpossible = true;
				task.noPhotoReason = dbReason.reasonText;
			}

			// Fotos zum Task
			var dbPhotos = db.Table<DBPhotoDescription>().Where(x => x.dbVisitId == dbVisitId && x.taskId == taskId);

			foreach (var dbPhoto in dbPhotos)
			{
				var apiPhoto = new AppApi.ServiceModel.Responses.Photo();
				apiPhoto.categoryId = dbPhoto.categoryId;
				apiPhoto.fileExtension = "jpg";
				apiPhoto.photoGuid = dbPhoto.photoGuid;

				ImageSize size = new ImageSize();
				size.Width = 0;
				size.Height = 0;

				// A missing image file leaves the size at 0 by 0 instead of failing.
				if (File.Exists(dbPhoto.photoPath))
				{
					size = Tools.GetImageSize(dbPhoto.photoPath);
				}

				// Orientation is dropped: a 3000×4000 image reports 4000 as the long side and 3000
				// as the short side.
				apiPhoto.longSidePixels = Math.Max(size.Width, size.Height);
				apiPhoto.shortSidePixels = Math.Min(size.Width, size.Height);

				task.photoList.Add(apiPhoto);
			}

			return new AddPhotoTaskResult(task);
		}


		#endregion

		#region Datenbankanbindung read

		void ReadFromDatabase()
		{
			String id = dbVisitId.ToString();

			// The visit is matched on the int key, while the task rows below are matched on its
			// text form.
			this.visit = db.Table<DBVisit>().Where(x => x.dbVisitId == this.dbVisitId).FirstOrDefault();

			if(visit == null)
				throw new ArgumentOutOfRangeException("dbvisitId", string.Format("Besuch mit der dbVisitId {0} existiert nicht.", this.dbVisitId));


			this.tasks = db.Table<DBVisitTasks>().Where(t => t.dbVisitId == id).ToList();		
		}

		#endregion

		#region Datenbankanbindung write

		/// <summary>
		/// Stores the server-assigned visitId along with the date, which later task and finish
		/// requests depend on.
		/// </summary>
		internal void MarkVisitSent(DateTime sentDate, string visitId)
		{
			visit.sentDate = sentDate;
			visit.visitId = visitId;
			db.Update(visit);
		}

		void MarkVisitFinished(DateTime finishedDate)
		{
			visit.finishedDate = finishedDate;
			db.Update(visit);
		}

		void MarkVisitUnsent()
		{
			// Clearing visitId as well makes the next Execute create the visit anew and pick up a
			// fresh id.
			visit.visitId = null;
			visit.sentDate = null;

			db.Update(visit);
		}

		void MarkVisitUnfinished()
		{
			visit.finishedDate = null;
			db.Update(visit);
		}


		void MarkTaskUnsent(string taskId)
		{
			// Only the cached task list is searched; an id not found in it is silently ignored,
			// and the same holds for MarkTaskSent.
			var task = tasks.Where(x => x.taskId == taskId).FirstOrDefault();

			if (task != null)
			{
				task.sentDate = null;
				db.Update(task);
			}
		}

		internal void MarkTaskSent(string taskId, DateTime sentDate)
		{
			var task = tasks.Where(x => x.taskId == taskId).FirstOrDefault();

			if (task != null)
			{
				task.sentDate = sentDate;
				db.Update(task);
			}
		}

		#endregion
	}
}
