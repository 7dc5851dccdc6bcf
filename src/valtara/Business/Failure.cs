/*
 * Carries an API failure as a FluentResults error with a numeric code next to its message. The
 * message passed in becomes the base error's message, and Code and Message are read-only
 * afterwards. ErrorCodes holds the numbers callers compare Code against.
 */
#pragma warning disable
using System.Net.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using FluentResults;

namespace valtara.Business
{
    // Failure API result (extends FluentResults.Error)
    internal class Failure : FluentResults.Error
    {
        private int code;
        private string message;

        public Failure(int code, string message)
            : base(message)
        {
            this.code = code;
            this.message = message;
        }

        public int Code
        {
            get => code;
        }

        public string Message
        {
            // Returns the same string handed to the base constructor.
            get => message;
        }

        // Static error constants
        public static class ErrorCodes
        {
            /// <summary>
            /// Each field's value is the number in its name; the fields are static but not
            /// readonly.
            /// </summary>
            public static int Code97 = 97;
            public static int CodeMinus98 = -98;
            public static int CodeMinus99 = -99;
            public static int CodeMinus100 = -100;
            public static int CodeMinus101 = -101;
            public static int Code888 = 888;
            public static int Code5 = 5;
        }
    }
}
