/*
 * Payload carrying the access token sent in reply to a token request.
 */
namespace DalviTra
{
    public class ResponseTokenModel
    {
        public string token { get; set; }
    }
}
