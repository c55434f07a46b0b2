/// <summary>
/// Holds four compile-time string constants for a client and a bot; const strings are copied into
/// each referencing assembly when it is built.
/// </summary>
public static class Secrets
{
    public const string client_id = "YOUR_CLIENT_ID";
    public const string client_secret = "YOUR_CLIENT_SECRET";
    public const string bot_access_token = "YOUR_BOT_ACCESS_TOKEN";
    public const string bot_refresh_token = "YOUR_BOT_REFRESH_TOKEN";
}
