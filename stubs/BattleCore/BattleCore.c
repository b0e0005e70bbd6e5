/*
 * Stand-in for BattleCore, the game's native battle engine with its GLES renderer and its
 * Bluetooth device, none of which can be had here. It exports the entry points that
 * src/GameInfoInterface.cs binds and answers from what it was given: no battle is fought, the
 * renderer only names itself, and Bluetooth is a loopback in which this device answers itself.
 * It keeps one state per process.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>

typedef struct
{
    float battle_time;
    int round_no;
    int winner_player_no;
} GamePlayLog;

typedef struct
{
    float distance;
    int counter_card_delay_min;
    int counter_card_delay_max;
    int counter_right_back_percent;
} CpuAIInfo;

typedef struct
{
    int id, command, waza_type;
} CommandData;

typedef struct
{
    int id, action_set_id, action_type, character_id, action_group_id, guard_cancel,
        having_command_id, frame_length, odds;
} ActionData;

typedef struct
{
    int id, cpu_management_group_id, threshold_hp, odds_normal_attack, odds_tap_combo, odds_hold,
        odds_card, odds_finish_blow, odds_special_attack, override_action_set_id,
        opponent_down_ai_group_id, counter_attack_by_guard_odds, counter_attack_by_card_odds,
        counter_hold_odds, counter_card_odds, counter_special_attack_by_guard_odds, counter_back,
        biattack_air, biattack_stun, biattack_guard_stun, standup_guard_odds;
} CpuAIManagementData;

typedef struct Packet
{
    struct Packet *next;
    int wait;
    int size;
    char data[];
} Packet;

typedef void (*ErrorDialogShown)(int error_code);
typedef void (*InvitationReceived)(const char *name, int size);
typedef void (*RematchDialogShown)(void);

/* Game */

static float game_speed = 1.0f;
static double battle_time;
static struct timespec last_tick;

/* The library is loaded on the engine's first call: the battle clock starts there. */
__attribute__((constructor)) static void start_battle_clock(void)
{
    clock_gettime(CLOCK_MONOTONIC, &last_tick);
}

float BattleCoreGameInfoInterface_getBattleTime(void)
{
    struct timespec now;
    clock_gettime(CLOCK_MONOTONIC, &now);
    battle_time += ((now.tv_sec - last_tick.tv_sec) + (now.tv_nsec - last_tick.tv_nsec) / 1e9) * game_speed;
    last_tick = now;
    return (float)battle_time;
}

float BattleCoreGameInfoInterface_getGameSpeed(void)
{
    return game_speed;
}

void BattleCoreGameInfoInterface_setGameSpeed(float speed)
{
    BattleCoreGameInfoInterface_getBattleTime();
    game_speed = speed;
}

int BattleCoreGameInfoInterface_isGamePaused(void)
{
    return game_speed == 0.0f;
}

int BattleCoreGameInfoInterface_getWinnerPlayerNo(void)
{
    return -1;
}

int BattleCoreGameInfoInterface_getRoundNo(void)
{
    return 1;
}

void BattleCoreGameInfoInterface_getGamePlayLog(GamePlayLog *log)
{
    log->battle_time = BattleCoreGameInfoInterface_getBattleTime();
    log->round_no = BattleCoreGameInfoInterface_getRoundNo();
    log->winner_player_no = BattleCoreGameInfoInterface_getWinnerPlayerNo();
}

int BattleCoreGameInfoInterface_Bluetooth_IsConnected(void);

int BattleCoreGameInfoInterface_canGamePause(void)
{
    return !BattleCoreGameInfoInterface_Bluetooth_IsConnected();
}

/* Renderer */

static int copy_string(const char *text, char *buffer, int buffer_size)
{
    int length = (int)strlen(text);
    strncpy(buffer, text, buffer_size);
    return length < buffer_size ? length : buffer_size;
}

int BattleCoreGameInfoInterface_GLES_GetVendor(char *buffer, int buffer_size)
{
    return copy_string("BattleCore stand-in", buffer, buffer_size);
}

int BattleCoreGameInfoInterface_GLES_GetRenderer(char *buffer, int buffer_size)
{
    return copy_string("BattleCore stand-in renderer (draws nothing)", buffer, buffer_size);
}

int BattleCoreGameInfoInterface_GLES_GetVersion(char *buffer, int buffer_size)
{
    return copy_string("OpenGL ES 2.0 BattleCore stand-in", buffer, buffer_size);
}

int BattleCoreGameInfoInterface_GLES_GetExtensions(char *buffer, int buffer_size)
{
    return copy_string("BattleCore_stand_in", buffer, buffer_size);
}

/* Bluetooth */

static ErrorDialogShown error_dialog_shown;
static InvitationReceived invitation_received;
static RematchDialogShown rematch_dialog_shown;

static struct
{
    int authorized, browsing, device_num, invited, connected, user_checked, rematch_mode, error_code;
    int delay_frames, max_reserved_frames, room_index;
    char *display_name;
    int display_name_size;
    Packet *packets, *read_packet;
    char debug_string[128];
} bluetooth;

static void forget_link(void)
{
    while (bluetooth.packets)
    {
        Packet *next = bluetooth.packets->next;
        free(bluetooth.packets);
        bluetooth.packets = next;
    }
    free(bluetooth.read_packet);
    free(bluetooth.display_name);
    memset(&bluetooth, 0, sizeof bluetooth);
}

/* The error dialog shows once until it is clicked. */
static int connected_or_show_error(int error_code)
{
    if (!bluetooth.connected && !bluetooth.error_code)
    {
        bluetooth.error_code = error_code;
        if (error_dialog_shown)
            error_dialog_shown(error_code);
    }
    return bluetooth.connected;
}

void BattleCoreGameInfoInterface_Bluetooth_Initialize(void)
{
    forget_link();
    bluetooth.authorized = 1;
}

void BattleCoreGameInfoInterface_Bluetooth_Cleanup(void)
{
    forget_link();
}

int BattleCoreGameInfoInterface_Bluetooth_CheckAuth(void)
{
    return bluetooth.authorized;
}

void BattleCoreGameInfoInterface_Bluetooth_SetDisplayName(const char *name, int size)
{
    free(bluetooth.display_name);
    bluetooth.display_name = malloc(size + 1);
    memcpy(bluetooth.display_name, name, size);
    bluetooth.display_name_size = size;
}

void BattleCoreGameInfoInterface_Bluetooth_GetChildDeviceList(void)
{
    bluetooth.device_num = 1;
}

void BattleCoreGameInfoInterface_Bluetooth_Search(void)
{
    bluetooth.browsing = 1;
    BattleCoreGameInfoInterface_Bluetooth_GetChildDeviceList();
}

int BattleCoreGameInfoInterface_Bluetooth_GetDeviceInfoNum(void)
{
    return bluetooth.device_num;
}

const char *BattleCoreGameInfoInterface_Bluetooth_GetDeviceInfo(int index, int *size)
{
    int found = index >= 0 && index < bluetooth.device_num;
    *size = found ? bluetooth.display_name_size : 0;
    return found ? bluetooth.display_name : NULL;
}

int BattleCoreGameInfoInterface_Bluetooth_StopBrowsing(void)
{
    int was_browsing = bluetooth.browsing;
    bluetooth.browsing = 0;
    return was_browsing;
}

void BattleCoreGameInfoInterface_Bluetooth_SendInvitationToChild(int index)
{
    if (index < 0 || index >= bluetooth.device_num)
        return;
    bluetooth.invited = 1;
    if (invitation_received)
        invitation_received(bluetooth.display_name, bluetooth.display_name_size);
}

void BattleCoreGameInfoInterface_Bluetooth_AcceptInvitation(void)
{
    if (bluetooth.invited)
        bluetooth.connected = 1;
    bluetooth.invited = 0;
}

void BattleCoreGameInfoInterface_Bluetooth_DenayInvitation(void)
{
    bluetooth.invited = 0;
}

void BattleCoreGameInfoInterface_Bluetooth_Cancel(void)
{
    bluetooth.invited = 0;
}

int BattleCoreGameInfoInterface_Bluetooth_IsConnected(void)
{
    return bluetooth.connected;
}

int BattleCoreGameInfoInterface_Bluetooth_GetStageId(void)
{
    return 0;
}

void BattleCoreGameInfoInterface_Bluetooth_SetDelayFrame(int value)
{
    bluetooth.delay_frames = value;
}

void BattleCoreGameInfoInterface_Bluetooth_SetMaxReservedFrames(int value)
{
    bluetooth.max_reserved_frames = value;
}

void BattleCoreGameInfoInterface_Bluetooth_SetRoomIndex(int index)
{
    bluetooth.room_index = index;
}

void BattleCoreGameInfoInterface_Bluetooth_SendPacket(const char *buffer, int buffer_size)
{
    if (!connected_or_show_error(1))
        return;
    Packet *packet = malloc(sizeof(Packet) + buffer_size);
    packet->next = NULL;
    packet->wait = bluetooth.delay_frames > 1 ? bluetooth.delay_frames : 1;
    packet->size = buffer_size;
    memcpy(packet->data, buffer, buffer_size);
    Packet **last = &bluetooth.packets;
    while (*last)
        last = &(*last)->next;
    *last = packet;
}

void BattleCoreGameInfoInterface_Bluetooth_Update(void)
{
    for (Packet *packet = bluetooth.packets; packet; packet = packet->next)
        if (packet->wait > 0)
            packet->wait--;
}

/* The packet handed out stays readable until the next call. */
const char *BattleCoreGameInfoInterface_Bluetooth_GetPacket(int *result, int *size)
{
    free(bluetooth.read_packet);
    bluetooth.read_packet = NULL;
    if (bluetooth.packets && bluetooth.packets->wait == 0)
    {
        bluetooth.read_packet = bluetooth.packets;
        bluetooth.packets = bluetooth.packets->next;
    }
    *result = bluetooth.read_packet != NULL;
    *size = bluetooth.read_packet ? bluetooth.read_packet->size : 0;
    return bluetooth.read_packet ? bluetooth.read_packet->data : NULL;
}

/* The stand-in has one debug line; index is not used. */
const char *BattleCoreGameInfoInterface_Bluetooth_GetDebugString(int index, int *size)
{
    int waiting = 0;
    for (Packet *packet = bluetooth.packets; packet; packet = packet->next)
        waiting++;
    *size = snprintf(bluetooth.debug_string, sizeof bluetooth.debug_string,
                     "connected=%d room=%d delay=%d max_reserved=%d waiting=%d", bluetooth.connected,
                     bluetooth.room_index, bluetooth.delay_frames, bluetooth.max_reserved_frames, waiting);
    return bluetooth.debug_string;
}

void BattleCoreGameInfoInterface_Bluetooth_SendUserCheckPacket(void)
{
    if (connected_or_show_error(2))
        bluetooth.user_checked = 1;
}

int BattleCoreGameInfoInterface_Bluetooth_CheckUser(void)
{
    return bluetooth.user_checked;
}

void BattleCoreGameInfoInterface_Bluetooth_ResetUserCheck(void)
{
    bluetooth.user_checked = 0;
}

void BattleCoreGameInfoInterface_Bluetooth_SendRematch(int mode)
{
    if (!connected_or_show_error(3))
        return;
    bluetooth.rematch_mode = mode;
    if (rematch_dialog_shown)
        rematch_dialog_shown();
}

int BattleCoreGameInfoInterface_Bluetooth_IsRematch(void)
{
    return bluetooth.rematch_mode;
}

void BattleCoreGameInfoInterface_Bluetooth_OnRematchEndClicked(void)
{
    bluetooth.rematch_mode = 0;
}

void BattleCoreGameInfoInterface_Bluetooth_OnErrorDialogClicked(void)
{
    bluetooth.error_code = 0;
}

void BattleCoreGameInfoInterface_SetDelegate_OnErrorDialogShown(ErrorDialogShown func)
{
    error_dialog_shown = func;
}

void BattleCoreGameInfoInterface_SetDelegate_OnInvitationReceived(InvitationReceived func)
{
    invitation_received = func;
}

void BattleCoreGameInfoInterface_SetDelegate_OnRematchDialogShownDelegate(RematchDialogShown func)
{
    rematch_dialog_shown = func;
}

/* CPU AI */

static CpuAIInfo cpu_ai_info;
static CommandData *command_db;
static ActionData *action_db;
static CpuAIManagementData *management_db;

/* Keeps a copy of a table whose entries begin with their id, and prints its ids. */
static void *keep_table(void *kept, const char *name, const void *table, int count, size_t entry_size)
{
    free(kept);
    kept = malloc(count * entry_size);
    memcpy(kept, table, count * entry_size);
    printf("%s %d:", name, count);
    for (int i = 0; i < count; i++)
        printf(" %d", *(const int *)((const char *)kept + i * entry_size));
    printf("\n");
    fflush(stdout);
    return kept;
}

void BattleCoreGameInfoInterface_CpuAI_SetupCpuAIInfo(const CpuAIInfo *info)
{
    cpu_ai_info = *info;
    printf("CpuAIInfo: distance=%g counter_card_delay_min=%d counter_card_delay_max=%d counter_right_back_percent=%d\n",
           cpu_ai_info.distance, cpu_ai_info.counter_card_delay_min, cpu_ai_info.counter_card_delay_max,
           cpu_ai_info.counter_right_back_percent);
    fflush(stdout);
}

void BattleCoreGameInfoInterface_CpuAI_SetupCommandDB(const CommandData *command_db_in, int command_num)
{
    command_db = keep_table(command_db, "CommandDB", command_db_in, command_num, sizeof(CommandData));
}

void BattleCoreGameInfoInterface_CpuAI_SetupActionDB(const ActionData *action_db_in, int action_num)
{
    action_db = keep_table(action_db, "ActionDB", action_db_in, action_num, sizeof(ActionData));
}

void BattleCoreGameInfoInterface_CpuAI_SetupCpuAIManagementDB(const CpuAIManagementData *management_db_in, int management_num)
{
    management_db = keep_table(management_db, "CpuAIManagementDB", management_db_in, management_num,
                               sizeof(CpuAIManagementData));
}
