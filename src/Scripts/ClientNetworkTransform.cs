/*
 * Makes transform sync owner-authoritative, so owning clients move their own objects.
 */
using Unity.Netcode.Components;

public class ClientNetworkTransform : NetworkTransform
{
    protected override bool OnIsServerAuthoritative()
    {
        return false;
    }
}
