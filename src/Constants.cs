/*
 * Holds shared battle limits as compile-time constants and nests enums for buff kinds, character
 * attributes and character state flags, which other code reaches as Constants.BuffType and so on.
 * Nothing here holds state or runs logic.
 */
using System;

namespace ZalviDor.BattleCore
{
    public class Constants
    {
        /// <summary>
        /// A const value is copied into every assembly that uses it when that assembly compiles, so
        /// changing one of these needs those assemblies rebuilt too.
        /// </summary>
        public const int CARD_MAX = 9;
        public const int BUFF_NUM = 4;
        public const int ITEM_SOCKET_MAX = 17;

        #region Enum
        /// <summary>
        /// NONE is pinned to 0 and each later member counts up by one, so HP_STEAL is 1 and MAX
        /// ends at 7; adding a member before MAX moves MAX.
        /// </summary>
        public enum BuffType
        {
            NONE = 0,
            HP_STEAL,
            DAMAGE,
            POWER_UP,
            DEFENSE_UP,
            RECOVERY,
            REGENERATION,
            MAX,
        }

        /// <summary>
        /// After NONE at 0, EARTH through LIGHT take the values 1 to 6 in declared order.
        /// </summary>
        public enum PlayerCharacterAttribute
        {
            NONE = 0,
            EARTH,
            WATER,
            LIGHTNING,
            FIRE,
            DARKNESS,
            LIGHT,
        }

        /// <summary>
        /// No member has a value set, so FREEZE is 0 and each later flag is one more than the one
        /// before it, ending with ATTACK_SPECIAL; inserting or reordering members changes the
        /// number behind every later flag.
        /// </summary>
        public enum PlayerCharacterFlag
        {
            // 行動不能
            FREEZE,
            // 空中
            AIR,
            // 地上
            LAND,
            // ダウン中
            DOWN,
            // やられ中(回転発生)
            KAOMUKE,
            // やられ中(落下中)
            FALL,
            // ユニットにロックオン
            AIM,
            // 他ユニットとの押し合い判定
            FRICTION,
            // 屈みやられ
            WYARARE,
            // 立ちやられ
            SYARARE,
            // 浮きやられ
            AYARARE,
            // 強やられ
            GYARARE,
            // 打ち上げやられ
            TYARARE,
            // 掴まれ中
            THROW,
            // 打ち上げやられ(硬直後)
            TYARARE_NEXT,
            // 掴み技ヌルヌル
            USE_THROW_NULL,
            // ガード可能
            GUARD_ENABLE,
            // 自動ガード、自動ステップでやられない
            AUTOGUARD,
            // 排他的（相手を押しのける）
            EXCLUSIVE,
            // バックステップ
            BACKSTEP,
            // 立ち
            STAND,
            // 移動（前進）
            MOVE_FORWARD,
            // 移動（後退）
            MOVE_BACKWARD,
            // タップ攻撃（短）
            ATTACK_TAP_SHORT,
            // タップ攻撃（長）
            ATTACK_TAP_LONG,
            // ホールド攻撃（ホールド）
            ATTACK_HOLD_HOLD,
            // ホールド攻撃（ダッシュ）
            ATTACK_HOLD_DASH,
            // ホールド攻撃（攻撃）
            ATTACK_HOLD_ATTACK,
            // カード攻撃（打ち上げ）
            ATTACK_CARD_LAUNCHER,
            // カード攻撃（強攻撃）
            ATTACK_CARD_STRIKE,
            // カード攻撃（スキル or 武器破壊）
            ATTACK_CARD_BREAK,
            // カード攻撃（スタン）
            ATTACK_CARD_STUN,
            // カード攻撃（投げ）
            ATTACK_CARD_THROW,
            // 武器攻撃（近距離）
            ATTACK_WEAPON_SWORD,
            // 武器攻撃（遠距離）
            ATTACK_WEAPON_SHOOT,
            // 全力カード
            ATTACK_SPECIAL,
        }
        #endregion
    }
}
