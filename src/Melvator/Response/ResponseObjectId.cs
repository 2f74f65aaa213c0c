/*
 * Reply that adds an object id string to the base result.
 */
namespace Melvator.Response {
    public class ResponseObjectId : ResponseBase {
        public ResponseObjectId() {
        }
        public string objectId { get; set; }
    }
}
