using UnityEngine;

/// <summary>
/// Base of the behaviour managers: holds the one T, on its own object kept across scene loads.
/// </summary>
public class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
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
            GameObject singletonObject = new GameObject(typeof(T).Name);

            DontDestroyOnLoad(singletonObject);

            mInstance = singletonObject.AddComponent<T>();
        }
    }
}
