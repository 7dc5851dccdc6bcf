namespace valtara.DataAccess.WebService
{
    /// <summary>
    /// How a call to the service went: success, the message and code it gave, and a description.
    /// </summary>
    public class ResponseStatus
    {
        public ResponseStatus()
        {
        }

        public ResponseStatus(bool success, string message, int code, string description)
        {
            this.success = success;
            this.message = message;
            this.code = code;
            this.description = description;
        }

        public bool success;
        public string message;
        public int code;
        public string description;
    }
}
