/*
 * Runs xUnit checks against the engine's exported calls: battle state and speed, the play log,
 * renderer strings, Bluetooth matching, delayed packet delivery, user check, and the rematch and
 * error dialogs, ending with CpuAI table setup. Tests run serially, so each one either calls
 * Bluetooth_Cleanup or goes through Connect to start from a known link state. Callbacks write into
 * static fields, and the tests reset those fields before acting and assert on them afterwards.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using Xunit;
using static ZalviDor.BattleCore.GameInfoInterface;

// The engine keeps one state per process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZalviDor.BattleCore.Tests
{
    public class GameInfoInterfaceTests
    {
        // Kept referenced for as long as the engine may call them.
        static string invitationName;
        /// <summary>
        /// Counts rematch dialog callbacks, and tests set it to 0 before sending.
        /// </summary>
        static int rematchDialogs;
        /// <summary>
        /// Holds the last code from the error dialog callback, where 0 means no dialog since the
        /// last reset.
        /// </summary>
        static int errorCode;
        static readonly onInvitationReceivedDelegate onInvitation = (name, size) => invitationName = Marshal.PtrToStringAnsi(name, size);
        static readonly onRematchDialogShownDelegate onRematch = () => rematchDialogs++;
        static readonly onErrorDialogShownDelegate onError = code => errorCode = code;

        /// <summary>
        /// Brings the engine to a connected link. The search finds this device at index 0, and the
        /// invitation to it is then accepted.
        /// </summary>
        static void Connect()
        {
            Bluetooth_Initialize();
            Bluetooth_SetDisplayName("Player1".ToCharArray(), 7);
            Bluetooth_Search();
            SetDelegate_OnInvitationReceived(onInvitation);
            Bluetooth_SendInvitationToChild(0);
            Bluetooth_AcceptInvitation();
        }

        /// <summary>
        /// Returns null unless result is 1, so an empty queue can be asserted with Assert.Null.
        /// </summary>
        static string GetPacketText()
        {
            IntPtr data = Bluetooth_GetPacket(out int result, out int size);
            return result == 1 ? Marshal.PtrToStringAnsi(data, size) : null;
        }

        [Fact]
        public void BattleState()
        {
            // A leftover connection from another test would make CanGamePause return 0, so the
            // link is cleared first.
            Bluetooth_Cleanup();
            SetGameSpeed(1);
            float before = GetBattleTime();
            // At speed 1, 20 ms is enough for battle time to rise above the earlier reading.
            Thread.Sleep(20);
            Assert.True(GetBattleTime() > before);
            Assert.Equal(1, GetRoundNo());
            Assert.Equal(-1, GetWinnerPlayerNo());
            Assert.Equal(0, IsGamePaused());
            Assert.Equal(1, CanGamePause());
        }

        [Fact]
        public void GameSpeedReadsBackAndZeroPauses()
        {
            SetGameSpeed(2);
            Assert.Equal(2f, GetGameSpeed());
            SetGameSpeed(0.5f);
            Assert.Equal(0.5f, GetGameSpeed());
            // Speed 0 acts as a pause: IsGamePaused turns nonzero and battle time stays fixed
            // across the sleep.
            SetGameSpeed(0);
            Assert.NotEqual(0, IsGamePaused());
            float paused = GetBattleTime();
            Thread.Sleep(20);
            Assert.Equal(paused, GetBattleTime());
            // Speed is shared engine state, so it is put back to 1 for later tests.
            SetGameSpeed(1);
        }

        [Fact]
        public void PlayLogAgreesWithBattleState()
        {
            float before = GetBattleTime();
            GetGamePlayLog(out GamePlayLog log);
            // The log is taken between two reads of the battle time, so its time must fall within
            // them.
            Assert.InRange(log.battle_time, before, GetBattleTime());
            Assert.Equal(GetRoundNo(), log.round_no);
            Assert.Equal(GetWinnerPlayerNo(), log.winner_player_no);
        }

        [Fact]
        public void RendererStringsFillCallersBuffer()
        {
            Func<char[], int, int>[] getters = { GLES_GetVendor, GLES_GetRenderer, GLES_GetVersion, GLES_GetExtensions };
            foreach (var get in getters)
            {
                var buffer = new char[128];
                int length = get(buffer, buffer.Length);
                string text = new string(buffer, 0, length);
                Assert.Contains("stand-in", text.Replace('_', '-'));
                // Trimming NULs must give back the same text, which shows the getter leaves every
                // char after the returned length at zero.
                Assert.Equal(text, new string(buffer).TrimEnd('\0'));

                var shortBuffer = new char[4];
                // A 4-char buffer is filled with the first four chars and the call returns 4, with
                // no slot kept for a terminator.
                Assert.Equal(4, get(shortBuffer, shortBuffer.Length));
                Assert.Equal(text.Substring(0, 4), new string(shortBuffer));
            }
        }

        [Fact]
        public void MatchingFindsThisDeviceAndConnects()
        {
            Bluetooth_Cleanup();
            // CheckAuth reads 0 before Initialize and 1 after it.
            Assert.Equal(0, Bluetooth_CheckAuth());
            Bluetooth_Initialize();
            Assert.Equal(1, Bluetooth_CheckAuth());
            Bluetooth_SetDisplayName("Player1".ToCharArray(), 7);
            Bluetooth_Search();
            Bluetooth_GetChildDeviceList();
            // The only device found is this one, under its own display name. Index 1 is past the
            // end, so it yields a null pointer with size 0.
            Assert.Equal(1, Bluetooth_GetDeviceInfoNum());
            IntPtr name = Bluetooth_GetDeviceInfo(0, out int size);
            Assert.Equal("Player1", Marshal.PtrToStringAnsi(name, size));
            Assert.Equal(IntPtr.Zero, Bluetooth_GetDeviceInfo(1, out size));
            Assert.Equal(0, size);
            // StopBrowsing returns 1 when it stops an active search and 0 when none is running.
            Assert.Equal(1, Bluetooth_StopBrowsing());
            Assert.Equal(0, Bluetooth_StopBrowsing());

            SetDelegate_OnInvitationReceived(onInvitation);
            invitationName = null;
            Bluetooth_SendInvitationToChild(0);
            Assert.Equal("Player1", invitationName);
            // Denying or cancelling drops the pending invitation, so the Accept that follows does
            // not connect and a new invitation is needed each time.
            Bluetooth_DenayInvitation();
            Bluetooth_AcceptInvitation();
            Assert.Equal(0, Bluetooth_IsConnected());
            Bluetooth_SendInvitationToChild(0);
            Bluetooth_Cancel();
            Bluetooth_AcceptInvitation();
            Assert.Equal(0, Bluetooth_IsConnected());

            Bluetooth_SendInvitationToChild(0);
            Bluetooth_AcceptInvitation();
            Assert.Equal(1, Bluetooth_IsConnected());
            // Once connected, pausing is no longer allowed.
            Assert.Equal(0, CanGamePause());
            Assert.Equal(0, Bluetooth_GetStageId());
            // Cleanup both disconnects and clears authorization.
            Bluetooth_Cleanup();
            Assert.Equal(0, Bluetooth_IsConnected());
            Assert.Equal(0, Bluetooth_CheckAuth());
        }

        [Fact]
        public void PacketsArriveInOrderAfterDelayFrames()
        {
            Connect();
            Bluetooth_SetDelayFrame(2);
            Bluetooth_SetMaxReservedFrames(8);
            Bluetooth_SetRoomIndex(3);
            Bluetooth_SendPacket("ab".ToCharArray(), 2);
            Bluetooth_SendPacket("cd".ToCharArray(), 2);
            IntPtr debug = Bluetooth_GetDebugString(0, out int size);
            // The debug line reflects the settings above and the two sent packets still waiting.
            Assert.Equal("connected=1 room=3 delay=2 max_reserved=8 waiting=2", Marshal.PtrToStringAnsi(debug, size));
            // With a delay of 2, the first Update releases nothing: null pointer, result 0, size
            // 0.
            Bluetooth_Update();
            Assert.Equal(IntPtr.Zero, Bluetooth_GetPacket(out int result, out size));
            Assert.Equal((0, 0), (result, size));
            // The second Update releases both packets, which come out in send order until the
            // queue is empty.
            Bluetooth_Update();
            Assert.Equal("ab", GetPacketText());
            Assert.Equal("cd", GetPacketText());
            Assert.Null(GetPacketText());

            // A delay of zero still takes one Update.
            Bluetooth_SetDelayFrame(0);
            Bluetooth_SendPacket("ef".ToCharArray(), 2);
            // Before the Update the packet is still held back.
            Assert.Null(GetPacketText());
            Bluetooth_Update();
            Assert.Equal("ef", GetPacketText());
        }

        [Fact]
        public void UserCheckHoldsUntilReset()
        {
            Connect();
            Assert.Equal(0, Bluetooth_CheckUser());
            // The flag goes from 0 to 1 once a user-check packet is sent on a live link, and it
            // stays set until ResetUserCheck.
            Bluetooth_SendUserCheckPacket();
            Assert.Equal(1, Bluetooth_CheckUser());
            Bluetooth_ResetUserCheck();
            Assert.Equal(0, Bluetooth_CheckUser());
        }

        [Fact]
        public void RematchComesBackThroughItsDelegate()
        {
            Connect();
            SetDelegate_OnRematchDialogShownDelegate(onRematch);
            rematchDialogs = 0;
            // Mode 2 raises the dialog callback once, and IsRematch returns that mode until the
            // end button is clicked.
            Bluetooth_SendRematch(2);
            Assert.Equal(1, rematchDialogs);
            Assert.Equal(2, Bluetooth_IsRematch());
            Bluetooth_OnRematchEndClicked();
            Assert.Equal(0, Bluetooth_IsRematch());
        }

        [Fact]
        public void SendingWhileNotConnectedShowsErrorDialogOnce()
        {
            Bluetooth_Cleanup();
            SetDelegate_OnErrorDialogShown(onError);
            SetDelegate_OnRematchDialogShownDelegate(onRematch);
            errorCode = 0;
            rematchDialogs = 0;
            // With no connection, a send raises the error dialog with a nonzero code.
            Bluetooth_SendPacket("ab".ToCharArray(), 2);
            Assert.NotEqual(0, errorCode);
            errorCode = 0;
            // While that dialog is still shown, a further failing call reports no new error, opens
            // no rematch dialog and sets no rematch mode.
            Bluetooth_SendRematch(1);
            Assert.Equal((0, 0, 0), (errorCode, rematchDialogs, Bluetooth_IsRematch()));
            // Dismissing the dialog lets the next failing call raise it again.
            Bluetooth_OnErrorDialogClicked();
            Bluetooth_SendUserCheckPacket();
            Assert.NotEqual(0, errorCode);
            Assert.Equal(0, Bluetooth_CheckUser());
            Bluetooth_OnErrorDialogClicked();
        }

        /// <summary>
        /// The libc calls let the test point file descriptor 1 at a temp file, so text the engine
        /// prints natively can be read back.
        /// </summary>
        [DllImport("libc")]
        static extern int dup(int fd);

        [DllImport("libc")]
        static extern int dup2(int fd, int fd2);

        [Fact]
        public void CpuAITablesGoThrough()
        {
            var info = new CpuAIInfo { distance = 1.5f, counter_card_delay_min = 10, counter_card_delay_max = 20, counter_right_back_percent = 30 };
            string path = Path.GetTempFileName();
            // A copy of standard output is saved and restored below, before the file is closed.
            int standardOutput = dup(1);
            using (var file = File.OpenWrite(path))
            {
                dup2((int)file.SafeFileHandle.DangerousGetHandle(), 1);
                CpuAI_SetupCpuAIInfo(ref info);
                CpuAI_SetupCommandDB(new[] { new CommandData { id = 11 }, new CommandData { id = 12 } }, 2);
                CpuAI_SetupAcitonDB(new[] { new ActionData { id = 21 }, new ActionData { id = 22 } }, 2);
                CpuAI_SetupCpuAIManagementDB(new[] { new CpuAIManagementData { id = 31 }, new CpuAIManagementData { id = 32 } }, 2);
                dup2(standardOutput, 1);
            }
            // Each setup call prints one line: the info fields, or for each table its entry count
            // followed by the ids in array order.
            Assert.Equal(
                "CpuAIInfo: distance=1.5 counter_card_delay_min=10 counter_card_delay_max=20 counter_right_back_percent=30\n" +
                "CommandDB 2: 11 12\nActionDB 2: 21 22\nCpuAIManagementDB 2: 31 32\n",
                File.ReadAllText(path));
            File.Delete(path);
        }
    }
}
