// Stand-in for the game's BlueTooth module, the Bluetooth LE device bridge. Only added as a module
// (GameState_Initializing); there is no device or SDK here, so it does nothing.
public class BlueTooth : Zenlarel.Module
{
}
