// The language list: the languages LauncherXML holds, valued as UnityEngine.SystemLanguage.

public enum Language
{
    Arabic = 1,
    English = 10,
}
