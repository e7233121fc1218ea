/*
 * State entered once Lua main has started; it declares no members of its own.
 */
using UnityEngine;

public class GameState_Ready : GameStateBase
{
}
