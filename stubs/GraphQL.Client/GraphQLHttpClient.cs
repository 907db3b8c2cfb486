// Stand-in for GraphQL.Client (not served here): a GraphQL client over HTTP POST.
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using GraphQL.Client.Serializer.Newtonsoft;

namespace GraphQL.Client.Http
{
    public class GraphQLHttpClientOptions
    {
        public Uri EndPoint { get; set; }
    }

    /// <summary>
    /// Posts {query, variables} as JSON through the given HttpClient, so its headers go along, and
    /// reads data and errors from the body whatever the HTTP status.
    /// </summary>
    public class GraphQLHttpClient
    {
        private readonly GraphQLHttpClientOptions options;
        private readonly NewtonsoftJsonSerializer serializer;
        private readonly HttpClient httpClient;

        public GraphQLHttpClient(GraphQLHttpClientOptions options, NewtonsoftJsonSerializer serializer, HttpClient httpClient)
        {
            this.options = options;
            this.serializer = serializer;
            this.httpClient = httpClient;
        }

        public Task<GraphQLResponse<T>> SendQueryAsync<T>(GraphQLRequest request) => SendAsync<T>(request);

        public Task<GraphQLResponse<T>> SendMutationAsync<T>(GraphQLRequest request) => SendAsync<T>(request);

        private async Task<GraphQLResponse<T>> SendAsync<T>(GraphQLRequest request)
        {
            var content = new StringContent(serializer.Serialize(request), Encoding.UTF8, "application/json");
            using (var response = await httpClient.PostAsync(options.EndPoint, content))
            {
                var body = await response.Content.ReadAsStringAsync();
                // A refused query still carries an errors body; anything else is a transport failure.
                if (!response.IsSuccessStatusCode && !body.TrimStart().StartsWith("{"))
                    throw new HttpRequestException($"{(int)response.StatusCode} {response.ReasonPhrase}");
                return serializer.Deserialize<T>(body);
            }
        }
    }
}
