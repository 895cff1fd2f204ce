/// <summary>
/// Whether the social user is logged out or logged in.
/// </summary>
public enum SocialStatus
{
    LoggedOut,
    LoggedIn
}
