/*
 * User name and password pair read from a stored credential.
 */
namespace CYROTO.Services.Model
{
    public class Credential
    {
        public string UserName { get; set; }
        public string Password { get; set; }
    }
}
