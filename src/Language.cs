// The game's own language list (missing from the first commit): the languages LauncherXML holds, valued as UnityEngine.SystemLanguage.

public enum Language
{
    Arabic = 1,
    English = 10,
}
