// Stands in for BestHTTP's BestHTTP.HTTPMethods: the HTTP verb of an HTTPRequest.
namespace BestHTTP
{
    public enum HTTPMethods
    {
        Get,
        Head,
        Post,
        Put,
        Delete,
        Patch
    }
}
