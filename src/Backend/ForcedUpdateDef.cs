namespace Backend
{
    /// <summary>
    /// A pending update request with the message shown for each kind of request.
    /// </summary>
    public class ForcedUpdateDef
    {
        public ForcedUpdateAction Action;
        public string SoftMessage;
        public string ForcedMessage;
    }
}
