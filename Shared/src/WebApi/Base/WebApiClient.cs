using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace Shared.WebApi.Base
{
	/// <summary>
	/// Base of the service clients: one HttpClient per instance, JSON posts to the service address
	/// (the brand's ServiceURL, or DefaultServiceURL where the brand has none) with retries.
	/// </summary>
	public abstract class WebApiClient
	{
		/// <summary>
		/// Outcome of a post; Value is the deserialized reply, default when the post failed.
		/// </summary>
		public class PostResult<T>
		{
			public T Value { get; set; }
			public bool Successful { get; set; }
		}

		/// <summary>
		/// Service address used when App.Brand.ServiceURL is empty.
		/// </summary>
		public static string DefaultServiceURL { get; set; } = "";

		protected string url;
		protected HttpClient client;
		protected int maximumAttempts;

		protected WebApiClient(double timeoutMillis, int maximumAttempts)
		{
			this.maximumAttempts = maximumAttempts;

			string serviceUrl = App.Brand?.ServiceURL;
			if (string.IsNullOrEmpty(serviceUrl))
				serviceUrl = DefaultServiceURL;
			url = (serviceUrl ?? "").TrimEnd('/');

			client = new HttpClient();
			client.Timeout = TimeSpan.FromMilliseconds(timeoutMillis);
		}

		protected string contentToJSON(object content)
		{
			return Shared.Serializers.JSON.Serialize(content);
		}

		/// <summary>
		/// Posts the request as JSON and reads the reply into T. A failed attempt (no connection, an
		/// error status or an unreadable reply) is repeated up to maximumAttempts times in all; a
		/// timeout ends the call. Never returns null.
		/// </summary>
		protected async Task<PostResult<T>> Post<T>(string fullUrl, object request)
		{
			PostResult<T> result = new PostResult<T>();
			int attempts = 0;

			while (!result.Successful && attempts++ < Math.Max(1, maximumAttempts))
			{
				try
				{
					var content = new StringContent(contentToJSON(request), Encoding.UTF8, "application/json");
					HttpResponseMessage message = await client.PostAsync(fullUrl, content);
					string json = await message.Content.ReadAsStringAsync();

					if (message.IsSuccessStatusCode)
					{
						result.Value = Shared.Serializers.JSON.Deserialize<T>(json);
						result.Successful = true;
					}
				}
				catch (TaskCanceledException)
				{
					break;
				}
				catch (Exception)
				{
				}
			}

			return result;
		}
	}
}
