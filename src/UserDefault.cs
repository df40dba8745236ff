// The key/value settings store, over PlayerPrefs.
using UnityEngine;

public class UserDefault
{
    /// <summary>
    /// Made lazily on the first getInstance call and shared afterwards.
    /// </summary>
    private static UserDefault m_instance = null;

    public static UserDefault getInstance()
    {
        if (m_instance == null)
        {
            m_instance = new UserDefault();
        }
        return m_instance;
    }

    /// <summary>
    /// PlayerPrefs gives defaultValue when the key was never stored.
    /// </summary>
    public string getStringForKey(string key, string defaultValue = "")
    {
        return PlayerPrefs.GetString(key, defaultValue);
    }

    public void setStringForKey(string key, string value)
    {
        // PlayerPrefs keeps the value in memory; it is written to disk on PlayerPrefs.Save or on
        // quit, and nothing here calls Save.
        PlayerPrefs.SetString(key, value);
    }

    public int getIntegerForKey(string key, int defaultValue)
    {
        return PlayerPrefs.GetInt(key, defaultValue);
    }

    public void setIntegerForKey(string key, int value)
    {
        PlayerPrefs.SetInt(key, value);
    }
}
