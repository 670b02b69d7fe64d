namespace Social
{
    /// <summary>
    /// The analytics "login_channel": which identity the signed-in user's account is linked to
    /// (None for e-mail only or not logged in).
    /// </summary>
    public enum LoginChanel
    {
        None = 0,
        Facebook,
        Plus,
        Bfg,
    }
}
