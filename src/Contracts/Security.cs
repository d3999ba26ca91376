namespace CCServerProxies.Security
{
    /// <summary>
    /// What a sign-in hands back to the host. The providers read only the Ticket, which for the
    /// desktop provider is the database location.
    /// </summary>
    public class SecurityContext
    {
        public enum AccessOptionEnum
        {
            Local
        }

        public string Ticket;

        public SecurityContext(int userId, string ticket, string application, string userName, string password, string server, AccessOptionEnum accessOption)
        {
            Ticket = ticket;
        }
    }
}
