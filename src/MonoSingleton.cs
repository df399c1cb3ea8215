using UnityEngine;

/// <summary>
/// Gives T one instance: the one in the scene, else a temporary one made on a new GameObject.
/// </summary>
public class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
{
    private static T _instance;

    public static bool isTemporaryInstance;

    public static T Instance
    {
        get
        {
            if (!_instance)
            {
                _instance = FindObjectOfType<T>();
                isTemporaryInstance = !_instance;
                if (isTemporaryInstance)
                {
                    _instance = new GameObject("Temporary " + typeof(T).Name).AddComponent<T>();
                }
            }
            return _instance;
        }
    }
}
