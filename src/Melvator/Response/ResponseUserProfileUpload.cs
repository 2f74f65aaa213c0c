/*
 * Reply to a profile upload that returns a url string.
 */
namespace Melvator.Response
{
    public class ResponseUserProfileUpload : ResponseBase
    {
        public ResponseUserProfileUpload(){}

        public string Url { get; set; }
    }
}
