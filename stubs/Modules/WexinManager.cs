// Stand-in for the game's WexinManager module, the WeChat login SDK bridge. Only added as a module
// (GameState_Initializing); there is no device or SDK here, so it does nothing.
public class WexinManager : Zenlarel.Module
{
}
