using Newtonsoft.Json;

namespace valtara.DataAccess.WebService
{
    /// <summary>
    /// The service's reply: how the call went and its payload. IsSuccess and ErrorMessage are the
    /// account client's names for Status.success and Status.message.
    /// </summary>
    public class ServerResponse<T>
    {
        public ServerResponse()
        {
        }

        public ServerResponse(ResponseStatus status, T data)
        {
            Status = status;
            Data = data;
        }

        public ResponseStatus Status { get; set; }

        public T Data { get; set; }

        [JsonIgnore]
        public bool IsSuccess
        {
            get => Status != null && Status.success;
            set => (Status ??= new ResponseStatus()).success = value;
        }

        [JsonIgnore]
        public string ErrorMessage
        {
            get => Status?.message;
            set => (Status ??= new ResponseStatus()).message = value;
        }
    }
}
