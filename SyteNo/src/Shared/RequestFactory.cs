/*
 * Builds the uploader's requests so that each one shares the client, database and settings given
 * at construction. Because the client is shared, a login done through an AuthRequest stays on the
 * same client that the visit requests use afterwards.
 */
using System;
using ServiceStack.Common.ServiceClient.Web;
using ServiceStack.ServiceClient.Web;
using SQLite;

namespace Shared
{
	/// <summary>
	/// creates the requests of the uploader, all on one client, database and settings
	/// </summary>
	public class RequestFactory
	{
		JsonServiceClient client;
		SQLiteConnection db;
		UploadSettings settings;

		public RequestFactory(JsonServiceClient client, SQLiteConnection db, UploadSettings settings)
		{
			this.client = client;
			this.db = db;
			this.settings = settings;
		}

		public IServiceRequest CreateVisitRequest(int dbVisitId)
		{
			return new VisitRequest(db, client, settings, dbVisitId);
		}

		public AuthRequest CreateAuthRequest(string username, string password)
		{
			return new AuthRequest(client, settings, username, password);
		}
	}

	/// <summary>
	/// logs the user in; the session is kept by the client
	/// </summary>
	public class AuthRequest
	{
		JsonServiceClient client;
		UploadSettings settings;
		string password;

		public AuthRequest(JsonServiceClient client, UploadSettings settings, string username, string password)
		{
			this.client = client;
			this.settings = settings;
			this.username = username;
			this.password = password;
		}

		public string username { get; private set; }

		public void Execute()
		{
			try
			{
				// Sends the login with RememberMe through the shared Call helper and the short
				// 30-second time-out.
				ServiceRequest.Call(client, () => client.Send<AuthResponse>(new Auth { UserName = username, Password = password, RememberMe = true }), settings.SmallTimeOut);
			}
			catch (AuthenticationException)
			{
				throw new AuthenticationException(username);
			}
		}
	}
}
