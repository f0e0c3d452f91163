/*
 * Adapts ASP.NET membership to IAccountRepository: each supported override resolves a repository
 * through the injected Ninject kernel, forwards the call and maps the result to membership types,
 * with users wrapped in NewsPressMembershipUser. The kernel must be injected before any override
 * runs, since every repository access goes through it. Features the repository does not offer,
 * such as paging, lookup by email, reset and unlock, throw NotSupportedException.
 */
using System;
using System.Web.Security;
using Ninject;
using NewsPress.Domain.Abstract;
using NewsPress.Domain.Entity;

namespace NewsPress.Infastr
{
    public class NewsPressMembershipProvider : MembershipProvider
    {
        [Inject]
        public IKernel Kernel { get; set; }

        // A repository on the context of the current request.
        private IAccountRepository AccountRepository { get { return Kernel.Get<IAccountRepository>(); } }

        public override bool ValidateUser(string username, string password)
        {
            return AccountRepository.ValidateUser(username, password);
        }

        /// <summary>
        /// Email, question, answer and providerUserKey are ignored; only name, password and
        /// approval reach the new User. The password is passed on as typed, and the repository
        /// tests expect SaveUsers to store neither it nor its bare MD5.
        /// </summary>
        public override MembershipUser CreateUser(string username, string password, string email, string passwordQuestion, string passwordAnswer, bool isApproved, object providerUserKey, out MembershipCreateStatus status)
        {
            // Checked first so that a taken name yields DuplicateUserName instead of an exception
            // from the save.
            if (AccountRepository.GetUserByName(username) != null)
            {
                status = MembershipCreateStatus.DuplicateUserName;
                return null;
            }
            User user = new User { Username = username, Password = password, Status = isApproved };
            try
            {
                AccountRepository.SaveUsers(user);
            }
            catch (Exception)
            {
                // Any failure while saving, including a duplicate that gets past the check above,
                // becomes ProviderError with no user.
                status = MembershipCreateStatus.ProviderError;
                return null;
            }
            status = MembershipCreateStatus.Success;
            return new NewsPressMembershipUser(user);
        }

        public override MembershipUser GetUser(string username, bool userIsOnline)
        {
            User user = AccountRepository.GetUserByName(username);
            return user == null ? null : new NewsPressMembershipUser(user);
        }

        public override bool DeleteUser(string username, bool deleteAllRelatedData)
        {
            // An unknown name passes null on to the repository; the result is true whenever no
            // exception escapes, and deleteAllRelatedData is ignored.
            AccountRepository.DeleteUser(AccountRepository.GetUserByName(username));
            return true;
        }

        public override bool ChangePassword(string username, string oldPassword, string newPassword)
        {
            // Checking the old password first also refuses blocked users, since the repository
            // tests expect ValidateUser to fail for members of the Block role.
            if (!AccountRepository.ValidateUser(username, oldPassword))
                return false;
            AccountRepository.ChangePassword(username, newPassword);
            return true;
        }

        /// <summary>
        /// The setter discards its value, so the name stays NewsPress.
        /// </summary>
        public override string ApplicationName { get { return "NewsPress"; } set { } }
        public override bool EnablePasswordReset { get { return false; } }
        public override bool EnablePasswordRetrieval { get { return false; } }
        /// <summary>
        /// Reading this or PasswordAttemptWindow throws, so code that inspects lockout settings
        /// fails against this provider.
        /// </summary>
        public override int MaxInvalidPasswordAttempts { get { throw new NotSupportedException(); } }
        public override int MinRequiredNonAlphanumericCharacters { get { return 0; } }
        /// <summary>
        /// Reported limits are one character minimum, no symbols required and no strength pattern.
        /// </summary>
        public override int MinRequiredPasswordLength { get { return 1; } }
        public override int PasswordAttemptWindow { get { throw new NotSupportedException(); } }
        public override MembershipPasswordFormat PasswordFormat { get { return MembershipPasswordFormat.Hashed; } }
        public override string PasswordStrengthRegularExpression { get { return String.Empty; } }
        public override bool RequiresQuestionAndAnswer { get { return false; } }
        public override bool RequiresUniqueEmail { get { return false; } }
        public override bool ChangePasswordQuestionAndAnswer(string username, string password, string newPasswordQuestion, string newPasswordAnswer) { throw new NotSupportedException(); }
        public override MembershipUserCollection FindUsersByEmail(string emailToMatch, int pageIndex, int pageSize, out int totalRecords) { throw new NotSupportedException(); }
        public override MembershipUserCollection FindUsersByName(string usernameToMatch, int pageIndex, int pageSize, out int totalRecords) { throw new NotSupportedException(); }
        public override MembershipUserCollection GetAllUsers(int pageIndex, int pageSize, out int totalRecords) { throw new NotSupportedException(); }
        public override int GetNumberOfUsersOnline() { throw new NotSupportedException(); }
        public override string GetPassword(string username, string answer) { throw new NotSupportedException(); }
        public override MembershipUser GetUser(object providerUserKey, bool userIsOnline) { throw new NotSupportedException(); }
        public override string GetUserNameByEmail(string email) { throw new NotSupportedException(); }
        public override string ResetPassword(string username, string answer) { throw new NotSupportedException(); }
        public override bool UnlockUser(string userName) { throw new NotSupportedException(); }
        public override void UpdateUser(MembershipUser user) { throw new NotSupportedException(); }
    }
}
