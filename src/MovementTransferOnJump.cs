/*
 * Serializable enumeration of four modes, from None to PermaLocked.
 */
using System;

[Serializable]
public enum MovementTransferOnJump
{
    None = 0,
    InitTransfer = 1,
    PermaTransfer = 2,
    PermaLocked = 3,
}
