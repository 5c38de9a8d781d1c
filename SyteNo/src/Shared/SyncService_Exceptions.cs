/*
 * Defines three exception types for failed sign-in, connection errors and a missing login. Two of
 * them carry fixed German messages, and one optionally names the user.
 */
using System;

namespace Shared
{
	public class AuthenticationException : Exception
	{
		public AuthenticationException(string username) : base(String.Format("Fehler bei der Anmeldung für den Benutzer \"{0}\".", username))
		{ }

		public AuthenticationException() : base("Fehler bei der Anmeldung.")
		{ }
	}

	public class ConnectionException : Exception
	{
		public ConnectionException(string message) : base(message)
		{ }
	}

	public class NotLoggedInException : Exception
	{
		public NotLoggedInException() : base("Sie sind nicht korrekt angemeldet.")
		{}
	}
}
