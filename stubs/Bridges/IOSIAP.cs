// Stand-in for the native in-app purchase bridge IOSIAP. There is no store: it only records
// that it was initialized; nothing is ever bought, so the game stays unpaid.
public class IOSIAP
{
    private static IOSIAP m_Instance;

    public static IOSIAP getInstance()
    {
        return m_Instance ?? (m_Instance = new IOSIAP());
    }

    public bool Initialized { get; private set; }

    public void Init()
    {
        Initialized = true;
    }
}
