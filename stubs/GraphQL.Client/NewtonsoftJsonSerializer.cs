// Stand-in for GraphQL.Client (not served here): the Newtonsoft.Json serializer of the client.
using GraphQL.Client.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace GraphQL.Client.Serializer.Newtonsoft
{
    public class NewtonsoftJsonSerializer
    {
        /// <summary>
        /// Dates go out with their offset (the server's DateTime scalar wants one), enums by name, and
        /// strings come back as sent.
        /// </summary>
        private readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            DateTimeZoneHandling = DateTimeZoneHandling.Local,
            DateParseHandling = DateParseHandling.None,
            Converters = { new StringEnumConverter() }
        };

        internal string Serialize(GraphQLRequest request) =>
            JsonConvert.SerializeObject(new { query = request.Query, variables = request.Variables }, settings);

        internal GraphQLResponse<T> Deserialize<T>(string body) =>
            JsonConvert.DeserializeObject<GraphQLResponse<T>>(body, settings);
    }
}
