/*
 * User record with id and name strings, used as the response type of GetUser.
 */
namespace AppApi.ServiceModel.Responses
{
    public class User
    {
        public string userId { get; set; }
        public string userName { get; set; }
    }
}
