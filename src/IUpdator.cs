// The game's own per-frame update interface (missing from the first commit), ticked by UpdatorManager.

public interface IUpdator
{
    void UpdateByTime(float time);
}
