using System;
using System.DirectoryServices.AccountManagement;

namespace analytic.WPF.Services
{
    public static class DomainLookup
    {
        /// <summary>Имя пользователя по логину домена. Бросает исключение, если домен недоступен</summary>
        public static string FindDisplayName(string login)
        {
            var parts = (login ?? "").Split('\\');
            if (parts.Length != 2 || parts[0].Length == 0 || parts[1].Length == 0)
                throw new ArgumentException("Логин нужно указать в формате ДОМЕН\\пользователь.");

            using (var context = new PrincipalContext(ContextType.Domain, parts[0]))
            using (var user = UserPrincipal.FindByIdentity(context, IdentityType.SamAccountName, parts[1]))
            {
                // Returns null when the domain answers but has no such account; an unreachable
                // domain throws instead.
                return user == null ? null : user.DisplayName;
            }
        }
    }
}
