/*
 * Hides where EmailConfiguration comes from behind one parameterless getter.
 */
namespace SyreTor.Services
{
    using SyreTor.Models;

    public interface IEmailConfigurationProvider
    {
        EmailConfiguration GetEmailConfiguration();
    }
}
