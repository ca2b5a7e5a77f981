namespace ClassLibrary.Model
{
    /// <summary>
    /// Reply of the login and redirect services, and the session row of the Autologin table.
    /// </summary>
    public class ModelLogin
    {
        public int IDBanco { get; set; }
        public string NIU { get; set; }
        public string Token { get; set; }
        public string TokenRefresh { get; set; }
        public string errorCode { get; set; }
        public string Message { get; set; }
        public int Status { get; set; }
        public string Id { get; set; }
        public string URL { get; set; }
    }
}
