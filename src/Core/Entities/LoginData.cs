namespace BrileBex.Core.Entities
{
    public class LoginData
    {
        public string Email { get; set; }

        public string Password { get; set; }

        public string Timezone { get; set; }
    }
}
