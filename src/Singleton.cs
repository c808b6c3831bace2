/// <summary>
/// Base of the plain managers: holds the one instance of T, made by CreateInstance.
/// </summary>
public class Singleton<T> where T : class, new()
{
    private static T mInstance = null;

    public static T GetInstance()
    {
        return mInstance;
    }

    public static void CreateInstance()
    {
        if (mInstance == null)
        {
            // Stored only once the constructor has returned, so a constructor still sees null
            mInstance = new T();
        }
    }
}
