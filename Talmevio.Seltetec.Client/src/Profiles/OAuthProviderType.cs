/*
 * Identity provider kind that discovery sets from the Azure or OAuth element; None is the enum's
 * default value.
 */
namespace Talmevio.Seltetec.Client.Profiles
{
    public enum OAuthProviderType
    {
        None,
        Azure,
        Generic
    }
}
