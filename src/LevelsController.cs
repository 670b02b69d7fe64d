/// <summary>
/// Instance lazily creates a LevelsController, tracked by LeakWatcher in its constructor and
/// finalizer, and a LevelsControllerEngine, and returns the engine rather than the controller.
/// Destroy clears both, so the next Instance access creates new ones.
/// </summary>
public class LevelsController
{
    #region Instance
    private static LevelsController s_instance;
    private static LevelsControllerEngine s_engine;

    private LevelsController()
    {
        LeakWatcher.Instance.Ctor(this);
    }

    ~LevelsController()
    {
        LeakWatcher.Instance.Dtor(this);
    }

    public static LevelsControllerEngine Instance
    {
        get
        {
            if (s_instance == null)
            {
                s_instance = new LevelsController();
            }

            if (s_engine == null)
            {
                s_engine = new LevelsControllerEngine();
            }

            return s_engine;
        }
    }

    public static void Destroy()
    {
        s_instance = null;
        s_engine = null;
    }
    #endregion
}
