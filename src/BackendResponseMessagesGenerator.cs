/*
 * Turns a backend response into a message for the user. Only connection errors produce text, the
 * localized network-error string, which a subclass can replace by overriding GetNetworkError; a
 * null response or any other outcome yields null.
 */
using UnityEngine;


public class BackendResponseMessagesGenerator
{
    private BackendResponse m_response;

    public BackendResponseMessagesGenerator(BackendResponse response)
    {
        m_response = response;
    }

    public string GetText()
    {
        if (m_response == null)
        {
            return null;
        }

        if (m_response.IsConnectionError)
        {
            return GetNetworkError();
        }

        return null;
    }


    protected virtual string GetNetworkError()
    {
        return Localizator.Instance.Get("common.network.error.message");
    }
}
