/*
 * Pins two text helpers. GraphQLErrors.Describe must give each error's message followed by its
 * extensions, keep the input order, and give an empty string for no errors.
 * AuthService.UserMessage must strip a leading exception type name and colon, but keep an ordinary
 * text that merely contains a colon.
 */
using System.Collections.Generic;
using analytic.WPF.GraphQL;
using analytic.WPF.Services;
using GraphQL;
using Xunit;

namespace analytic.WPF.Tests
{
    public class ErrorTextTests
    {
        [Fact]
        public void Describe_JoinsMessagesWithTheirExtensions()
        {
            var text = GraphQLErrors.Describe(new[]
            {
                new GraphQLError { Message = "first", Extensions = new Dictionary<string, object> { ["code"] = "AUTH" } },
                new GraphQLError { Message = "second" }
            });

            Assert.Contains("first", text);
            Assert.Contains("\"code\": \"AUTH\"", text);
            // The second message must come after the first error's extensions, which proves the
            // errors are written in order.
            Assert.True(text.IndexOf("second") > text.IndexOf("AUTH"));
            Assert.Equal(string.Empty, GraphQLErrors.Describe(new GraphQLError[0]));
        }

        [Fact]
        public void UserMessage_DropsOnlyAnExceptionPrefix()
        {
            Assert.Equal("Пароль слишком короткий",
                AuthService.UserMessage("System.ArgumentException: Пароль слишком короткий"));
            Assert.Equal("Ошибка: нет доступа", AuthService.UserMessage("Ошибка: нет доступа"));
        }
    }
}
