// The game's own event receiver interface (missing from the first commit).

public interface IEventReceiver
{
    void OnEvent(GameEvent e);
}
