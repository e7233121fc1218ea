// Stand-in for the game's StoreKitUtil module, the StoreKit (App Store purchase) bridge. Only added as a module
// (GameState_Initializing); there is no device or SDK here, so it does nothing.
public class StoreKitUtil : Zenlarel.Module
{
}
