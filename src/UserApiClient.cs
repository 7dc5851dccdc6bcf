/*
 * Sends user-account requests to the server given at construction: three kinds of login, sign-up
 * and its verification, username and password recovery, password change, profile edits, a DELETE
 * by email, token fetch and logout. Nearly every method builds a fresh HttpClient with the
 * inherited CreateHttpClient, posts to or queries the inherited Path or PathV2, reads the body as
 * a string and deserializes it into ServerResponse<T>. The three login overloads also pass the
 * client and request to __Login first. They store a response in UserSession when it reports
 * success with no error message. The HTTP status code is never read; the body alone decides what
 * the caller gets.
 */
using valtara;
using valtara.Business.User.Model;
using valtara.DataAccess.WebService;
using valtara.DataAccess.WebService.UserAPI.Request;
using valtara.DataAccess.WebService.UserAPI.Response;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

/// <summary>
/// Overloads are picked by request type; the two string-only ones differ only in parameter count,
/// one string for the DELETE and three for verification.
/// </summary>
internal sealed class UserApiClient : WebServiceCaller2, IUserApiClient
{
    /// <summary>
    /// Server is kept by the base class; SendVerify reads it back as its base address.
    /// </summary>
    public UserApiClient(string Server) : base(Server)
    {
    }

    public async Task<ServerResponse<UserLoginModel>> Send(UserLoginStartWithHashPasswordRequest request, ServiceLink serviceLink)
    {
        // Disposed at the end of each call, so no client object is shared between requests.
        using (var client = this.CreateHttpClient(Common.d4cVersion, Common.d4cCredential, true, Common.d4cUserAgent))
        {
            // Given the client and the request before the post, so any header or field it sets
            // goes out with this call.
            __Login(client, request);

            System.Net.Http.HttpResponseMessage apiresponse = await client.PostAsJsonAsync(this.Path, request);
            var responsecontent = await apiresponse.Content.ReadAsStringAsync();

            try
            {
                // Any exception in this block, such as a body that is not a JSON object or has no
                // Data object, is swallowed and the original text goes on unchanged.
                Newtonsoft.Json.Linq.JObject jo = Newtonsoft.Json.Linq.JObject.Parse(responsecontent);
                // When Data has no ValidateDalteren value, it is set to false with a local detail
                // message so callers always see an explicit outcome.
                if ((Newtonsoft.Json.Linq.JValue)jo["Data"]["ValidateDalteren"] == (Newtonsoft.Json.Linq.JValue)null)
                {
                    jo["Data"]["ValidateDalteren"] = false;
                    jo["Data"]["DalterenDetail"] = valtara.Messages.EnglishMessages.DALTEREN_CheckFailed_LocalIsLogin;
                }
                // The rewritten text replaces the body only when the whole block succeeded.
                responsecontent = jo.ToString();

            } catch (Exception) { }

            // Outside the try, so a body that is not valid JSON throws to the caller.
            ServerResponse<UserLoginModel> response = Newtonsoft.Json.JsonConvert.DeserializeObject<ServerResponse<UserLoginModel>>(responsecontent);

            // Both tests must pass: IsSuccess true with ErrorMessage "x" is returned but not
            // saved, and so is IsSuccess false with no message.
            if ((string.IsNullOrEmpty(response.ErrorMessage)) && (response.IsSuccess == true))
                UserSession.Save(response);

            return response;
        }
    }

    /// <summary>
    /// Remote login takes the same steps as the hashed-password login, including defaulting
    /// ValidateDalteren and saving the session.
    /// </summary>
    public async Task<ServerResponse<UserLoginModel>> Send(UserRemoteLoginStartRequest request, ServiceLink serviceLink)
    {
        using (var client = this.CreateHttpClient(Common.d4cVersion, Common.d4cCredential, true, Common.d4cUserAgent))
        {
            __Login(client, request);

            var apiresponse = await client.PostAsJsonAsync(this.Path, request);
            var responsecontent = await apiresponse.Content.ReadAsStringAsync();

            try
            {
                Newtonsoft.Json.Linq.JObject jo = Newtonsoft.Json.Linq.JObject.Parse(responsecontent);
                if ((Newtonsoft.Json.Linq.JValue)jo["Data"]["ValidateDalteren"] == (Newtonsoft.Json.Linq.JValue)null)
                {
                    jo["Data"]["ValidateDalteren"] = false;
                    jo["Data"]["DalterenDetail"] = valtara.Messages.EnglishMessages.DALTEREN_CheckFailed_LocalIsLogin;
                }
                responsecontent = jo.ToString();

            }
            catch (Exception) { }

            // Deserialized outside the try, as in the first login, so invalid JSON reaches the
            // caller as an exception.
            ServerResponse<UserLoginModel> response = Newtonsoft.Json.JsonConvert.DeserializeObject<ServerResponse<UserLoginModel>>(responsecontent);

            if ((string.IsNullOrEmpty(response.ErrorMessage)) && (response.IsSuccess == true))
                UserSession.Save(response);

            return response;
        }
    }

    public async Task<ServerResponse<UserLoginModel>> Send(UserLoginStartAlriniaAndDALTERENRequest request, ServiceLink serviceLink)
    {
        // Only the version header name is passed here, unlike the other two logins, and the body
        // is deserialized as sent with no ValidateDalteren defaulting.
        using (var client = this.CreateHttpClient(Common.d4cVersion))
        {
            __Login(client, request);

            var apiresponse = await client.PostAsJsonAsync(this.Path, request);
            var responsecontent = await apiresponse.Content.ReadAsStringAsync();

            ServerResponse<UserLoginModel> response = Newtonsoft.Json.JsonConvert.DeserializeObject<ServerResponse<UserLoginModel>>(responsecontent);

            if ((string.IsNullOrEmpty(response.ErrorMessage)) && (response.IsSuccess == true))
                UserSession.Save(response);

            return response;
        }
    }

    public async Task<ServerResponse<Object>> Send(CreateUserWithVerifyRequest request)
    {
        using (var client = this.CreateHttpClient(Common.d4cVersion, Common.d4cCredential, true, Common.d4cUserAgent))
        {
            // Takes the same request type as SendVerify, but is sent through CreateHttpClient to
            // the inherited Path.
            var response = await client.PostAsJsonAsync(Path, request);
            var responsecontent = await response.Content.ReadAsStringAsync();
            return Newtonsoft.Json.JsonConvert.DeserializeObject<ServerResponse<Object>>(responsecontent);
        }
    }

	public async Task<ServerResponse<object>> SendVerify(CreateUserWithVerifyRequest request)
	{
		// Builds its own client instead of using CreateHttpClient, so its headers are listed here,
		// including a client-version header and a fixed user agent.
		using (var client = new HttpClient())
		{
			// Relative paths resolve against this address by standard Uri rules: a base that ends
			// in a path segment without a trailing slash loses that segment when "Account" is
			// joined.
			client.BaseAddress = new Uri(base.Server);
			client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
			client.DefaultRequestHeaders.Add(Common.d4cCredential, Common.headerCredential);
			client.DefaultRequestHeaders.Add(Common.d4cVersion, Common.headerVersion);
			client.DefaultRequestHeaders.Add(Common.d4cxClientVersion, Common.d4cversionno);
			client.DefaultRequestHeaders.Add(Common.d4cUserAgent, "U4/W 1.0");

			// .Result blocks the calling thread until the post finishes; only the body read is
			// awaited.
			var response = client.PostAsJsonAsync("Account", request).Result;
			var responsecontent = await response.Content.ReadAsStringAsync();

			return Newtonsoft.Json.JsonConvert.DeserializeObject<ServerResponse<Object>>(responsecontent);
		}
	}

	public async Task<ServerResponse<Object>> Send(string verificationCode, string emailAddress, string verificationGuid)
    {
        using (var client = this.CreateHttpClient(Common.d4cVersion, Common.d4cCredential, true, Common.d4cUserAgent))
        {
            // The three values are appended to PathV2 as '&name=value' pairs, in this order and as
            // given, and sent as a GET.
            var response = await client.GetAsync(PathV2 + "&verificationCode=" + verificationCode + "&emailAddress=" + emailAddress + "&verificationGuid=" + verificationGuid);
            var responsecontent = await response.Content.ReadAsStringAsync();
            return Newtonsoft.Json.JsonConvert.DeserializeObject<ServerResponse<Object>>(responsecontent);
        }
    }

    public async Task<ServerResponse<AskUsernameResponse>> Send(AskUsernameRequest request)
    {
        using (var client = this.CreateHttpClient(Common.d4cVersion, Common.d4cCredential, true, Common.d4cUserAgent))
        {
            // The reply's Data is typed as AskUsernameResponse.
            var response = await client.PostAsJsonAsync(Path, request);
            var responsecontent = await response.Content.ReadAsStringAsync();

            return Newtonsoft.Json.JsonConvert.DeserializeObject<ServerResponse<AskUsernameResponse>>(responsecontent);
        }
    }

    public async Task<ServerResponse<object>> Send(string email)
    {
        using (var client = this.CreateHttpClient(Common.d4cVersion, Common.d4cCredential, true, Common.d4cUserAgent))
        {
            // Sent as an HTTP DELETE, with the email appended to Path as '&email=' followed by the
            // value as given.
            var response = await client.DeleteAsync(Path + "&email=" + email);
            var responsecontent = await response.Content.ReadAsStringAsync();
            return Newtonsoft.Json.JsonConvert.DeserializeObject<ServerResponse<Object>>(responsecontent);
        }
    }

    public async Task<ServerResponse<AskUsernameResponse>> Send(RequestNewPasswordRequest request)
    {
        using (var client = this.CreateHttpClient(Common.d4cVersion, Common.d4cCredential, true, Common.d4cUserAgent))
        {
            // Reuses AskUsernameResponse as the data type of the reply.
            var response = await client.PostAsJsonAsync(Path, request);
            var responsecontent = await response.Content.ReadAsStringAsync();
            return Newtonsoft.Json.JsonConvert.DeserializeObject<ServerResponse<AskUsernameResponse>>(responsecontent);
        }
    }

	public async Task<ServerResponse<object>> Send(ChangePasswordRequest request)
	{
		using (var client = this.CreateHttpClient(Common.d4cVersion, Common.d4cCredential, true, Common.d4cUserAgent))
		{
			var response = await client.PostAsJsonAsync(Path, request);
			var responsecontent = await response.Content.ReadAsStringAsync();
			// Only this method checks the body: an empty or null body yields a local failure
			// instead of being deserialized.
			if (!string.IsNullOrEmpty(responsecontent))
				return Newtonsoft.Json.JsonConvert.DeserializeObject<ServerResponse<Object>>(responsecontent);

			// Built locally, so callers can tell this case apart by its fixed message.
			return new ServerResponse<Object> { IsSuccess = false, ErrorMessage = "Change Password Failed" };
		}
	}

	public async Task<ServerResponse<UserGetLibPasswordStrengthResponse>> Send(UserGetLibPasswordStrengthRequest request)
    {
        using (var client = this.CreateHttpClient(Common.d4cVersion, Common.d4cCredential, true, Common.d4cUserAgent))
        {
            var response = await client.PostAsJsonAsync(Path, request);
            var responsecontent = await response.Content.ReadAsStringAsync();
            // Returns the server's strength data typed as UserGetLibPasswordStrengthResponse.
            return Newtonsoft.Json.JsonConvert.DeserializeObject<ServerResponse<UserGetLibPasswordStrengthResponse>>(responsecontent);
        }
    }

    public async Task<ServerResponse<object>> Send(SetUserInfoAlriniaRequest request)
    {
        using (var client = this.CreateHttpClient(Common.d4cVersion, Common.d4cCredential, true, Common.d4cUserAgent))
        {
            // The profile update reply carries only success and message; its Data is untyped.
            var response = await client.PostAsJsonAsync(Path, request);
            var responsecontent = await response.Content.ReadAsStringAsync();
            return Newtonsoft.Json.JsonConvert.DeserializeObject<ServerResponse<Object>>(responsecontent);
        }
    }

    public async Task<ServerResponse<UserGetTokenWebResponse>> Send(UserGetTokenWebRequest request)
    {
        using (var client = this.CreateHttpClient(Common.d4cVersion, Common.d4cCredential, true, Common.d4cUserAgent))
        {
            // The token reply is returned as it is; nothing here stores it.
            var response = await client.PostAsJsonAsync(Path, request);
            var responsecontent = await response.Content.ReadAsStringAsync();

            return Newtonsoft.Json.JsonConvert.DeserializeObject<ServerResponse<UserGetTokenWebResponse>>(responsecontent);
        }
    }

    public async Task<ServerResponse<Object>> Send(UserEditProfilePictureRequest request)
    {
        using (var client = this.CreateHttpClient(Common.d4cVersion, Common.d4cCredential, true, Common.d4cUserAgent))
        {
            var response = await client.PostAsJsonAsync(Path, request);
            var responsecontent = await response.Content.ReadAsStringAsync();
            return Newtonsoft.Json.JsonConvert.DeserializeObject<ServerResponse<Object>>(responsecontent);
        }
    }
	public async Task<ServerResponse<object>> Send(UserRestoreDeletedBookRequest request)
	{
		using (var client = this.CreateHttpClient(Common.d4cVersion, Common.d4cCredential, true, Common.d4cUserAgent))
		{
			var response = await client.PostAsJsonAsync(Path, request);
			var responsecontent = await response.Content.ReadAsStringAsync();
			return Newtonsoft.Json.JsonConvert.DeserializeObject<ServerResponse<object>>(responsecontent);
		}
	}

	public async Task<ServerResponse<UserModel>> Send(GetUserInfoRequest request)
	{
		using (var client = this.CreateHttpClient(Common.d4cVersion, Common.d4cCredential, true, Common.d4cUserAgent))
		{
			var response = await client.PostAsJsonAsync(Path, request);
			var responsecontent = await response.Content.ReadAsStringAsync();
			// Returns the reply with Data typed as UserModel; UserSession is not touched.
			return Newtonsoft.Json.JsonConvert.DeserializeObject<ServerResponse<UserModel>>(responsecontent);
		}
	}

	public async Task<ServerResponse<object>> Send(UserLogoutRequest request)
	{
		using (var client = this.CreateHttpClient(Common.d4cVersion, Common.d4cCredential, true, Common.d4cUserAgent))
		{
			// Logout leaves UserSession as it is here; the server reply is returned unchanged.
			var response = await client.PostAsJsonAsync(Path, request);
			var responsecontent = await response.Content.ReadAsStringAsync();
			return Newtonsoft.Json.JsonConvert.DeserializeObject<ServerResponse<object>>(responsecontent);
		}
	}
}
