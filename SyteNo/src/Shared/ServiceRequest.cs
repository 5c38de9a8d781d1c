/*
 * Defines the uploader's queued transfer requests and how they are sent and ordered. Subclasses of
 * ServiceRequest send through send or get, which both run through Call. Call sets the time-out on
 * the shared client and turns transport failures into the uploader's own exceptions.
 * RequestComparer sets the order in which requests are processed.
 */
using System;
using System.Collections.Generic;
using System.Net;
using ServiceStack.ServiceClient.Web;
using ServiceStack.ServiceHost;
using SQLite;

namespace Shared
{
	public enum RequestType
	{
		Visit,
		Photo
	}

	public enum RequestStatus
	{
		Added,
		Executing,
		Retrying,
		Succeeded,
		Skipped,
		Failed
	}

	/// <summary>
	/// a queued transfer request of the uploader
	/// </summary>
	public interface IServiceRequest
	{
		RequestType Type { get; }
		string TypeText { get; }
		int Priority { get; }
		string Key { get; }
		bool NeedsExecution { get; }
		void Execute();
		void VerifyState();
	}

	/// <summary>
	/// base of the transfer requests: sends with a time-out, a connection failure raises ConnectionException,
	/// a refused login AuthenticationException, a service error stays WebServiceException
	/// </summary>
	public abstract class ServiceRequest : IServiceRequest
	{
		protected JsonServiceClient client;
		protected SQLiteConnection db;
		protected UploadSettings settings;

		protected ServiceRequest(JsonServiceClient client, SQLiteConnection db, UploadSettings settings, RequestType type, int priority, string key)
		{
			this.client = client;
			this.db = db;
			this.settings = settings;
			Type = type;
			Priority = priority;
			Key = key;
		}

		public RequestType Type { get; private set; }
		public int Priority { get; private set; }
		public string Key { get; private set; }

		public string TypeText
		{
			// A Visit request reads "Besuch <key>", and any other type reads "Foto <key>".
			get { return string.Format("{0} {1}", Type == RequestType.Visit ? "Besuch" : "Foto", Key); }
		}

		public abstract bool NeedsExecution { get; }
		public abstract void Execute();
		public abstract void VerifyState();

		protected TResponse send<TResponse>(IReturn<TResponse> request, TimeSpan timeOut)
		{
			return Call(client, () => client.Send<TResponse>(request), timeOut);
		}

		protected TResponse get<TResponse>(IReturn<TResponse> request, TimeSpan timeOut)
		{
			return Call(client, () => client.Get(request), timeOut);
		}

		internal static TResponse Call<TResponse>(JsonServiceClient client, Func<TResponse> call, TimeSpan timeOut)
		{
			// The time-out is set on the client itself, so it stays in force for later calls on
			// that client until it is set again.
			client.Timeout = timeOut;
			try
			{
				return call();
			}
			catch (WebServiceException ex)
			{
				// HTTP 401 becomes AuthenticationException; any other service error is rethrown
				// unchanged.
				if (ex.StatusCode == (int)HttpStatusCode.Unauthorized)
					throw new AuthenticationException();
				throw;
			}
			catch (WebException ex)
			{
				// A time-out and any other network failure both become ConnectionException, with
				// different messages.
				if (ex.Status == WebExceptionStatus.Timeout)
					throw new ConnectionException("Zeitüberschreitung bei der Verbindung zum Server.");
				throw new ConnectionException(string.Format("Keine Verbindung zum Server: {0}", ex.Message));
			}
		}
	}

	/// <summary>
	/// orders the requests by priority, then key: a visit is queued once
	/// </summary>
	public class RequestComparer : IComparer<IServiceRequest>
	{
		public int Compare(IServiceRequest x, IServiceRequest y)
		{
			// Lower priority comes first. On a tie, Visit sorts before Photo by enum order, then
			// keys compare ordinally. Example: a Photo "3" and a Visit "9", both with priority 1,
			// put the Visit first. Only the same priority, type and key compare as 0.
			int result = x.Priority.CompareTo(y.Priority);
			if (result == 0)
				result = x.Type.CompareTo(y.Type);
			if (result == 0)
				result = string.CompareOrdinal(x.Key, y.Key);
			return result;
		}
	}
}
