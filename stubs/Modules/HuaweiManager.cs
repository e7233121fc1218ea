// Stand-in for the game's HuaweiManager module, the Huawei SDK bridge. Only added as a module
// (GameState_Initializing); there is no device or SDK here, so it does nothing.
public class HuaweiManager : Zenlarel.Module
{
}
