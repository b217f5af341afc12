/// <summary>
/// A table of localisation keys; GetString gives the text of a key in the current language.
/// </summary>
public abstract class StringTableBase<T> where T : StringTableBase<T>, new()
{
    static T s_Instance;

    public static T Instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = new T();
            }
            return s_Instance;
        }
    }

    public string GetString(string key)
    {
        return TalviNia.LocManager.Instance.GetLocString(key);
    }
}
