/*
 * Joins GraphQL errors into one readable text. Each error contributes its message, then its
 * extensions as indented JSON when present, then a blank line. A null or empty array yields an
 * empty string.
 */
using System.Text;
using GraphQL;
using Newtonsoft.Json;

namespace analytic.WPF.GraphQL
{
    public static class GraphQLErrors
    {
        /// <summary>Собирает читаемый текст ошибки: сообщение и extensions.</summary>
        public static string Describe(GraphQLError[] errors)
        {
            if (errors == null || errors.Length == 0)
                return string.Empty;

            var sb = new StringBuilder();
            foreach (var e in errors)
            {
                sb.AppendLine(e.Message);
                if (e.Extensions != null)
                    sb.AppendLine(JsonConvert.SerializeObject(e.Extensions, Formatting.Indented));
                sb.AppendLine();
            }
            return sb.ToString();
        }
    }
}
