// Stand-in for the native in-app purchase bridge IOSIAP. There is no store: Init sets up
// nothing; nothing is ever bought, so the game stays unpaid.
public class IOSIAP
{
    private static IOSIAP m_Instance;

    public static IOSIAP getInstance()
    {
        return m_Instance ?? (m_Instance = new IOSIAP());
    }

    public void Init()
    {
    }
}
