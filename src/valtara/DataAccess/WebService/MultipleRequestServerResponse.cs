using System.Collections.Generic;

namespace valtara.DataAccess.WebService
{
    /// <summary>
    /// The reply to a batch: its status and one output per call.
    /// </summary>
    public sealed class MultipleRequestServerResponse
    {
        public MultipleRequestServerResponse()
        {
        }

        public MultipleRequestServerResponse(ResponseStatus status, int count, List<MultipleRequestOutputResponse> requestList)
        {
            Status = status;
            Count = count;
            RequestList = requestList;
        }

        public ResponseStatus Status { get; set; }

        public int Count { get; set; }

        public List<MultipleRequestOutputResponse> RequestList { get; set; }
    }
}
