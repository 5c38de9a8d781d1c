/*
 * Sign task type: a BaseTask whose base constructor receives "sign".
 */
namespace AppApi.ServiceModel.Responses
{
    public class SignTask : BaseTask
    {
        public SignTask ()
            : base ("sign")
        {
        }
    }
}
