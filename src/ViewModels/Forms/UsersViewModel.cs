/*
 * Manages the user list through GraphQL: load all users, create one, and change a user's role or
 * full name. Every call goes through SendAsync, which shows the first error or exception in a
 * message box and returns null, so callers only check for null and report false. Successful
 * mutations patch Rows locally with the row the server returns instead of reloading the whole
 * list.
 */
using analytic.WPF.GraphQL;
using analytic.WPF.Services;
using DevExpress.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace analytic.WPF.ViewModels.Forms
{
public class UsersViewModel : BindableBase
{
public ObservableCollection<UserRow> Rows { get; } = new ObservableCollection<UserRow>();

    /// <summary>
    /// Each wrapper's property name matches the root field of its operation, so the response data
    /// deserializes straight into it.
    /// </summary>
    private class UsersResponse { public UserRow[] Users { get; set; } }
    private class CreateUserResponse { public UserRow CreateUser { get; set; } }
    private class SetUserRoleResponse { public UserRow SetUserRole { get; set; } }
    private class SetUserFullNameResponse { public UserRow SetUserFullName { get; set; } }

    /// <summary>
    /// One shared selection, so every operation returns complete rows that can stand in for the old
    /// ones.
    /// </summary>
    private const string Fields = "id login fullName role createdAt lastLoginAt";
public async Task LoadAsync()
    {
        var r = await SendAsync<UsersResponse>(
            "query { users { " + Fields + " } }", null, mutation: false);
        // On failure the previously loaded rows stay as they are.
        if (r?.Users == null) return;
        Rows.Clear();
        foreach (var u in r.Users) Rows.Add(u);
    }

    public async Task<bool> CreateAsync(string login, string fullName, string role)
    {
        var r = await SendAsync<CreateUserResponse>(
            "mutation ($login: String!, $fullName: String, $role: String!) " +
            "{ createUser(login: $login, fullName: $fullName, role: $role) { " + Fields + " } }",
            new { login, fullName, role }, mutation: true);
        if (r?.CreateUser == null) return false;
        // The new user is appended at the end, not re-sorted.
        Rows.Add(r.CreateUser);
        return true;
    }

    public async Task<bool> SetRoleAsync(UserRow row, string role)
    {
        var r = await SendAsync<SetUserRoleResponse>(
            "mutation ($id: Int!, $role: String!) { setUserRole(id: $id, role: $role) { " + Fields + " } }",
            new { id = row.Id, role }, mutation: true);
        if (r?.SetUserRole == null) return false;
        Replace(row, r.SetUserRole);
        return true;
    }

    public async Task<bool> SetFullNameAsync(UserRow row, string fullName)
    {
        var r = await SendAsync<SetUserFullNameResponse>(
            "mutation ($id: Int!, $fullName: String) { setUserFullName(id: $id, fullName: $fullName) { " + Fields + " } }",
            new { id = row.Id, fullName }, mutation: true);
        if (r?.SetUserFullName == null) return false;
        Replace(row, r.SetUserFullName);
        return true;
    }

    /// <summary>
    /// Finds the old row by reference. If that instance is no longer in Rows, for example after a
    /// reload created new objects, the server's result is not applied to the list.
    /// </summary>
    void Replace(UserRow oldRow, UserRow newRow)
    {
        var i = Rows.IndexOf(oldRow);
        // Assigning by index raises a Replace notification, so only that item refreshes in bound
        // views.
        if (i >= 0) Rows[i] = newRow;
    }

    static async Task<T> SendAsync<T>(string query, object variables, bool mutation) where T : class
    {
        try
        {
            var client = GraphQLClientFactory.Create();
            var req = new global::GraphQL.GraphQLRequest { Query = query, Variables = variables };
            // The mutation flag selects SendMutationAsync or SendQueryAsync; the request itself is
            // identical.
            var r = mutation
                ? await client.SendMutationAsync<T>(req)
                : await client.SendQueryAsync<T>(req);
            if (r.Errors != null && r.Errors.Any())
            {
                // Only the first error is shown, passed through AuthService.UserMessage.
                MessageBox.Show(AuthService.UserMessage(r.Errors[0].Message), "Пользователи");
                return null;
            }
            return r.Data;
        }
        catch (Exception e)
        {
            // Shows only the exception message, without the stack trace.
            MessageBox.Show(e.Message, "Пользователи");
            return null;
        }
    }
}

public class UserRow
{
    public int      Id          { get; set; }
    public string   Login       { get; set; }
    public string   FullName    { get; set; }
    public string   Role        { get; set; }
    public DateTime CreatedAt   { get; set; }
    public DateTime? LastLoginAt { get; set; }

    public static readonly Dictionary<string, string> RoleNames = new Dictionary<string, string>
    {
        { "Admin",    "Администратор" },
        { "Manager",  "Менеджер" },
        { "Analyst",  "Аналитик" },
        { "Disabled", "Отключен" }
    };

    /// <summary>
    /// Known role codes map to display names, for example "Manager" to "Менеджер". An unknown code
    /// such as "Guest" is shown as is, and null stays null.
    /// </summary>
    public string RoleName => Role != null && RoleNames.TryGetValue(Role, out var n) ? n : Role;
}
}
