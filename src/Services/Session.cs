/*
 * Holds the signed-in user's identity as process-wide static state and derives permission flags
 * from Role.
 */
using System;

namespace analytic.WPF.Services
{
    public static class Session
    {
        public static string Login { get; set; }
        public static string FullName { get; set; }
        public static string Role { get; set; }
        public static string Token { get; set; }   // сессия входа под именем администратора

        public static string WindowsLogin
        {
            get { return Environment.UserDomainName + "\\" + Environment.UserName; }
        }

        public static bool IsAdmin
        {
            get { return Role == "Admin"; }
        }

        public static bool CanEdit
        {
            // Role checks are exact, case-sensitive matches, and a null Role grants no permission.
            get { return Role == "Admin" || Role == "Manager" || Role == "Analyst"; }
        }

        public static bool CanApprove
        {
            get { return Role == "Admin" || Role == "Manager"; }
        }
    }
}
