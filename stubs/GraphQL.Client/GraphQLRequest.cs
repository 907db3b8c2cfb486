// Stand-in for GraphQL.Client (not served here): request, response and error types.
using System.Collections.Generic;

namespace GraphQL
{
    public class GraphQLRequest
    {
        public string Query { get; set; }
        public object Variables { get; set; }
    }

    public class GraphQLResponse<T>
    {
        public T Data { get; set; }
        public GraphQLError[] Errors { get; set; }
    }

    public class GraphQLError
    {
        public string Message { get; set; }
        public Dictionary<string, object> Extensions { get; set; }
    }
}
