// Stand-in for ServiceStack v3: the authentication request of the credentials provider.
using ServiceStack.ServiceHost;

namespace ServiceStack.Common.ServiceClient.Web
{
    [Route("/auth", "POST")]
    public class Auth : IReturn<AuthResponse>
    {
        public string UserName { get; set; }
        public string Password { get; set; }
        public bool? RememberMe { get; set; }
    }

    public class AuthResponse
    {
    }
}
