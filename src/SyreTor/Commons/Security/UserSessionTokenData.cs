/*
 * Holds the user id and name that go into session tokens.
 */
namespace SyreTor.Commons.Security
{
    public class UserSessionTokenData
    {
        public int UserId { get; set; }
        public string Name { get; set; }
    }
}
