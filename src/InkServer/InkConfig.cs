namespace Agent.InkServer
{
    /// <summary>
    /// Where the ink server is: its host name, without scheme ("https://" is added by the callers).
    /// </summary>
    public static class InkConfig
    {
        public static string serverURL = "ink-server.example";
    }
}
