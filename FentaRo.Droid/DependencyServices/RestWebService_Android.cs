using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

using JalbeNex.Interfaces;
using JalbeNex.Models;
using JalbeNex.Helpers;

using RestSharp;

using Xamarin.Forms;

[assembly: Xamarin.Forms.Dependency (typeof (FentaRo.Droid.DependencyServices.RestWebService_Android))]

namespace FentaRo.Droid.DependencyServices
{
	public class RestWebService_Android : IRestWebService
	{
		const string JsonMediaType = "application/json";
		HttpClient httpClient;

		private static string Uri = ServiceUris.MainJsonApiUri;

		/// <summary>
		/// On any exception an empty string is returned, as for a request that got no answer.
		/// </summary>
		public async Task<string> GetJsonString(string AuthToken, string ServiceUri)
		{
			try
			{
				var client = new RestClient (Uri);
				var request = new RestRequest (ServiceUri, Method.GET);
				request.AddHeader("Authorization", "Basic " + AuthToken);
				var response = client.Execute(request);
				var content = response.Content;

				await Task.Run(() =>
					{
						DoSomeWork();
					}

				);

				// If Content is null, the ToString call throws and the catch returns an empty
				// string.
				return content.ToString();
			}	
			catch(System.Exception ex)
			{
				return "";
			}
		}

		public static void DoSomeWork()
		{
			
		}

		/// <summary>
		/// Sends the image as a multipart form; the bytes field is the given string wrapped in
		/// square brackets.
		/// </summary>
		public static async Task<Boolean> PostImageToPortal(string ByteArrayString, ImageUpload Data, string AuthToken, string UserID)
		{
			try
			{
				var client = new RestClient (Uri);
				
				var request = new RestRequest (ServiceUris.ImagePostUri, Method.POST);
				request.AddHeader("Content-Type", "multipart/form-data; charset=utf-8");
				request.AddHeader("Authorization", "Basic " + AuthToken);
				
				request.RequestFormat = DataFormat.Json;
				request.AlwaysMultipartFormData = true;

				request.AddParameter("userId", UserID);
				request.AddParameter("groupId", 10181);
				request.AddParameter("sourceFileName", Data.ImageName);
				request.AddParameter("title", Data.Title);
				request.AddParameter("description", Data.Description);
				request.AddParameter("bytes", "[" + ByteArrayString + "]");

				try
				{
					var response = client.Execute (request);
					var content = response.Content;

					// A request that failed on the network or with an HTTP error, or a body of "0",
					// is a failure; any other answer is success.
					return response.IsSuccessful && content != "0";
				}
				catch(Exception ex)
				{
					return false;
				}
			}
			catch(Exception ex)
			{
				return false;
			}
		}

		HttpClient CreateHttpClient(string AuthorizationToken)
		{			
			return httpClient;
		}
	}
}
