/*
 * Drives the native battle engine once through each area it exposes. It sets the game speed, reads
 * back pause state and the play log, copies the renderer vendor string into a char buffer, and
 * loads a two-entry CPU AI command table. It then runs one Bluetooth round: register callbacks,
 * initialize, name and search, invite device 0 and accept, pass one packet through an Update,
 * request a rematch, and clean up.
 */
using System;
using System.Runtime.InteropServices;
using static ZalviDor.BattleCore.GameInfoInterface;

// The game's part: battle state, the renderer, a CPU AI table and one Bluetooth round.
SetGameSpeed(2);
GetGamePlayLog(out GamePlayLog log);
Console.WriteLine($"speed {GetGameSpeed()}, paused {IsGamePaused()}, can pause {CanGamePause()}");
Console.WriteLine($"play log: time {log.battle_time}, round {log.round_no}, winner {log.winner_player_no}");

var vendor = new char[64];
// The getter returns the count of chars it wrote, so the string takes only that prefix of the
// 64-char buffer.
Console.WriteLine($"GLES vendor: {new string(vendor, 0, GLES_GetVendor(vendor, vendor.Length))}");

CpuAI_SetupCommandDB(new[] { new CommandData { id = 1, command = 10 }, new CommandData { id = 2, command = 20 } }, 2);

onInvitationReceivedDelegate onInvitation = (name, size) =>
    Console.WriteLine($"invitation from {Marshal.PtrToStringAnsi(name, size)}");
onRematchDialogShownDelegate onRematch = () => Console.WriteLine($"rematch dialog, mode {Bluetooth_IsRematch()}");
SetDelegate_OnInvitationReceived(onInvitation);
SetDelegate_OnRematchDialogShownDelegate(onRematch);

Bluetooth_Initialize();
Bluetooth_SetDisplayName("Player1".ToCharArray(), 7);
Bluetooth_Search();
Console.WriteLine($"devices found: {Bluetooth_GetDeviceInfoNum()}");
Bluetooth_SendInvitationToChild(0);
Bluetooth_AcceptInvitation();
Console.WriteLine($"connected {Bluetooth_IsConnected()}, can pause {CanGamePause()}");

Bluetooth_SendPacket("hello".ToCharArray(), 5);
Bluetooth_Update();
// The pointer and size describe the packet text, and result reports whether a packet was waiting.
IntPtr packet = Bluetooth_GetPacket(out int result, out int packetSize);
Console.WriteLine($"packet: result {result}, \"{Marshal.PtrToStringAnsi(packet, packetSize)}\"");

Bluetooth_SendRematch(1);
Bluetooth_OnRematchEndClicked();
Bluetooth_Cleanup();
// Both delegates stay reachable until cleanup has run, because the engine was handed them earlier.
GC.KeepAlive(onInvitation);
GC.KeepAlive(onRematch);
