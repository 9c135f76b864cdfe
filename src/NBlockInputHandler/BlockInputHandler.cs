/*
 * Logs the type of this block whenever a block-press event reaches the EventSystem on the same
 * GameObject. Listen and StopListening subscribe and unsubscribe that handler.
 */
using NGridBlocks;
using NEventSystem;
using NListeningComponent;
using NUtilities;

namespace NBlockInputHandler
{
internal class BlockInputHandler : ListeningComponent
{
    public BlockInputHandler()
    {
    }

    void OnBlockPress(object sender, EventMessage message)
    {
        // A GridBlock must sit on this GameObject, because block is read without a null check.
        GridBlock block = GetComponent<GridBlock>();
        EBlockType type = block.BlockType;
        Util.LogDebug(ELogTag.BLOCK_INPUT_HANDLER, "{0} type block was pressed", type.ToString());
    }

    #region implemented abstract members of ListeningComponent

    protected override void Listen()
    {
        Util.LogDebug(ELogTag.BLOCK_INPUT_HANDLER, "Block input handler listen");
        EventSystem system = GetComponent<EventSystem>();

        // Unity's object test: with no EventSystem on this GameObject, the handler never
        // subscribes and presses go unlogged.
        if(system)
        {
            system.Listen(EEventType.BLOCK_PRESS, OnBlockPress, false);
        }
    }

    protected override void StopListening()
    {
        Util.LogDebug(ELogTag.BLOCK_INPUT_HANDLER, "Block input handler stop listening");
        EventSystem system = GetComponent<EventSystem>();

        if(system)
        {
            system.StopListening(EEventType.BLOCK_PRESS, OnBlockPress);
        }
    }

    #endregion
}
}
