/*
 * Signature for a listener that receives the sender object and an EventMessage.
 */
namespace NEventSystem
{
    public delegate void ListenerDelegate(object sender, EventMessage message);
}
