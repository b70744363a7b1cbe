/// <summary>
/// Carries an access token with its type, owning user id and expires_in value.
/// </summary>
public class TokenModel
{
    public int user_id { get; set; }
    public int expires_in { get; set; }
    public string access_token { get; set; }
    public string token_type { get; set; }
}
