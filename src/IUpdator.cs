// The per-frame update interface, ticked by UpdatorManager.

public interface IUpdator
{
    void UpdateByTime(float time);
}
