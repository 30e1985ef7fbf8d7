using UnityEngine;

public class CSingleton<T> where T :new()
{
    static T instance;
 
    /// <summary>
    /// Awake and then Start run from the base constructor, so a subclass's overrides run before its
    /// own constructor body.
    /// </summary>
    public CSingleton()
    {
        Awake();
        Start();
    }

 
    public static T I
    {
        get
        {
            if (instance == null)
            {
				instance = ((default(T) != null)? default(T): new T());
            }
 
            return instance;
        }
    }
 
    //非MonoBehaviorのためにAwake等はCsingletonにて処理対応することが必要
 
    protected virtual void Awake(){}
    protected virtual void Start(){}
 
    public static bool IsValid()
    {
        return instance != null;
    }

    public void Clean()
    {
		instance = default(T);
    }
}
