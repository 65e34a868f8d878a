/*
 * Declares a MonoSingleton subclass whose Init override is empty and which holds no state.
 */
using UnityEngine;

public class MCP : MonoSingleton<MCP> {

    public override void Init()
    {
    }
}
