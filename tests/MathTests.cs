/*
 * Checks the Vector and Matrix indexers and the numbering in Constants. Vector indices 0 to 3 map
 * to x through w, and anything outside that range throws IndexOutOfRangeException on both read and
 * write. Matrix rows are read and written as whole vectors, and an element write reaches the
 * stored row. For Constants it checks three counts, that BuffType.MAX equals the count of the
 * other members, and that PlayerCharacterFlag members equal their declaration positions.
 */
using System;
using Xunit;

namespace ZalviDor.BattleCore.Tests
{
    public class MathTests
    {
        [Fact]
        public void VectorIndexReachesXToW()
        {
            var v = new Vector();
            for (int i = 0; i < 4; i++)
            {
                v[i] = i + 1;
            }
            Assert.Equal(new[] { 1f, 2f, 3f, 4f }, new[] { v.x, v.y, v.z, v.w });
            Assert.Equal(3f, v[2]);
            Assert.Throws<IndexOutOfRangeException>(() => v[4]);
            Assert.Throws<IndexOutOfRangeException>(() => v[-1] = 0);
        }

        [Fact]
        public void MatrixElementWriteLandsInStoredRow()
        {
            var m = new Matrix();
            // Row 1 is vy and column 2 is z, so the write must appear in the field itself.
            m[1, 2] = 5;
            Assert.Equal(5f, m.vy.z);
            Assert.Equal(5f, m[1][2]);
            m[3] = new Vector { x = 7 };
            Assert.Equal(7f, m[3, 0]);
            // Row 4 and column 4 are both one past the end, whether the row or the element indexer
            // is used.
            Assert.Throws<IndexOutOfRangeException>(() => m[4]);
            Assert.Throws<IndexOutOfRangeException>(() => m[4, 0] = 0);
            Assert.Throws<IndexOutOfRangeException>(() => m[0, 4]);
        }
    }

    public class ConstantsTests
    {
        [Fact]
        public void EngineNumbersCountUpInDeclarationOrder()
        {
            Assert.Equal(new[] { 9, 4, 17 }, new[] { Constants.CARD_MAX, Constants.BUFF_NUM, Constants.ITEM_SOCKET_MAX });
            // MAX is the last member, so if the members run 0 to n-1 with MAX at n, GetValues
            // returns n+1 values.
            Assert.Equal((int)Constants.BuffType.MAX, Enum.GetValues(typeof(Constants.BuffType)).Length - 1);
            Assert.Equal(6, (int)Constants.PlayerCharacterAttribute.LIGHT);
            // The loop treats reflection field order as declaration order, so each flag must equal
            // its position, with FREEZE at 0 and ATTACK_SPECIAL at 35.
            var flags = typeof(Constants.PlayerCharacterFlag).GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static);
            for (int i = 0; i < flags.Length; i++)
            {
                Assert.Equal(i, (int)flags[i].GetValue(null));
            }
            Assert.Equal(0, (int)Constants.PlayerCharacterFlag.FREEZE);
            Assert.Equal(35, (int)Constants.PlayerCharacterFlag.ATTACK_SPECIAL);
        }
    }
}
