using UnityEngine;

public abstract class NetConstants
{
    /// <summary>
    /// 0.08 s between sends gives 12.5 updates per second.
    /// </summary>
    public const float PlayerSendPause = 0.08f; // How frequently this client sends messages.
    public const float TeleportDistance = 3f;
}
