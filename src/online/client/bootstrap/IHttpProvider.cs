using System;
using System.Collections.Specialized;

namespace online.client.bootstrap
{
	/// <summary>
	/// A pluggable interface for making HTTP calls
	/// </summary>
	public interface IHttpProvider
	{
		/// <summary>
		/// Makes an HTTP get call, returning the body in the OnHttpCallSuccess delegate in the body argument, and calling the delegate onCallFailure upon failure.
		/// Headers maybe null
		/// 
		/// </summary>
		void Get(string url, NameValueCollection headers, String contentType, 
		         OnHttpCallSuccess onCallSuccess, OnHttpCallFailure onCallFailure);

		/// <summary>
		/// Makes an HTTP post call, returning the body in the OnHttpCallSuccess delegate in the body argument, and calling the delegate onCallFailure upon failure
		/// </summary>
		void Post(string url, NameValueCollection headers, String contentType, string postBody, 
		          OnHttpCallSuccess onCallSuccess, OnHttpCallFailure onCallFailure, float timeout);

		/// <summary>
		/// Makes an HTTP delete call, returning the body in the OnHttpCallSuccess delegate in the body argument, and calling the delegate onCallFailure upon failure
		/// </summary>
		void Delete(string url, NameValueCollection headers, String contentType,
					OnHttpCallSuccess onCallSuccess, OnHttpCallFailure onCallFailure);

		/// <summary>
		/// Only Post takes a timeout; Get, Delete and this multipart call have none in their
		/// signatures. Only Get's documentation allows null headers; for the other calls that is
		/// not stated.
		/// </summary>
		void PostMultipartFormData(string url, NameValueCollection headers, NameValueCollection formData, MultipartFileUpload[] fileUploads,
		                           OnHttpCallSuccess onCallSuccess, OnHttpCallFailure onCallFailure);
	}
}
