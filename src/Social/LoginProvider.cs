namespace Social
{
    /// <summary>
    /// Who signed the user in, as saved in User.xml (by name) and sent to the backend lower-cased.
    /// </summary>
    public enum LoginProvider
    {
        None = 0,
        Rave,
        Facebook,
    }
}
