// The root scripts name the framework's types without a using of their own.
global using Zenlarel;
global using Zenlarel.Modules;
// The NetworkManager the root scripts register and call is the one with the account calls.
global using NetworkManager = Zenlarel.Old.NetworkManager;
