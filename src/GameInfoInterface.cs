/*
 * Declares managed entry points into the native BattleCore library: battle state queries and
 * setters, OpenGL ES string queries, a Bluetooth session and packet API, callback registration and
 * loading of CPU AI tables. Every method is a static extern, so each call goes straight to the
 * native export named in its EntryPoint, and the class keeps no state of its own. The structs use
 * the default sequential layout, so their field order is what the native side sees. Bluetooth and
 * AI setup data cross the boundary as arrays or raw pointers with separate lengths.
 */
using System;
using System.Runtime.InteropServices;

namespace ZalviDor.BattleCore
{
    // C#からUnityに渡す情報
    public class GameInfoInterface
    {
        /// <summary>
        /// No CallingConvention or CharSet is given here or on any later import, so all of them use
        /// the DllImport defaults, including ANSI marshaling for the char[] parameters further
        /// down.
        /// </summary>
        [DllImport("BattleCore", EntryPoint = "BattleCoreGameInfoInterface_getBattleTime")]
        public static extern float GetBattleTime();

        [DllImport("BattleCore", EntryPoint = "BattleCoreGameInfoInterface_getGameSpeed")]
        public static extern float GetGameSpeed();

        [DllImport("BattleCore", EntryPoint = "BattleCoreGameInfoInterface_setGameSpeed")]
        public static extern void SetGameSpeed(float speed);

        /// <summary>
        /// Returns a plain int rather than a bool, and the declaration adds no mapping, so which
        /// values mean paused is fixed by the native export.
        /// </summary>
        [DllImport("BattleCore", EntryPoint = "BattleCoreGameInfoInterface_isGamePaused")]
        public static extern int IsGamePaused();

        [DllImport("BattleCore", EntryPoint = "BattleCoreGameInfoInterface_getWinnerPlayerNo")]
        public static extern int GetWinnerPlayerNo();

        /// <summary>
        /// C# structs default to sequential layout, so these three fields are marshaled in declared
        /// order and must line up with the native struct that GetGamePlayLog fills.
        /// </summary>
        [Serializable]
        public struct GamePlayLog
        {
            public float battle_time;
            public int round_no;
            public int winner_player_no;
        }

        /// <summary>
        /// The struct is passed by reference and written by the native side; as an out argument it
        /// need not be initialized before the call.
        /// </summary>
        [DllImport("BattleCore", EntryPoint = "BattleCoreGameInfoInterface_getGamePlayLog")]
        public static extern void GetGamePlayLog(out GamePlayLog log);

        [DllImport("BattleCore", EntryPoint = "BattleCoreGameInfoInterface_getRoundNo")]
        public static extern int GetRoundNo();

        // ポーズを許可するかどうか
        [DllImport("BattleCore", EntryPoint = "BattleCoreGameInfoInterface_canGamePause")]
        public static extern int CanGamePause();

        /// <summary>
        /// The caller allocates buffer and passes its length in buffer_size; [Out] makes the
        /// marshaler copy the native contents back into the array after the call, each byte
        /// becoming a char under the default ANSI setting.
        /// </summary>
        [DllImport("BattleCore", EntryPoint = "BattleCoreGameInfoInterface_GLES_GetVendor")]
        public static extern int GLES_GetVendor([Out] char[] buffer, int buffer_size);

        [DllImport("BattleCore", EntryPoint = "BattleCoreGameInfoInterface_GLES_GetRenderer")]
        public static extern int GLES_GetRenderer([Out] char[] buffer, int buffer_size);

        [DllImport("BattleCore", EntryPoint = "BattleCoreGameInfoInterface_GLES_GetVersion")]
        public static extern int GLES_GetVersion([Out] char[] buffer, int buffer_size);

        [DllImport("BattleCore", EntryPoint = "BattleCoreGameInfoInterface_GLES_GetExtensions")]
        public static extern int GLES_GetExtensions([Out] char[] buffer, int buffer_size);

        [DllImport("BattleCore", EntryPoint = "BattleCoreGameInfoInterface_Bluetooth_SetDelayFrame")]
        public static extern void Bluetooth_SetDelayFrame(int value);

        [DllImport("BattleCore", EntryPoint = "BattleCoreGameInfoInterface_Bluetooth_SetRoomIndex")]
        public static extern void Bluetooth_SetRoomIndex(int index);

        /// <summary>
        /// Only an address and a byte count come back, so the data must be copied into managed
        /// memory, for example with Marshal.Copy, before use; how long that memory stays valid is
        /// up to the native library.
        /// </summary>
        [DllImport("BattleCore", EntryPoint = "BattleCoreGameInfoInterface_Bluetooth_GetDebugString")]
        public static extern IntPtr Bluetooth_GetDebugString(int index, out int size);

        [DllImport("BattleCore", EntryPoint = "BattleCoreGameInfoInterface_Bluetooth_SetMaxReservedFrames")]
        public static extern void Bluetooth_SetMaxReservedFrames(int value);

        [DllImport("BattleCore", EntryPoint = "BattleCoreGameInfoInterface_Bluetooth_SendUserCheckPacket")]
        public static extern void Bluetooth_SendUserCheckPacket();

        [DllImport("BattleCore", EntryPoint = "BattleCoreGameInfoInterface_Bluetooth_CheckUser")]
        public static extern int Bluetooth_CheckUser();

        [DllImport("BattleCore", EntryPoint = "BattleCoreGameInfoInterface_Bluetooth_ResetUserCheck")]
        public static extern void Bluetooth_ResetUserCheck();



        [DllImport("BattleCore", EntryPoint = "BattleCoreGameInfoInterface_Bluetooth_Search")]
        public static extern void Bluetooth_Search();

        [DllImport("BattleCore", EntryPoint = "BattleCoreGameInfoInterface_Bluetooth_GetStageId")]
        public static extern int Bluetooth_GetStageId();

        [DllImport("BattleCore", EntryPoint = "BattleCoreGameInfoInterface_Bluetooth_CheckAuth")]
        public static extern int Bluetooth_CheckAuth();

        [DllImport("BattleCore", EntryPoint = "BattleCoreGameInfoInterface_Bluetooth_GetDeviceInfoNum")]
        public static extern int Bluetooth_GetDeviceInfoNum();

        [DllImport("BattleCore", EntryPoint = "BattleCoreGameInfoInterface_Bluetooth_GetDeviceInfo")]
        public static extern IntPtr Bluetooth_GetDeviceInfo(int index, out int size);

        [DllImport("BattleCore", EntryPoint = "BattleCoreGameInfoInterface_Bluetooth_SendInvitationToChild")]
        public static extern void Bluetooth_SendInvitationToChild(int index);

        [DllImport("BattleCore", EntryPoint = "BattleCoreGameInfoInterface_Bluetooth_AcceptInvitation")]
        public static extern void Bluetooth_AcceptInvitation();

        [DllImport("BattleCore", EntryPoint = "BattleCoreGameInfoInterface_Bluetooth_Initialize")]
        public static extern void Bluetooth_Initialize();

        [DllImport("BattleCore", EntryPoint = "BattleCoreGameInfoInterface_Bluetooth_DenayInvitation")]
        public static extern void Bluetooth_DenayInvitation();

        [DllImport("BattleCore", EntryPoint = "BattleCoreGameInfoInterface_Bluetooth_Cancel")]
        public static extern void Bluetooth_Cancel();

        [DllImport("BattleCore", EntryPoint = "BattleCoreGameInfoInterface_Bluetooth_GetChildDeviceList")]
        public static extern void Bluetooth_GetChildDeviceList();

        /// <summary>
        /// Without [Out] the array is marshaled in only, so changes the native side makes to it are
        /// not copied back; size travels separately because the native side gets just a pointer.
        /// </summary>
        [DllImport("BattleCore", EntryPoint = "BattleCoreGameInfoInterface_Bluetooth_SetDisplayName")]
        public static extern void Bluetooth_SetDisplayName(char[] name, int size);

        [DllImport("BattleCore", EntryPoint = "BattleCoreGameInfoInterface_Bluetooth_IsConnected")]
        public static extern int Bluetooth_IsConnected();

        [DllImport("BattleCore", EntryPoint = "BattleCoreGameInfoInterface_Bluetooth_StopBrowsing")]
        public static extern int Bluetooth_StopBrowsing();

        [DllImport("BattleCore", EntryPoint = "BattleCoreGameInfoInterface_Bluetooth_Cleanup")]
        public static extern void Bluetooth_Cleanup();



        /// <summary>
        /// The chars are narrowed to single bytes under the default ANSI setting on the way in, and
        /// buffer_size is the only length the native side receives.
        /// </summary>
        [DllImport("BattleCore", EntryPoint = "BattleCoreGameInfoInterface_Bluetooth_SendPacket")]
        public static extern void Bluetooth_SendPacket(char[] buffer, int buffer_size);

        /// <summary>
        /// Two out values come back beside the pointer: result and the byte count in size. The
        /// bytes pointed to live in native memory and need copying before use, as with the other
        /// IntPtr getters.
        /// </summary>
        [DllImport("BattleCore", EntryPoint = "BattleCoreGameInfoInterface_Bluetooth_GetPacket")]
        public static extern IntPtr Bluetooth_GetPacket(out int result, out int size);

        [DllImport("BattleCore", EntryPoint = "BattleCoreGameInfoInterface_Bluetooth_Update")]
        public static extern void Bluetooth_Update();

        [DllImport("BattleCore", EntryPoint = "BattleCoreGameInfoInterface_Bluetooth_SendRematch")]
        public static extern void Bluetooth_SendRematch(int mode);

        [DllImport("BattleCore", EntryPoint = "BattleCoreGameInfoInterface_Bluetooth_IsRematch")]
        public static extern int Bluetooth_IsRematch();

        [DllImport("BattleCore", EntryPoint = "BattleCoreGameInfoInterface_Bluetooth_OnRematchEndClicked")]
        public static extern void Bluetooth_OnRematchEndClicked();

        [DllImport("BattleCore", EntryPoint = "BattleCoreGameInfoInterface_Bluetooth_OnErrorDialogClicked")]
        public static extern void Bluetooth_OnErrorDialogClicked();



        /// <summary>
        /// These delegate types describe callbacks the native side invokes; the IntPtr and size
        /// passed to onInvitationReceivedDelegate arrive as raw native memory and need copying like
        /// the getter results.
        /// </summary>
        public delegate void onErrorDialogShownDelegate(int errorCode);

        public delegate void onInvitationReceivedDelegate(IntPtr name, int size);

        public delegate void onRematchDialogShownDelegate();

        /// <summary>
        /// The marshaler keeps a delegate alive only for the duration of this call, so the caller
        /// must hold its own reference for as long as the native side may call back, or the
        /// collected delegate leaves native code calling into freed memory.
        /// </summary>
        [DllImport("BattleCore", EntryPoint = "BattleCoreGameInfoInterface_SetDelegate_OnErrorDialogShown")]
        public static extern void SetDelegate_OnErrorDialogShown(onErrorDialogShownDelegate func);

        [DllImport("BattleCore", EntryPoint = "BattleCoreGameInfoInterface_SetDelegate_OnInvitationReceived")]
        public static extern void SetDelegate_OnInvitationReceived(onInvitationReceivedDelegate func);

        [DllImport("BattleCore", EntryPoint = "BattleCoreGameInfoInterface_SetDelegate_OnRematchDialogShownDelegate")]
        public static extern void SetDelegate_OnRematchDialogShownDelegate(onRematchDialogShownDelegate func);



        // CPU AI


        [Serializable]
        public struct CpuAIInfo
        {
            // 繰り返し行動で移動する短か過ぎる。マイナス値は後退する仕様。0より小さい値ならずっと近づき、後退はしない。
            // 値を大きくしても遠距離から攻撃するようにはならない。
            public float distance;
            
            /// <summary>
            /// No check here keeps min at or below max; whatever pair is set reaches the native
            /// side unchanged.
            /// </summary>
            public int counter_card_delay_min;
            public int counter_card_delay_max;

            public int counter_right_back_percent;
        }

        /// <summary>
        /// Passed by ref, so the blittable struct goes across by address and anything the native
        /// side writes into it is visible to the caller after the call.
        /// </summary>
        [DllImport("BattleCore", EntryPoint = "BattleCoreGameInfoInterface_CpuAI_SetupCpuAIInfo")]
        public static extern void CpuAI_SetupCpuAIInfo(ref CpuAIInfo info);


        /// <summary>
        /// Three int fields in sequential layout make the struct blittable, so an array of them can
        /// be pinned and handed over as a single pointer.
        /// </summary>
        [Serializable]
        public struct CommandData
        {
            public int id;
            public int command;
            public int waza_type;
        }

        /// <summary>
        /// The native side receives only a pointer to the first element, so command_num is its only
        /// bound on commandDB and should not exceed commandDB.Length.
        /// </summary>
        [DllImport("BattleCore", EntryPoint = "BattleCoreGameInfoInterface_CpuAI_SetupCommandDB")]
        public static extern void CpuAI_SetupCommandDB(CommandData[] commandDB, int command_num);




        /// <summary>
        /// Nine int fields marshaled in this order; adding, removing or reordering one changes the
        /// element size and the offsets the native side reads through the actionDB pointer.
        /// </summary>
        [Serializable]
        public struct ActionData
        {
            public int id;
            public int action_set_id;
            public int action_type;
            public int character_id;
            public int action_group_id;
            public int guard_cancel;
            public int having_command_id;
            public int frame_length;
            public int odds;

        }
        /// <summary>
        /// As with the command table, action_num is the only length the native side gets for
        /// actionDB.
        /// </summary>
        [DllImport("BattleCore", EntryPoint = "BattleCoreGameInfoInterface_CpuAI_SetupActionDB")]
        public static extern void CpuAI_SetupAcitonDB(ActionData[] actionDB, int action_num);



        /// <summary>
        /// Twenty-one int fields sit back to back in declared order, so each element is 84 bytes
        /// and the native struct must list the same fields in the same order.
        /// </summary>
        [Serializable]
        public struct CpuAIManagementData
        {
            public int id;
            public int cpu_management_group_id;
            public int threshold_hp;
            public int odds_normal_attack;
            public int odds_tap_combo;
            public int odds_hold;
            public int odds_card;
            public int odds_finish_blow;
            public int odds_special_attack;
            public int override_action_set_id;
            public int opponent_down_ai_group_id;
            public int counter_attack_by_guard_odds;
            public int counter_attack_by_card_odds;
            public int counter_hold_odds;
            public int counter_card_odds;
            public int counter_special_attack_by_guard_odds;
            public int counter_back;
            public int biattack_air;

            public int biattack_stun;
            public int biattack_guard_stun;
            public int standup_guard_odds;
        }
        /// <summary>
        /// management_num bounds managementDB on the native side the same way the other table
        /// counts do.
        /// </summary>
        [DllImport("BattleCore", EntryPoint = "BattleCoreGameInfoInterface_CpuAI_SetupCpuAIManagementDB")]
        public static extern void CpuAI_SetupCpuAIManagementDB(CpuAIManagementData[] managementDB, int management_num);

    }
}
