/// <summary>
/// Asset bundle module. Nothing asks it to load a bundle yet, so it is ready once initialized.
/// </summary>
public class AssetBundleManager : Zenlarel.Module
{
    private bool m_WaitingForInitialize = true;

    public bool WaitingForInitialize
    {
        get { return m_WaitingForInitialize; }
    }

    public override void Initialize()
    {
        m_WaitingForInitialize = false;
    }
}
