/*
 * Adapts a domain User to the ASP.NET MembershipUser type by exposing its username and a fixed
 * provider name; all other members keep the base class behaviour.
 */
using System.Web;
using NewsPress.Domain.Entity;
namespace NewsPress.Infastr
{
    public class NewsPressMembershipUser:System.Web.Security.MembershipUser
    {
        private User _user;
        public override string ProviderName { get { return "NewsPressMembershipProvider"; } }
        public override string UserName
        {
            get { return _user.Username; }
        }

        public NewsPressMembershipUser(User user)
        {
            _user = user;
        }
    }
}
