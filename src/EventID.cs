// The event ids; kept apart from 30001, 90000-90007 and 990005.

public enum EventID
{
    ASSET_TEXTURE_LOADER_OVER = 1001,
    ReloadMainInterface = 1002,
}
