-- Sample Launcher script served by the stand-in CDN (the game logic proper is content that is not part of this project).
print("Launcher.lua: the Lua machine has started")

function main()
    local engine = AppEngine.LuaInstance()
    if engine ~= nil then
        engine:EndAllProgress()
    end
end
