// The interface of an object that receives game events.

public interface IEventReceiver
{
    void OnEvent(GameEvent e);
}
