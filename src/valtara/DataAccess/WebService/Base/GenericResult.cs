/*
 * Common shape of a web-service result: a success flag, code and message, plus a description that
 * starts empty.
 */
namespace valtara.DataAccess.WebService.Base
{
    class GenericResult
    {        
        public string description { get; set; } = string.Empty;
        public bool isSuccess { get; set; }
        public string message { get; set; }
        public int code { get; set; }
    }
}
