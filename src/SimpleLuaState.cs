using LuaInterface;

/// <summary>
/// A Lua state built over several frames: each Init call runs the next stage, and the state is
/// ready once m_Counter_Init reaches 4.
/// </summary>
public class SimpleLuaState : LuaState
{
    public int m_Counter_Init = 0;

    public SimpleLuaState()
        : base(false)
    {
    }

    public void Init()
    {
        switch (m_Counter_Init)
        {
            case 0:
                OpenState();
                break;
            case 1:
                OpenStandardLibs();
                break;
            case 2:
                InitObjectHandles();
                break;
            case 3:
                InitSearcher();
                break;
            default:
                return;
        }
        m_Counter_Init++;
    }
}

/// <summary>
/// Reads the scripts from the lua folder of the main resources, where the hot update puts them.
/// </summary>
public class SimpleLuaLoader : LuaFileUtils
{
    public SimpleLuaLoader()
    {
        AddSearchPath(GameSettings.MainResourcePath + "lua/");
    }
}
