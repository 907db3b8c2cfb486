/*
 * Builds a GraphQL client aimed at "/graphql" under the ServerUrl app setting. The caller is
 * identified by an X-Token header when the session holds a token, otherwise by an X-User header
 * with the Windows login.
 */
using GraphQL.Client.Http;
using GraphQL.Client.Serializer.Newtonsoft;
using System;
using System.Configuration;
using System.Net.Http;
using analytic.WPF.Services;

namespace analytic.WPF.GraphQL
{
public class GraphQLClientFactory
{
public static GraphQLHttpClient Create()
    {
        var baseUrl = (ConfigurationManager.AppSettings["ServerUrl"]
                       ?? "").TrimEnd('/');

        // A fresh HttpClient per call means the header reflects the Session state at the moment of
        // creation.
        var httpClient = new HttpClient();
        if (!string.IsNullOrEmpty(Session.Token))
            httpClient.DefaultRequestHeaders.Add("X-Token", Session.Token);
        else
            httpClient.DefaultRequestHeaders.Add("X-User", Session.WindowsLogin);

        return new GraphQLHttpClient(
            new GraphQLHttpClientOptions { EndPoint = new Uri(baseUrl + "/graphql") },
            new NewtonsoftJsonSerializer(),
            httpClient);
    }
}
}
