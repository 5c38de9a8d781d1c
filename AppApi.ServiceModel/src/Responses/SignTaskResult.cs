/*
 * Sign task result that adds a denial flag and a picture send time, where a null time means no
 * picture was sent.
 */
using System;

namespace AppApi.ServiceModel.Responses
{
    public class SignTaskResult : TaskResult
    {
        public SignTaskResult()
        {
            pictureSentDate = null;
        }

        public bool signDenied { get; set; }

        public DateTime? pictureSentDate { get; set; }

        //Bools...
        public bool PictureSent()
        {
            return pictureSentDate != null;
        }

        /// <summary>
        /// Returns null while Sent() is false; otherwise visitId "v1" and taskId "t2" give
        /// "visits/v1/taskresults/sign/t2/", the AddSignPicture route.
        /// </summary>
        public String PictureUploadUrl()
        {
            if (!Sent())
                return null;

            return "visits/" + this.visitId + "/taskresults/sign/" + this.taskId + "/";
        }
    }
}
