/*
 * Holds an identifier paired with a URL for a client update.
 */
namespace Backend {
    public class ClientUpdateDef {
        public string Id;
        public string Url;
    }
}
